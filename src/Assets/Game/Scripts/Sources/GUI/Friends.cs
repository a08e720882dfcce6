/*
 * Keeps the player's backend friends and the player's own name and image, each stored in player
 * prefs as JSON, with profile pictures cached as JPG files under the persistent data path. Awake
 * loads both from prefs and keeps one instance alive across scene loads. Once the Start scene is
 * gone and game data is loaded, Start marks both parts dirty and refreshes them from the web
 * backend if logged in, and again on each later login. Backend replies are merged and saved, then
 * coroutines download any missing images, save again and raise onUpdated or onUpdatedYou. Logging
 * out wipes both.
 */
using System;
using UnityEngine;
using FFJson;
using System.Collections;

public class Friends : MonoSingleton<Friends>
{
	[Serializable]
	public class FriendList
	{
		[SerializeField] private Friend[] _entries = new Friend[0];
		public Friend[] Entries { get { return _entries; } }
		public Int32 Count { get { return _entries.Length; } }

		public Friend GetFriend(Int64 id)
		{
			for(Int32 n = 0; n < _entries.Length; n++)
			{
				Friend friend = _entries[n];
				if(friend.Id == id)
				{
					return friend;
				}
			}

			return null;
		}

		/// <summary>
		/// Existing Friend objects are reused by id, so a known friend keeps its loaded texture and
		/// stored image size. Friends not in the new entries are dropped. GetFriend searches the
		/// old array because _entries is only replaced after the loop.
		/// </summary>
		public void SetFriends(WebDataLevelGetFriends.Entry[] entries)
		{
			Friend[] temp = new Friend[entries.Length];
			for(Int32 n = 0; n < temp.Length; n++)
			{
				WebDataLevelGetFriends.Entry entry = entries[n];

				Friend friend = GetFriend(entry.Id);
				if(friend == null)
				{
					friend = new Friend();
				}

				friend.Set(entry);
				temp[n] = friend;
			}

			_entries = temp;

			Sort();
		}

		private void Sort()
		{
			ArrayUtility.Sort(_entries, delegate(Friend f0, Friend f1) {
				
				Int32 comparison = f0.WorldId.CompareTo(f1.WorldId);
				if(comparison == 0) comparison = f0.LevelId.CompareTo(f1.LevelId);
				if(comparison == 0) comparison = f0.Name.CompareTo(f1.Name);
				return comparison;
			});
		}

		/// <summary>
		/// With no saved data under the "FriendList" key an empty list is returned; loaded data is
		/// re-sorted so it has the same order SetFriends gives.
		/// </summary>
		public static FriendList Load()
		{
			String data = CPlayerPrefs.GetString("FriendList", string.Empty);
			if(!string.IsNullOrEmpty(data))
			{
				FriendList list = Json.Deserialize<FriendList>(data);
				list.Sort();
				return list;
			}

			return new FriendList();
		}

		public void Save()
		{
			String data = Json.Serialize(this);
			CPlayerPrefs.SetString("FriendList", data, CPlayerPrefs.EPriority.Normal);
		}

		/// <summary>
		/// Only frees loaded textures; the entries and cached files stay.
		/// </summary>
		public void Dispose()
		{
			for(Int32 n = 0; n < _entries.Length; n++)
			{
				_entries[n].Dispose();
			}
		}
	}

	[Serializable]
	public class Friend
	{
		[SerializeField] private WebDataLevelGetFriends.Entry entry;
		public Texture2D Texture { get; private set; }

		[SerializeField] private Int32 _absoluteLevelId;
		public Int32 AbsoluteLevelId { get { return _absoluteLevelId; } }
		
		[SerializeField] private Int32 _width;
		public Int32 Width { get { return _width; } }
		[SerializeField] private Int32 _height;
		public Int32 Height { get { return _height; } }

		public Int64 Id { get { return entry.Id; } }
		public String Name { get { return entry.Name; } }
		public String Image { get { return entry.Image; } }
		public Int32 WorldId { get { return entry.WorldId; } }
		public Int32 LevelId { get { return entry.LevelId; } }

