/*
 * Keeps one ranking per level for every world, each either read from saved prefs (when logged in
 * and something is stored) or built locally from a single player row plus optional generated fill
 * rows. Fetch asks WebBackendHandler for up to maximum rows. OnLevelGetCompleted pads the reply
 * with fill rows, sorts it and merges it into the existing Entry, saving to prefs only when
 * something changed, then raises onGetLeaderboardComplete. Player rows are matched by the Facebook
 * id in Prefs: they get the localized custom name and at least the locally stored level points.
 * The whole set is rebuilt on Start and on every login change.
 */
using System;
using UnityEngine;

public class Leaderboard : MonoSingleton<Leaderboard> {
	[System.Serializable]
	public class Entry {
		[SerializeField, Header("Level Identifier")]
		private int _worldId;
		[SerializeField]
		private int _levelId;
		[SerializeField, Header("Entries")]
		private WebDataLevelGet.Entry[] _entries = new WebDataLevelGet.Entry[0];

		/// <summary>
		/// Only reads from prefs when logged in and a saved ranking exists; otherwise _entries
		/// stays the empty array.
		/// </summary>
		public Entry(int worldId, int levelId, bool useFill, bool isDirty) {
			_worldId = worldId;
			_levelId = levelId;
			IsDirty = isDirty;

			if(MonoSingleton<WebBackendHandler>.Instance.IsLoggedIn && Prefs.HasLeaderboardEntry(_worldId, _levelId)) {
				Load(useFill);
			}
		}

		public Entry(int worldId, int levelId, WebDataLevelGet.Entry[] entries, bool isDirty) {
			_worldId = worldId;
			_levelId = levelId;
			_entries = entries;
			IsDirty = isDirty;
		}

		public int WorldId {
			get { return _worldId; }
		}

		public int LevelId {
			get { return _levelId; }
		}

		public WebDataLevelGet.Entry[] Entries {
			get { return _entries; }
		}
		
		public bool IsDirty { get; private set; }

		/// <summary>
		/// Returns false and leaves everything untouched when IsEqual finds the same Id and Points
		/// at every index. Otherwise it adopts the new rows, clears the dirty flag, renames the
		/// player and re-sorts.
		/// </summary>
		public bool Set(WebDataLevelGet.Entry[] entries, bool useCustomPlayerName, string customPlayerName) {
			if(IsEqual(_entries, entries)) {
				return false;
			}

			_entries = entries;
			IsDirty = false;

			long playerId = Prefs.GetFacebookId();
			if(useCustomPlayerName) {
				for(int i = 0; i < _entries.Length; i++) {
					WebDataLevelGet.Entry entry = _entries[i];
					if(entry.Id != playerId) {
						continue;
					}

					entry.SetName(customPlayerName);
				}
			}

			for(int i = 0; i < _entries.Length; i++) {
				WebDataLevelGet.Entry entry = _entries[i];
				if(entry.Id != playerId) {
					continue;
				}

				Data.World world = DataStorage.Worlds.Get(_worldId);
				if(world == null) {
					continue;
				}
				
				Data.LevelInfo level = world.Get(_levelId);
				if(level == null) {
					continue;
				}
				
				// Keeps the better score: server 300 and local 450 gives 450, so a stale server
				// value never lowers the player's shown points.
				if(entry.Points < level.Points) {
					entry.SetPoints(level.Points);
				}
			}

			Sort();
			return true;
		}

		/// <summary>
		/// Every row with the player's id gets the points; the order is redone only if such a row
		/// exists.
		/// </summary>
		public void SetPlayerPoints(int points) {
			long playerId = Prefs.GetFacebookId();
			bool found = false;

			for(int i = 0; i < _entries.Length; i++) {
				WebDataLevelGet.Entry entry = _entries[i];
				if(entry.Id == playerId) {
					found = true;
					entry.SetPoints(points);
				}
			}

			if(found) {
				Sort();
			}
		}

		/// <summary>
		/// Orders by points descending and breaks ties by name descending, so at 300 points "B"
		/// ranks above "A". It then writes positions 1..n in that order.
		/// </summary>
		public void Sort() {
			Array.Sort(_entries, new Comparison<WebDataLevelGet.Entry>((e0, e1) => {
				int result = e1.Points.CompareTo(e0.Points);
				return result == 0 ? e1.Name.CompareTo(e0.Name) : result;
			}));

			for(int i = 0; i < _entries.Length; i++) {
				_entries[i].SetPosition(i + 1);
			}
		}

		public void MarkAsDirty() {
			IsDirty = true;
		}

