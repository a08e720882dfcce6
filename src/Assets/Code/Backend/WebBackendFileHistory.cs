/*
 * Keeps a local cache of backend text files, tracking for each one a local and a server version,
 * an MD5 hash of the saved content and a dirty flag. UpdateFiles asks WebBackend for the file list
 * and merges it through SetFileList. It then rechecks hashes and downloads each dirty file one at
 * a time, waiting on flags that OnGetFileListCompleted and OnGetFileCompleted set. SetFile writes
 * each download to persistentDataPath as name_version.txt. Save stores the list as JSON in
 * CPlayerPrefs and Load restores it, discarding everything when the stored backend version, URL or
 * app version no longer match.
 */
using System;
using System.Collections;
using System.IO;
using FFJson;
using UnityEngine;

public class WebBackendFileHistory : MonoSingleton<WebBackendFileHistory>
{
	[Header("Usage")]
	[SerializeField] private bool _use;

	/// <summary>
	/// One cached entry: it is dirty whenever its local version differs from its server version, or
	/// after SetDirty, and then needs a download.
	/// </summary>
	[Serializable]
	public class File
	{
		[Header("Identification")]
		[SerializeField] private int _id;
		[Header("Name")]
		[SerializeField] private string _filename = string.Empty;

		[Header("Version")]
		[SerializeField] private int _localVersion;
		[SerializeField] private int _serverVersion;

		[Header("Hash")]
		[SerializeField] private string _hash = string.Empty;

		[Header("Dirty")]
		[SerializeField] private bool _isDirty;

		public File() { }

		/// <summary>
		/// Local version stays 0 and hash stays empty, so an entry first seen on the server is
		/// dirty and gets downloaded on the next update.
		/// </summary>
		public File(WebDataFileGetList.Entry entry)
		{
			_id = entry.Id;
			_filename = entry.Filename;
			_serverVersion = entry.FileVersion;
			_isDirty = true;
		}

		public int Id { get { return _id; } }
		public string Filename { get { return _filename; } }

		public int LocalVersion { get { return _localVersion; } }
		public int ServerVersion { get { return _serverVersion; } }

		public string Hash { get { return _hash; } }

		public bool IsDirty { get { return _isDirty; } }

		/// <summary>
		/// Reads the copy stored under the current local version; returns an empty string when the
		/// content's hash does not equal the stored hash or when reading throws.
		/// </summary>
		public string Load()
		{
			var path = GetLocalPath();
			var result = string.Empty;

			try {
				result = System.IO.File.ReadAllText(path);

				if (false == ValidHash(result)) {
					result = string.Empty;
				}
			}
			catch (Exception e) {
				Debug.LogWarning("Failed to load file <" + _id + ">:\n" + e.Message);
				result = string.Empty;
			}
			finally { }

			return result;
		}

		public void SetLocalVersion(int version)
		{
			_localVersion = version;

			// Dirty exactly when the versions differ, e.g. local 3 and server 4 is dirty, and
			// SetLocalVersion(4) then clears it.
			_isDirty = !(_localVersion == _serverVersion);
		}

		public void SetServerVersion(int version)
		{
			_serverVersion = version;

			_isDirty = !(_localVersion == _serverVersion);
		}

		public string GetLocalPath() { return GetLocalPath(_localVersion); }

		public string GetLocalPath(int version)
		{
			// E.g. filename "levels" at version 4 resolves to persistentDataPath/levels_4.txt, so
			// each version has its own file.
			return Application.persistentDataPath + "/" + GetFilename(version);
		}

		public string GetFilename(int version)
		{
			return _filename + "_" + version + ".txt";
		}

		public void SetHash(string hash)
		{
			_hash = hash;
		}

		public void SetHashGivenJson(string json)
		{
			_hash = CryptographyHelper.CalculateMd5Hash(json);
		}

		public bool ValidHash(string json)
		{
			return _hash.Equals(CryptographyHelper.CalculateMd5Hash(json));
		}

		public bool Exists()
		{
			return System.IO.File.Exists(GetLocalPath());
		}

		public void SetDirty()
		{
			_isDirty = true;
		}
	}