		public Friend()
		{

		}

		public Friend(WebDataLevelGetFriends.Entry entry)
		{
			Set(entry);
		}

		/// <summary>
		/// If the world or level is not in the loaded game data, the previous absolute level number
		/// is kept, which is 0 for a new Friend.
		/// </summary>
		public void Set(WebDataLevelGetFriends.Entry entry)
		{
			this.entry = entry;

			Data.World world = DataStorage.Worlds.Get(WorldId);
			if(world != null)
			{
				Data.LevelInfo level = world.Get(LevelId);
				if(level != null)
				{
					_absoluteLevelId = level.GetAbsoluteLevelNumber();
				}
			}
		}

		/// <summary>
		/// Returns true at once if a texture is already loaded. It needs a stored nonzero size and
		/// the cached file. If decoding fails or an exception is thrown, the texture is destroyed
		/// and false is returned.
		/// </summary>
		public Boolean LoadImage()
		{
			if(Texture != null) return true;
			if(!ExistsImage()) return false;

			try
			{
				Byte[] bytes = System.IO.File.ReadAllBytes(GetLocalPath());
				Texture = new Texture2D(_width, _height, TextureFormat.RGB24, false, true);
				Texture.name = "Friend_" + Name;
				if(!Texture.LoadImage(bytes))
					Dispose();
			}
			catch(Exception e)
			{
				Debug.LogWarning("Failed to load image from disk:\n\n" + e.Message);
				if(Texture != null) Dispose();
			}
			finally
			{

			}

			return Texture != null;
		}

		/// <summary>
		/// On success this only writes the JPG and records its size in the serialized fields. The
		/// size reaches prefs only when the owner saves the list afterwards, and ExistsImage
		/// depends on it.
		/// </summary>
		public IEnumerator DownloadImage()
		{
			WWW www = new WWW(entry.Image);
			yield return www;

			if(string.IsNullOrEmpty(www.error) && www.textureNonReadable != null)
			{
				try
				{
					String folder = GetLocalFolder();
					String path = GetLocalPath();
					Byte[] bytes = www.texture.EncodeToJPG();
					_width = www.texture.width;
					_height = www.texture.height;
					www.Dispose();

					if(!System.IO.Directory.Exists(folder))
					{
						System.IO.Directory.CreateDirectory(folder);
					}
					
					System.IO.File.WriteAllBytes(path, bytes);
				}
				catch(Exception e)
				{
					Debug.LogWarning("Failed to download friend image:\n\n" + e.Message);
				}
			}
		}

		public bool ExistsImage()
		{
			// A cached file alone is not enough: after a reload without a saved size this returns
			// false and the image is downloaded again.
			return _width != 0 && _height != 0 && System.IO.File.Exists(GetLocalPath());
		}

		public String GetLocalFolder()
		{
			return Application.persistentDataPath + "/Images/";
		}

		public String GetLocalPath()
		{
			return Application.persistentDataPath + "/Images/" + GetFilename();
		}

		public String GetFilename()
		{
			// One file per backend id, e.g. id 42 gives Image_42.jpg, so the same friend always
			// maps to the same cache file.
			return "Image_" + entry.Id + ".jpg";
		}

		public void Dispose()
		{
			if(Texture != null)
				UnityEngine.Object.Destroy(Texture);
			Texture = null;
		}
	}

	/// <summary>
	/// Same caching scheme as Friend, but with a single fixed file name and its own prefs key.
	/// </summary>
	[Serializable]
	public class You
	{
		public Texture2D Texture { get; private set; }
		
		[SerializeField] private Int32 _width;
		public Int32 Width { get { return _width; } }
		[SerializeField] private Int32 _height;
		public Int32 Height { get { return _height; } }
		[SerializeField] private String _name = string.Empty;
		public String Name { get { return _name; } }
		[SerializeField] private String _image = string.Empty;
		public String Image { get { return _image; } }