		/// <summary>
		/// Leaves _entries unchanged when prefs hold nothing for this level.
		/// </summary>
		public void Load(bool useFill) {
			WebDataLevelGet.Entry[] entries;
			if(Prefs.TryGetLeaderboardEntry(_worldId, _levelId, out entries)) {
				// To remove fill entries if any mistakingly got saved
				if(!useFill) {
					System.Collections.ArrayList list = new System.Collections.ArrayList(entries.Length);
					for(int i = 0; i < entries.Length; i++) {
						WebDataLevelGet.Entry entry = entries[i];
						if(entry.Id == Prefs.GetFacebookId() || entry.Id > 5L) { // max fill amount is 5
							list.Add(entry);
						}
					}
					entries = (WebDataLevelGet.Entry[])(list.ToArray(typeof(WebDataLevelGet.Entry)));
				}
				_entries = entries;
			}
		}

		public void Save() {
			Prefs.SetLeaderboardEntry(_worldId, _levelId, _entries);
		}

		/// <summary>
		/// Comparison is order-sensitive and ignores names and positions; a length mismatch is
		/// unequal at once.
		/// </summary>
		private bool IsEqual(WebDataLevelGet.Entry[] before, WebDataLevelGet.Entry[] after) {
			if(before.Length != after.Length) {
				return false;
			}

			for(int i = 0; i < before.Length; i++) {
				WebDataLevelGet.Entry bf = before[i];
				WebDataLevelGet.Entry af = after[i];
				if(!bf.Id.Equals(af.Id) || !bf.Points.Equals(af.Points)) {
					return false;
				}
			}
			return true;
		}
	}

	[SerializeField, Header("Fill")]
	private bool useFill;
	[SerializeField, Header("Maximum")]
	private int maximum = 5;
	[SerializeField]
	private string[] fillNames = new string[0];

	[SerializeField, Header("Naming")]
	private bool useCustomPlayerName = true;
	[SerializeField, PALocalization]
	private string customPlayerNameKey = "YOU";

	/// <summary>
	/// One Entry per level in world-then-level order after RefreshLeaderboards; GetEntry searches
	/// it linearly.
	/// </summary>
	private Entry[] entries = new Entry[0];
	private string customPlayerName = "You";

	public Action<int, int, bool> onGetLeaderboardComplete;

	protected override void Awake() {
		// A second instance destroys its own GameObject; the first survives scene loads.
		if(MonoSingleton<Leaderboard>.Instance != null && !MonoSingleton<Leaderboard>.Instance.Equals(this)) {
			Destroy(gameObject);
			return;
		}


		base.Awake();

		DontDestroyOnLoad(gameObject);
	}

	private void Start() {
		RefreshLeaderboards();
		MonoSingleton<WebBackendHandler>.Instance.onLoggedInChanged += OnLoggedInChanged;
		

		Localization.AddListener(OnLanguageUpdated);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		// Only unsubscribes when a WebBackendHandler instance still exists.
		if(MonoSingleton<WebBackendHandler>.Instance != null) {
			MonoSingleton<WebBackendHandler>.Instance.onLoggedInChanged -= OnLoggedInChanged;
		}
		Localization.RemoveListener(OnLanguageUpdated);
	}

	public void Fetch(int worldId, int levelId) {
		Entry entry = GetEntry(worldId, levelId);
		entry.MarkAsDirty();
		if(entry.IsDirty) {
			// The reply arrives in OnLevelGetCompleted.
			MonoSingleton<WebBackendHandler>.Instance.GetLevelPoints(worldId, levelId, maximum, OnLevelGetCompleted);
		}
	}

	public void MarkAsDirty(int worldId, int levelId, int playerPoints) {
		Entry entry = GetEntry(worldId, levelId);
		// An unknown level is ignored.
		if(entry != null) {
			entry.SetPlayerPoints(playerPoints);
			entry.MarkAsDirty();
		}
	}

	public Entry GetEntry(int worldId, int levelId) {
		for(int i = 0; i < entries.Length; i++) {
			Entry entry = entries[i];
			if(entry.WorldId == worldId && entry.LevelId == levelId) {
				return entry;
			}
		}
		return null;
	}

	public void RefreshLeaderboards() {
		Data.WorldList worlds = DataStorage.Worlds;
		// Replaces every earlier Entry, including any merged server rows, with a fresh array sized
		// by the level count.
		entries = new Entry[worlds.GetLevelCount()];
		int index = 0;
		for(int i = 0; i < worlds.Count; i++) {
			Data.World world = worlds.GetAt(i);
			for(int j = 0; j < world.Count; j++) {
				Data.LevelInfo levelInfo = world.GetAt(j);
				entries[index] = CreateLeaderboardEntry(levelInfo);
				index++;
			}
		}
	}