	[Header("Files")]
	[SerializeField] private File[] files = new File[0];

	[Header("Download Priority")]
	[SerializeField] private string[] downloadFirst = new string[0];
	[SerializeField] private string[] downloadLast = new string[0];

	// Properties for serialization

	public bool Use { get { return _use; } }
	public File[] Files { get { return files; } }

	// Public properties

	public bool IsUpdatingFiles { get; private set; }
	public string Error { get; private set; }
	public bool HasDownloadList { get; private set; }
	public int FilesToDownload { get; private set; }
	public int FilesFinishedDownloading { get; private set; }
	public float Progress { get; private set; }

	// Private Fields

	private bool hasRetrievedFileList;
	private bool isDownloadingFile;

	protected override void Awake()
	{
		base.Awake();

		// Returns without loading when the singleton Instance is set to a different object.
		if (MonoSingleton<WebBackendFileHistory>.Instance != null && !Equals(MonoSingleton<WebBackendFileHistory>.Instance)) {
			return;
		}

		Load();
	}

	// Coroutine to update the list of files
	// Will download files that are out of date
	public IEnumerator UpdateFiles()
	{
		yield return StartCoroutine(UpdateFiles(DeviceUtility.GetVersion()));
	}

	// version is the app version
	public IEnumerator UpdateFiles(string version)
	{
		// A second call while an update is running ends at once, so only one update runs at a
		// time.
		if (IsUpdatingFiles || !_use) {
			yield break;
		}

		IsUpdatingFiles = true;
		hasRetrievedFileList = false;
		Error = string.Empty;
		isDownloadingFile = false;

		HasDownloadList = false;
		FilesToDownload = 0;
		FilesFinishedDownloading = 0;
		Progress = 0f;

		MonoSingleton<WebBackend>.Instance.GetFileList(version, OnGetFileListCompleted);

		// OnGetFileListCompleted sets hasRetrievedFileList; until then the coroutine polls once
		// per frame.
		while (!hasRetrievedFileList) {
			yield return null;
		}

		// On a list error nothing is downloaded and Save is not called.
		if (false == string.IsNullOrEmpty(Error)) {
			Progress = 1f;
			IsUpdatingFiles = false;
			yield break;
		}

		HasDownloadList = true;
		Progress = 0.25f;

		// Check hashes
		for (int i = 0; i < files.Length; ++i) {
			var file = files[i];
			// Entries never written have no hash and rely on their version-based dirty flag
			// instead.
			if (string.IsNullOrEmpty(file.Hash)) {
				continue;
			}

			// A missing file or one whose content no longer matches gives an empty string here,
			// which fails the check and marks the entry dirty.
			if (false == file.ValidHash(LoadFile(file))) {
				file.SetDirty();
			}
		}

		// Count number of files we need to download
		FilesToDownload = 0;
		FilesFinishedDownloading = 0;
		for (int i = 0; i < files.Length; ++i) {
			var file = files[i];
			if (file.IsDirty) {
				++FilesToDownload;
			}
		}

		// Download all the bad files
		for (int i = 0; i < files.Length; ++i) {
			var file = files[i];
			if (false == file.IsDirty) {
				continue;
			}

			isDownloadingFile = true;

			// OnGetFileCompleted clears isDownloadingFile, which releases the wait below.
			MonoSingleton<WebBackend>.Instance.GetFile((ushort) file.Id, OnGetFileCompleted);

			while (isDownloadingFile) {
				yield return null;
			}

			// The callback may have removed this entry, shifting later entries down one slot;
			// stepping i back keeps the next entry from being skipped.
			if (Array.IndexOf(files, file) < 0) {
				--i;
			}

			++FilesFinishedDownloading;
			// E.g. with 4 files to download, after the first Progress is 0.25 + 1/4 * 0.75 =
			// 0.4375, reaching 1 after the last.
			Progress = 0.25f + (((float) FilesFinishedDownloading) / ((float) FilesToDownload) * 0.75f);
		}

		// A failed download does not stop the loop; Error stays set but versions and hashes of the
		// successful ones are still saved.
		Save();

		IsUpdatingFiles = false;
		Progress = 1f;
	}