		/// <summary>
		/// Only stores the name and URL; the caller must save and download the image.
		/// </summary>
		public void Set(String name, String image)
		{
			_name = name;
			_image = image;
		}

		public Boolean LoadImage()
		{
			if(Texture != null) return true;
			if(!ExistsImage()) return false;
			
			try
			{
				Byte[] bytes = System.IO.File.ReadAllBytes(GetLocalPath());
				Texture = new Texture2D(_width, _height, TextureFormat.RGB24, false, true);
				Texture.name = "User_" + _name;
				if(!Texture.LoadImage(bytes))
					Dispose();
			}
			catch(Exception e)
			{
				Debug.LogWarning("Failed to load image from disk:\n\n" + e.Message);
				if(Texture != null) Dispose();
			}
			finally
			{
				
			}
			
			return Texture != null;
		}
		
		public IEnumerator DownloadImage()
		{
			WWW www = new WWW(Image);
			yield return www;

			if(string.IsNullOrEmpty(www.error) && www.textureNonReadable != null)
			{
				try
				{
					String folder = GetLocalFolder();
					String path = GetLocalPath();
					Byte[] bytes = www.texture.EncodeToJPG();
					_width = www.texture.width;
					_height = www.texture.height;
					www.Dispose();
					
					if(!System.IO.Directory.Exists(folder))
					{
						System.IO.Directory.CreateDirectory(folder);
					}
					
					System.IO.File.WriteAllBytes(path, bytes);
				}
				catch(Exception e)
				{
					Debug.LogWarning("Failed to download friend image:\n\n" + e.Message);
				}
			}
		}
		
		public bool ExistsImage()
		{
			return _width != 0 && _height != 0 && System.IO.File.Exists(GetLocalPath());
		}
		
		public String GetLocalFolder()
		{
			return Application.persistentDataPath + "/Images/";
		}
		
		public String GetLocalPath()
		{
			return Application.persistentDataPath + "/Images/" + GetFilename();
		}
		
		public String GetFilename()
		{
			return "Image_YOU.jpg";
		}
		
		public void Dispose()
		{
			if(Texture != null)
				UnityEngine.Object.Destroy(Texture);
			Texture = null;
		}

		public static You Load()
		{
			String data = CPlayerPrefs.GetString("FriendListYou", string.Empty);
			if(!string.IsNullOrEmpty(data))
			{
				return Json.Deserialize<You>(data);
			}
			
			return new You();
		}
		
		public void Save()
		{
			String data = Json.Serialize(this);
			CPlayerPrefs.SetString("FriendListYou", data, CPlayerPrefs.EPriority.Normal);
		}
	}

	public You YourData { get { return _you; } }
	public FriendList List { get { return _list; } }
	public Int32 MaximumRetrieveCount { get { return _maximumRetrieveCount; } } 
	
	[Header("You")]
	[SerializeField] private You _you = new You();

	[Header("List")]
	[SerializeField] private FriendList _list = new FriendList();
	[SerializeField] private Int32 _maximumRetrieveCount = 5;

	public Boolean IsFriendListDirty { get; private set; }
	public Boolean IsYourDataDirty { get; private set; }
	public Action onUpdated;
	public Action onUpdatedYou;

	public Int32 Count { get { return _list.Count; } }

	#region Monobehaviour Functions
	protected override void Awake()
	{
		if (Friends.Instance != null && !Friends.Instance.Equals (this))
		{
			UnityEngine.Object.Destroy(gameObject);
			return;
		}

		base.Awake ();
		UnityEngine.Object.DontDestroyOnLoad(gameObject);

		// Loading happens here, before Start, so the persisted lists are usable by other objects
		// as soon as the scene starts.
		_list = FriendList.Load();
		_you = You.Load();
	}
	