	private Entry CreateLeaderboardEntry(Data.LevelInfo li) {
		// Saved data wins; otherwise the ranking starts as the player alone at position 1 with the
		// level's local points.
		if(MonoSingleton<WebBackendHandler>.Instance.IsLoggedIn && Prefs.HasLeaderboardEntry(li.WorldId, li.Id)) {
			return new Entry(li.WorldId, li.Id, useFill, true);
		}

		WebDataLevelGet.Entry[] entries = new WebDataLevelGet.Entry[1];
		entries[0] = new WebDataLevelGet.Entry(Prefs.GetFacebookId(), customPlayerName, Prefs.GetFacebookImage(), li.Points);
		entries[0].SetPosition(1);

		if(useFill) {
			// The seed is fixed per level: world 1, level 2 gives (1+1)*(2+1) = 6.
			AddFillEntries(ref entries, li, 1, (li.WorldId + 1) * (li.Id + 1));
		}

		Entry entry = new Entry(li.WorldId, li.Id, entries, true);
		entry.Sort();
		return entry;
	}

	private void AddFillEntries(ref WebDataLevelGet.Entry[] entries, Data.LevelInfo li, int from, int seed) {
		// Nothing happens when the array already has maximum rows or no fill names exist.
		if(entries.Length == maximum || fillNames.Length == 0) {
			return;
		}

		ArrayUtility.Resize(ref entries, maximum);
		// Objectives are loaded only for this call and unloaded at the end if they were not loaded
		// before.
		bool loadedObjs = li.Objectives.Length != 0;
		if(!loadedObjs) {
			li.LoadObjectives();
		}

		ArrayUtility.Shuffle(fillNames, seed);

		int minValue = 0, maxValue = 0;
		// Points span objective 0 to objective 2; with fewer than three objectives both bounds
		// stay 0.
		if(li.Objectives.Length >= 3) {
			minValue = Mathf.RoundToInt(li.Objectives[0].Value);
			maxValue = Mathf.RoundToInt(li.Objectives[2].Value);
		}

		// Fill rows use their slot index as id and take names cyclically from the shuffled list.
		// With maximum 5 and from 1, slots 1..4 get GetPoints indexes 0..3 over count 3, that is
		// fractions 0, 1/3, 2/3 and 1.
		for(int i = from; i < maximum; i++) {
			entries[i] = new WebDataLevelGet.Entry(i, fillNames[i % fillNames.Length], string.Empty, GetPoints(i - 1, maximum - 2, minValue, maxValue));
		}

		if(!loadedObjs) {
			li.UnloadObjectives(false);
		}
	}

	private int GetPoints(int index, int count, int minValue, int maxValue) {
		// Interpolates, then rounds to the nearest 50: min 1000, max 2000, index 1 of 3 gives
		// 1333, and 1333/50 = 26.66 rounds to 27, so the result is 1350.
		int totalPoints = Mathf.RoundToInt(Mathf.Lerp(minValue, maxValue, (float)index / count));
		return (Mathf.RoundToInt(totalPoints / 50f) * 50);
	}

	private void OnLevelGetCompleted(WebRequest<WebDataLevelGet> request) {
		int worldId = request.GetParameter("WorldId").IntValue;
		int levelId = request.GetParameter("LevelId").IntValue;

		// The world and level come from the request parameters, so the callback gets them even on
		// error. An unknown world or level returns before the callback is raised.
		if(!request.IsError) {
			WebDataLevelGet data = request.Data;
			WebDataLevelGet.Entry[] entries = data.Entries;

			Data.World world = DataStorage.Worlds.Get(worldId);
			if(world == null) {
				return;
			}

			Data.LevelInfo worldItem = world.Get(levelId);
			if(worldItem == null) {
				return;
			}

			if(useFill) {
				// Padding starts after the server rows, so they keep their slots and the filler
				// only fills the rest.
				AddFillEntries(ref entries, worldItem, data.Entries.Length, (worldItem.WorldId + 1) * (worldItem.Id + 1));
			}

			// Temporary Entry used only for sorting; prev.Set then decides whether anything
			// changed and needs saving.
			Entry entry = new Entry(worldItem.WorldId, worldItem.Id, entries, false);
			entry.Sort();
			Entry prev = GetEntry(worldId, levelId);
			if(prev.Set(entry.Entries, useCustomPlayerName, customPlayerName)) {
				prev.Save();
			}
		}

		if(onGetLeaderboardComplete != null) {
			onGetLeaderboardComplete(worldId, levelId, !request.IsError);
		}
	}

	private void OnLoggedInChanged(bool isLoggedIn) {
		RefreshLeaderboards();
	}

	private void OnLanguageUpdated() {
		// Falls back to the key text itself when no translation exists.
		if(!Localization.TryGet(customPlayerNameKey, out customPlayerName)) {
			customPlayerName = customPlayerNameKey;
		}

		if(!useCustomPlayerName) {
			return;
		}

		// Renames the player's row in every level so the new language shows without a refetch.
		for(int i = 0; i < entries.Length; i++) {
			Entry entry = entries[i];
			for(int j = 0; j < entry.Entries.Length; j++) {
				WebDataLevelGet.Entry entryItem = entry.Entries[j];
				if(entryItem.Id != Prefs.GetFacebookId()) {
					continue;
				}

				entryItem.SetName(customPlayerName);
			}
		}
	}
}