	// Load the content of this object from PlayerPrefs
	public void Load()
	{
		if (false == _use) {
			return;
		}

		// Make sure the Backend URL hasnt changed, nulling the files if it has
		var backendVersion = CPlayerPrefs.GetString("Backend_Version", DeviceUtility.GetVersion());
		var backendUrl = CPlayerPrefs.GetString("Backend_File_Url", MonoSingleton<WebBackend>.Instance.Url);
		var backendAppVersion = CPlayerPrefs.GetString("Backend_AppVersion", Application.version);
		if (false == backendVersion.Equals(DeviceUtility.GetVersion()) || false == backendUrl.Equals(MonoSingleton<WebBackend>.Instance.Url) || false == backendAppVersion.Equals(Application.version)) {
			// On a mismatch the stored list is cleared and downloaded .txt files are deleted, so
			// all files are fetched again.
			CPlayerPrefs.SetString("Backend_File_List", string.Empty);
			DeleteAll();
		} else {
			var fileJson = CPlayerPrefs.GetString("Backend_File_List", string.Empty);
			if (false == string.IsNullOrEmpty(fileJson)) {
				Json.Deserialize<WebBackendFileHistory>(this, fileJson);
			}
		}

		// The current values are stored so the next Load compares against this run.
		CPlayerPrefs.SetString("Backend_File_Url", MonoSingleton<WebBackend>.Instance.Url);
		CPlayerPrefs.SetString("Backend_Version", DeviceUtility.GetVersion());
		CPlayerPrefs.SetString("Backend_AppVersion", Application.version);
	}

	// Save the content of this object to PlayerPrefs
	public void Save()
	{
		if (false == _use) {
			return;
		}

		var json = Json.Serialize(this);

		CPlayerPrefs.SetString("Backend_File_List", json);
	}

	// Load the contents of the file given an id
	// return "" if there is no file found for the id
	public string LoadFile(ushort id)
	{
		var file = GetFile(id);
		// Empty for an unknown id, a missing file or a hash mismatch.
		return file != null ? LoadFile(file) : string.Empty;
	}

	public string LoadFile(File file)
	{
		return file.Exists() ? file.Load() : string.Empty;
	}

	// Get a file based on filename
	// Returns null if not found
	public File GetFile(string filename)
	{
		for (int i = 0; i < files.Length; ++i) {
			var file = files[i];
			if (file.Filename.Equals(filename)) {
				return file;
			}
		}
		return null;
	}

	// Get a file based on id
	// Returns null if not found
	public File GetFile(ushort id)
	{
		for (int i = 0; i < files.Length; ++i) {
			var file = files[i];
			if (file.Id == id) {
				return file;
			}
		}
		return null;
	}

	// Update the list of files, marking what needs to be updated
	public void SetFileList(WebDataFileGetList.Entry[] files)
	{
		// The list is rebuilt from the server entries alone, so local entries the server no longer
		// lists are dropped, while known entries keep their local version and hash.
		var tempFiles = new ArrayList();

		for (int i = 0; i < files.Length; ++i) {
			var entry = files[i];
			var file = GetFile(entry.Id);

			if (file != null) {
				file.SetServerVersion(entry.FileVersion);
			} else {
				file = new File(entry);
			}

			tempFiles.Add(file);
		}

		this.files = (File[]) tempFiles.ToArray(typeof(File));

		Sort();
	}

	private void Sort()
	{
		// Names in downloadFirst sort ahead of others, names in downloadLast sort behind, and ties
		// fall back to ascending Id.
		ArrayUtility.Sort<File>(files, (File f0, File f1) => {
			var index0_0 = ArrayUtility.Exists(downloadFirst, f0.Filename);
			var index0_1 = ArrayUtility.Exists(downloadFirst, f1.Filename);
			if (index0_0 && !index0_1) {
				return -1;
			}
			if (index0_1 && !index0_0) {
				return 1;
			}

			var index1_0 = ArrayUtility.Exists(downloadLast, f0.Filename);
			var index1_1 = ArrayUtility.Exists(downloadLast, f1.Filename);
			if (index1_0 && !index1_1) {
				return 1;
			}
			if (index1_1 && !index1_0) {
				return -1;
			}

			return f0.Id.CompareTo(f1.Id);
		});
	}