	private IEnumerator Start()
	{
		// The friends' levels are looked up in the game data, which the Start scene loads before it leaves
		while(Application.loadedLevelName.Equals("Start") || !DataStorage.IsLoaded) yield return null;

		// Mark as dirty
		MarkYourDataAsDirty();
		// Both flags are set before the logged-in check so a later login or manual Refresh still
		// fetches them.
		MarkFriendListAsDirty();

		// Are we logged into the web backend?
		if(WebBackendHandler.Instance.IsLoggedIn)
		{
			// Refresh our data immediately
			Refresh();
		}

		// We have to refresh our data now that we are logged in.
		WebBackendHandler.Instance.onLoggedInChanged += OnLoggedInChanged;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Remove from our logged in event, if it still exists
		if(WebBackendHandler.Instance != null)
			WebBackendHandler.Instance.onLoggedInChanged -= OnLoggedInChanged;
	}
	#endregion
	
	#region Friend Functionality Functions
	/// <summary>
	/// Index follows the sorted list order; an index outside 0..Count-1 throws.
	/// </summary>
	public Friend GetAt(Int32 index)
	{
		return _list.Entries[index];
	}
	
	public Friend[] GetAllFriends()
	{
		// Returns the internal array itself, so writing into it changes the stored list.
		return _list.Entries;
	}

	public Friend[] GetFriends(bool hasImage = false)
	{
		// Get Level information
		Data.LevelInfo level = DataStorage.Worlds.GetLastUnlocked();

		// Check if null
		if(level != null)
			return GetFriends(level.WorldId, level.Id, hasImage);

		// With no unlocked level found, the distance is measured from world 0, level 0.
		return GetFriends(0, 0, hasImage);
	}

	public Friend[] GetFriends(Int32 worldId, Int32 levelId, bool hasImage = false)
	{
		return GetFriends(worldId, levelId, _maximumRetrieveCount, hasImage);
	}

	public Friend[] GetFriends(Int32 worldId, Int32 levelId, Int32 maximum, bool hasImage = false)
	{
		// Stays 0 when the world or level is unknown, which ranks friends by their own absolute
		// level, lowest first.
		Int32 userValue = 0;
		Data.World world = DataStorage.Worlds.Get(worldId);
		if(world != null)
		{
			Data.LevelInfo level = world.Get(levelId);
			if(level != null)
			{
				userValue = level.GetAbsoluteLevelNumber();
			}
		}

		// The actual sorting
		Friend[] temp = new Friend[_list.Count];
		Array.Copy(_list.Entries, temp, _list.Count);
		Array.Sort(temp, delegate(Friend f0, Friend f1) {
			
			// Friends are ranked by distance from the player's level: with userValue 10, a friend
			// on level 8 (distance 2) comes before one on 13 (distance 3). Friends at equal
			// distance have no set order.
			return Mathf.Abs(userValue - f0.AbsoluteLevelId).CompareTo(Mathf.Abs(userValue - f1.AbsoluteLevelId));
		});

		// Second Loop, so we know the size
		System.Collections.ArrayList list = new System.Collections.ArrayList(maximum);
		// Stops at maximum results; with hasImage set, friends lacking a cached image are skipped,
		// so fewer than maximum may come back.
		for(Int32 n = 0; n < temp.Length && list.Count < maximum; n++)
		{
			Friend friend = temp[n];

			// Check if we have a valid image
			if(hasImage && !friend.ExistsImage()) continue;

			// Add to our custom list
			list.Add(friend);
		}

		// Convert to friends
		return (Friend[])list.ToArray(typeof(Friend));
	}
	#endregion

	#region Other Functions
	/// <summary>
	/// Each flag is cleared as soon as its request is sent; the reply handlers set it again on
	/// failure, so the next Refresh retries.
	/// </summary>
	public void Refresh()
	{
		// Refresh data from the backend
		if(IsFriendListDirty)
		{
			WebBackendHandler.Instance.GetFriends(OnLevelGetFriends);
			IsFriendListDirty = false;
		}

		if(IsYourDataDirty)
		{
			WebBackendHandler.Instance.GetUserInformation(OnUserGetInformation);
			IsYourDataDirty = false;
		}
	}
	
	public void MarkYourDataAsDirty()
	{
		IsYourDataDirty = true;
	}

	public void MarkFriendListAsDirty()
	{
		IsFriendListDirty = true;
	}
	#endregion
	
	#region Event Functions
	private void OnLevelGetFriends(WebRequest<WebDataLevelGetFriends> request)
	{
		// A request with type None is treated like an error.
		if(request.IsError || request.Type == WebRequest.ERequestType.None)
		{
			IsFriendListDirty = true;
			return;
		}

		// Get data
		WebDataLevelGetFriends data = request.Data;
		_list.SetFriends(data.Entries);
		// Saved before images download, so the new entries persist even if downloading is stopped.
		_list.Save();

		// Download each image
		StopCoroutine("DownloadImages");
		StartCoroutine(DownloadImages());
	}

	private void OnUserGetInformation(WebRequest<WebDataUserGetInformation> request)
	{
		if(request.IsError || request.Type == WebRequest.ERequestType.None)
		{
			IsYourDataDirty = true;
			return;
		}

		// Get data
		WebDataUserGetInformation data = request.Data;
		_you.Set(data.Name, data.Image);
		_you.Save();

		// Download your image
		StopCoroutine("DownloadYourImage");
		StartCoroutine(DownloadYourImage());
	}

	private IEnumerator DownloadImages()
	{
		for(Int32 n = 0; n < _list.Count; n++)
		{
			// Entry
			Friend friend = _list.Entries[n];

			// Check if we have an image
			if(!friend.ExistsImage())
			{
				// Download image
				yield return StartCoroutine(friend.DownloadImage());
			}
		}

		// Save any changes made to our friend list
		_list.Save();

		// Call event
		yield return null;
		if(onUpdated != null)
			onUpdated();
		yield return null;
	}

	private IEnumerator DownloadYourImage()
	{
		// Check if we have an image
		if(!_you.ExistsImage())
		{
			// Download image
			yield return StartCoroutine(_you.DownloadImage());
		}

		// Save changes
		_you.Save();

		// Call event
		yield return null;
		if(onUpdatedYou != null)
			onUpdatedYou();
		yield return null;
	}

	private void OnLoggedInChanged(bool isLoggedIn)
	{
		if(isLoggedIn)
		{
			// Mark as dirty
			MarkFriendListAsDirty();
			MarkYourDataAsDirty();

			// Attempt refresh
			Refresh();
		}
		else
		{
			// Reset everything
			StopAllCoroutines();
			// Clearing the flags and stopping coroutines first keeps pending work from refilling
			// data after logout.
			IsFriendListDirty = false;
			IsYourDataDirty = false;
			Dispose();
			
			// Reset friends
			_list = new FriendList();
			// Saving the empty objects overwrites the stored prefs, so the old friends and user
			// data do not come back on the next launch.
			_list.Save();
			
			// Reset yourself
			_you = new You();
			_you.Save();
			
			// Call events
			if(onUpdated != null) onUpdated();
			if(onUpdatedYou != null) onUpdatedYou();
		}
	}
	#endregion

	public void Dispose()
	{
		if(_list != null)
		{
			_list.Dispose();
		}

		if(_you != null)
		{
			_you.Dispose();
		}
	}

	/// <summary>
	/// Frees textures of every friend whose id is not in exceptionIds; the player's texture is
	/// freed only when disposePlayer is true.
	/// </summary>
	public void Dispose(Int64[] exceptionIds, Boolean disposePlayer = false)
	{
		if(_list != null)
		{
			foreach(Friend friend in _list.Entries)
			{
				if(!ArrayUtility.Exists(exceptionIds, friend.Id))
				{
					friend.Dispose();
				}
			}
		}
		
		if(_you != null && disposePlayer)
		{
			_you.Dispose();
		}
	}
}