	// Given the response file content, write the file and update the list state
	public void SetFile(ushort id, WebDataFileGet data)
	{
		var file = GetFile(id);
		if (file == null) {
			Debug.LogWarning("Retrieved file content for a file id that is not contained in local list <" + id + ">");
			return;
		}

		// The response must carry the entry's filename; otherwise the entry is removed from the
		// list.
		if (data.Filename.Equals(file.Filename)) {
			try {
				// Writes under the server version first, then updates version and hash, then
				// deletes the old file; e.g. local 2, server 3 writes name_3.txt and removes
				// name_2.txt. If the write throws, version and hash stay as they were and the
				// entry stays dirty.
				var filename = file.GetLocalPath(file.ServerVersion);
				System.IO.File.WriteAllText(filename, data.FileContent, System.Text.Encoding.UTF8);

				var oldVersion = file.LocalVersion;
				file.SetLocalVersion(file.ServerVersion);
				file.SetHashGivenJson(data.FileContent);

				// Local version 0 means no copy was ever written, so there is nothing to delete.
				if (oldVersion > 0 && oldVersion != file.LocalVersion) {
					System.IO.File.Delete(file.GetLocalPath(oldVersion));
				}
			} catch (Exception e) {
				Debug.LogWarning("Failed to write file <" + file.Filename + "> with error:\n" + e.Message);
			}
		} else { // The file we were given was different for some reason, so remove it from our list
			RemoveFile(id);
		}
	}

	// Public method to remove a file
	// and save to stateful
	public void RemoveFile(ushort id)
	{
		// Removes only the first entry with this id, then saves whether or not one was found.
		for (int i = 0; i < files.Length; ++i) {
			if (files[i].Id == id) {
				ArrayUtility.RemoveAt(ref files, i);
				break;
			}
		}

		Save();
	}

	// Delete all downloaded backend files
	// Do not delete anything with 'prefs' in the file name
	public void DeleteAll()
	{
		// Only top-level .txt files are listed, and the "prefs" test runs on each full lowercased
		// path.
		var filenames = Directory.GetFiles(Application.persistentDataPath, "*.txt");
		for (int i = 0; i < filenames.Length; ++i) {
			var filename = filenames[i];
			if (filename.ToLower().Contains("prefs")) {
				continue;
			}
			try {
				System.IO.File.Delete(filename);
			} catch (Exception e) {
				Debug.LogWarning("Failed to delete <" + filename + ">:\n\n" + e.Message);
			}
		}
	}

	private void OnGetFileListCompleted(WebRequest<WebDataFileGetList> request)
	{
		// Success needs both IsError false and a Type other than Error.
		if (false == request.IsError && request.Type != WebRequestType.Error) {
			SetFileList(request.Data.Entries);
		} else {
			Error = string.IsNullOrEmpty(request.Message) ? "Received error from backend while getting list" : request.Message;
		}

		// Set last so the coroutine resumes only after the list has been merged or the error
		// recorded.
		hasRetrievedFileList = true;
	}

	private void OnGetFileCompleted(WebRequest<WebDataFileGet> request)
	{
		if (false == request.IsError && request.Type != WebRequestType.Error) {
			// The id comes from the request's "Id" parameter, not from the response data.
			var id = (ushort) request.GetParameter("Id").IntValue;
			SetFile(id, request.Data);

		} else {
			// Only a "does not exist" error drops the entry; other errors leave it dirty for a
			// later update.
			if (request.Type == WebRequestType.Error && false == string.IsNullOrEmpty(request.Message) && request.Message.Contains("does not exist")) {
				// Remove the file from our list
				var id = (ushort) request.GetParameter("Id").IntValue;
				RemoveFile(id);
			}
			Error = string.IsNullOrEmpty(request.Message) ? "Received error from backend while getting file" : request.Message;
		}

		// Cleared last so the waiting coroutine sees the effects of SetFile or RemoveFile.
		isDownloadingFile = false;
	}
}
