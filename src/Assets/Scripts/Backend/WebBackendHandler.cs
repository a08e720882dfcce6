/*
 * Connects the game's login, level progress, achievements and gifts to a remote backend through a
 * Facebook sign-in. It is a persistent singleton that restores the saved id and token from Prefs
 * and logs out when the backend reports an invalid token. Most public calls forward to the
 * WebBackend singleton only when that backend is supported and an access token exists; otherwise
 * they either do nothing or hand the caller an error request at once. A stored callback field
 * marks each operation that is in flight and blocks a second call of the same kind until the first
 * finishes. Bulk uploads run as coroutines that send one request at a time and poll shared flags
 * until the reply arrives.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Only one instance survives Awake. The Facebook id, access token and retrieved-progress flag live
/// both in these properties and in Prefs, and login, logout and progress retrieval keep the two in
/// step.
/// </summary>
public class WebBackendHandler : MonoSingleton<WebBackendHandler>
{
    #region Logic Delegates
    public delegate void OnLoginCompleted(bool success, string message);
    public delegate void OnGetLevelProgressCompleted(bool success);
    public delegate void OnSetLevelProgressCompleted(bool success);
    public delegate void OnGetLevelPointsCompleted(bool success, string message, WebDataLevelGet data);
    public delegate void OnGetAllAchievementsCompleted(bool success);
    public delegate void OnSetAllAchievementsCompleted(bool success);
    // Bad implementation on api
    public delegate void OnSetGiftCompleted(bool success);
    // Stores array of requests
    // Sending multiple requests in one go will stack the requests and send them in wrong sequence
    public delegate void OnSetGiftsCompleted(WebRequest<WebData>[] requests);
    public delegate void OnGetAllGiftsCompleted(bool success, GiftProduct[] entries);
    public delegate void OnCollectGiftCompleted(bool success);
    
    /// <summary>
    /// A non-null value means that operation is still running: Login, GetLevelProgress,
    /// SetLevelProgress, GetAllAchievements, SetAllAchievements and GetAllGifts refuse to start
    /// while their field is set. Each completion path clears the field so the next call can go
    /// ahead.
    /// </summary>
    private OnLoginCompleted methodLoginCompleted;
    private OnGetLevelProgressCompleted methodGetLevelProgressCompleted;
    private OnSetLevelProgressCompleted methodSetLevelProgressCompleted;
    private OnGetAllAchievementsCompleted methodGetAllAchievementsCompleted;
    private OnSetAllAchievementsCompleted methodSetAllAchievementsCompleted;
    private OnGetAllGiftsCompleted methodGetAllGiftsCompleted;

    // Controller attribute and method for webbackendhandler
    private bool isWaitingForSetLevelProgress = false;
    private bool isSetLevelProgressSuccess = true;
    /// <summary>
    /// The same waiting and success handshake, used by DoSetAllAchievements and
    /// OnSubSetAchievementCompleted.
    /// </summary>
    private bool isWaitingForSetAllAchievements = false;
    private bool isSetAllAchievementsSuccess = true;

    #endregion

    #region Internal Data Types
    [Serializable]
    class FacebookAccount
    {
        [SerializeField]
        private string _name = string.Empty;
        [SerializeField]
        private string _id = string.Empty;
        [SerializeField]
        private string _accessToken = string.Empty;

        public string Name
        {
            get { return _name; }
        }

        public string Id
        {
            get { return _id; }
        }

        public string AccessToken
        {
            get { return _accessToken; }
        }
    }
	#endregion

	#region Public Editor Variables
    [Header("Facebook (Editor only)")]
    [SerializeField,PAArraySelect("editorFacebookAccounts")]
    private int selectedFacebookAccount = 0;
    [SerializeField] private FacebookAccount[] editorFacebookAccounts = new FacebookAccount[0];
    #endregion

    #region Events
    /// <summary>
    /// Raised with false by Logout and with true after the backend has created the user.
    /// </summary>
    public Action<bool> onLoggedInChanged;
    /// <summary>
    /// Raised after every progress response, whether it succeeded or failed.
    /// </summary>
    public Action onGetProgressCompleted;
    #endregion

    #region Public Properties
    public long ID { get; private set; }
    public string AccessToken { get; private set; }
    public bool IsLoggedIn { get; private set; }
    /// <summary>
    /// Restored from Prefs in Awake, set after a successful progress download, and cleared by
    /// Logout.
    /// </summary>
    public bool HasRetrievedProgress { get; private set; }
    public bool HasRetrievedAchievements { get; private set; }
	#endregion

	#region Public Methods
	#region Login/Logout

    /// <summary>
    /// A second copy destroys its whole GameObject and returns before base.Awake, so only the first
    /// instance restores state and subscribes. IsLoggedIn is true exactly when a non-empty token
    /// was saved.
    /// </summary>
    protected override void Awake()
    {
        if(MonoSingleton<WebBackendHandler>.Instance != null && !MonoSingleton<WebBackendHandler>.Instance.Equals(this))
        {
            Destroy(this.gameObject);
            return;
        }

        base.Awake();
        DontDestroyOnLoad(this.gameObject);

        ID = Prefs.GetFacebookId();
        AccessToken = Prefs.GetFacebookAccessToken();
        IsLoggedIn = !string.IsNullOrEmpty(AccessToken);
        HasRetrievedProgress = Prefs.GetRetrievedProgress();
		// This requires the WebBackend singleton to exist when this Awake runs; the event lets
		// every backend reply force a logout on an invalid token.
		MonoSingleton<WebBackend>.Instance.onPreCompletedEvents += this.OnPreCompletedEvents;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The backend may already be gone during teardown, so the handler is only removed if it
        // still exists.
        if (MonoSingleton<WebBackend>.Instance != null)
        {
            MonoSingleton<WebBackend>.Instance.onPreCompletedEvents -= this.OnPreCompletedEvents;
        }
    }

    /// <summary>
    /// Login runs as a chain: Facebook.Login, then OnFacebookLogin, then Facebook.GetMyID, then
    /// OnFacebookGetMyID, then WebBackend.CreateUser, then OnCreateUserCompleted. Each failing step
    /// reports to the stored callback and clears it. An early refusal calls the method at once and
    /// stores nothing.
    /// </summary>
    public void Login(OnLoginCompleted method)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            method(false, "Network error");
            return;
        }

        // A non-null methodLoginCompleted means a login is already running, so a second caller
        // also gets "Not Supported".
        if(!MonoSingleton<WebBackend>.Instance.IsSupported || methodLoginCompleted != null)
        {
            method(false, "Not Supported");
            return;
        }

        methodLoginCompleted = method;

        // Both events go to one handler, which unsubscribes from both on its first call, so each
        // Login produces one callback.
        Facebook.onLogin += this.OnFacebookLogin;
        Facebook.onReauthorization += this.OnFacebookLogin;
        Facebook.Login();
    }
    /// <summary>
    /// Clears the in-memory state and the Prefs copies, so a restart also starts logged out. The
    /// login failure paths and OnPreCompletedEvents also call this.
    /// </summary>
    public void Logout()
    {
        Facebook.Logout();
        ID = 0L;
        AccessToken = string.Empty;
        IsLoggedIn = false;
        HasRetrievedAchievements = false;
        HasRetrievedProgress = false;

        Prefs.SetFacebookId(0L);
        Prefs.SetFacebookAccessToken(string.Empty);
        Prefs.SetRetrievedAchievements(false);
        Prefs.SetRetrievedProgress(false);

        if(onLoggedInChanged != null)
        {
            onLoggedInChanged(false);
        }
    }
    /// <summary>
    /// On success the id and token are taken from the request's parameters, saved to Prefs, and
    /// reported to the login callback and then the onLoggedInChanged listeners.
    /// </summary>
    private void OnCreateUserCompleted(WebRequest<WebData> request)
    {
        if(!request.IsError)
        {
            this.ID = request.GetParameter("FacebookId").LongValue;
            this.AccessToken = request.GetParameter("Token").StringValue;

            Prefs.SetFacebookId(this.ID);
            Prefs.SetFacebookAccessToken(this.AccessToken);
            this.IsLoggedIn = true;

            if(methodLoginCompleted != null)
            {
                methodLoginCompleted(true, "Success!");
            }

            if(onLoggedInChanged != null)
            {
                onLoggedInChanged(true);
            }

            // Cleared after the callbacks so a new Login is accepted afterwards.
            this.methodLoginCompleted = null;

            Analytics.LogFacebookLogin();
        }
        else
        {
            // Logout runs first, so listeners get onLoggedInChanged(false) and the login callback
            // sees a logged-out state.
            this.Logout();

            if (methodLoginCompleted != null)
            {
                methodLoginCompleted(false, request.Message);
            }

            this.methodLoginCompleted = null;
        }
    }
    private void OnFacebookLogin(bool success, int code, string message)
    {
        // Unsubscribing before branching keeps a later login or reauthorization event from
        // re-entering this chain.
        Facebook.onLogin -= this.OnFacebookLogin;
        Facebook.onReauthorization -= this.OnFacebookLogin;

        if (success)
        {
            Facebook.GetMyID(this.OnFacebookGetMyID);
        }
        else
        {
            if(methodLoginCompleted != null)
            {
                methodLoginCompleted(false, message);
            }

            this.methodLoginCompleted = null;
        }
    }
    #endregion
    #region GetUserInformation
    /// <summary>
    /// Gets the user information attached to your authorization token. This method does not work for other tokens.
    /// </summary>
    /// <param name="method"></param>
    public void GetUserInformation(WebBackend.OnUserGetInformation method)
    {
        // When the guard fails, the request is still obtained from WebBackend with the final
        // argument false. It is then marked as an error and passed straight back, so the caller
        // always gets one callback, here synchronously.
        if (MonoSingleton<WebBackend>.Instance.IsSupported && !string.IsNullOrEmpty(this.AccessToken))
        {
            MonoSingleton<WebBackend>.Instance.GetUserInformation(method, true);
        }
        else if (method != null)
        {
            WebRequest<WebDataUserGetInformation> request = MonoSingleton<WebBackend>.Instance.GetUserInformation(method, false);
            // "Invalid access token" means the backend is supported but no token exists; otherwise
            // the message is "Not supported".
            request.SetError(MonoSingleton<WebBackend>.Instance.IsSupported ? "Invalid access token" : "Not supported");
            method(request);
        }
    }
#endregion

    #region Friends
    /// <summary>
    /// Same pattern as GetUserInformation: forward when possible, otherwise return an error request
    /// immediately.
    /// </summary>
    public void GetFriends(WebBackend.OnLevelGetFriends method)
    {
        if (MonoSingleton<WebBackend>.Instance.IsSupported && !string.IsNullOrEmpty(this.AccessToken))
        {
            MonoSingleton<WebBackend>.Instance.GetFriendsProgress(method, true);
        }
        else if (method != null)
        {
            var request = MonoSingleton<WebBackend>.Instance.GetFriendsProgress(method, false);
            request.SetError(MonoSingleton<WebBackend>.Instance.IsSupported ? "Invalid access token" : "Not supported");
            method(request);
        }
    }
    #endregion

    #region Level Progress
    /// <summary>
    /// Unlike the getters above, a refused call returns silently and the method is never invoked.
    /// That covers an unsupported backend, no token, or a download already pending.
    /// </summary>
    public void GetLevelProgress(OnGetLevelProgressCompleted method)
    {
        if(MonoSingleton<WebBackend>.Instance.IsSupported && !string.IsNullOrEmpty(this.AccessToken) && methodGetLevelProgressCompleted == null)
        {
            this.methodGetLevelProgressCompleted = method;
            MonoSingleton<WebBackend>.Instance.GetProgress(OnBackendGetLevelProgressCompleted, true);
        }
    }
    /// <summary>
    /// Refused calls return silently as well. Otherwise the flags are reset, because a previous run
    /// may have left the success flag false.
    /// </summary>
    public void SetLevelProgress(OnSetLevelProgressCompleted method)
    {
        if (!MonoSingleton<WebBackend>.Instance.IsSupported || string.IsNullOrEmpty(this.AccessToken) || methodSetLevelProgressCompleted != null)
        {
            return;
        }

        this.methodSetLevelProgressCompleted = method;

        this.isWaitingForSetLevelProgress = false;
        this.isSetLevelProgressSuccess = true;
        this.StartCoroutine(this.DoSetLevelProgress());
    }

    /// <summary>
    /// Walks worlds by position and stops at the first locked world, so later worlds are never
    /// uploaded. In each unlocked world, every level marked dirty is sent on its own, and the
    /// coroutine waits for the reply before sending the next. The first failed request ends both
    /// loops. If nothing was dirty, the callback receives true.
    /// </summary>
    private IEnumerator DoSetLevelProgress()
    {
        for (int i = 0; i < DataStorage.Worlds.Count; i++)
        {
            Data.World world = DataStorage.Worlds.GetAt(i);
            if (!world.IsUnlocked)
            {
                break;
            }

            for (int j = 0; j < world.Count; j++)
            {
                Data.LevelInfo li = world.GetAt(j);
                if (li.IsBackendMarkedAsDirty)
                {
                    this.isWaitingForSetLevelProgress = true;

                    // The reply goes to OnSubSetLevelProgressCompleted, which only records the
                    // outcome and releases the wait below.
                    MonoSingleton<WebBackend>.Instance.SetPoints(li.WorldId, li.Id, li.Points, li.Stars, li.QuestCollected, this.OnSubSetLevelProgressCompleted, true);

                    // Polls once per frame until the callback clears the flag.
                    while (this.isWaitingForSetLevelProgress)
                    {
                        yield return null;
                    }

                    if (!this.isSetLevelProgressSuccess) { break; }
                }
            }

            if (!this.isSetLevelProgressSuccess) { break; }
        }

        if(this.methodSetLevelProgressCompleted != null)
        {
            this.methodSetLevelProgressCompleted(this.isSetLevelProgressSuccess);
        }

        // Cleared after the callback so SetLevelProgress can be called again.
        this.methodSetLevelProgressCompleted = null;

        yield return null;
    }

    private void OnSubSetLevelProgressCompleted(WebRequest<WebData> request)
    {
        this.isSetLevelProgressSuccess = !request.IsError;
        this.isWaitingForSetLevelProgress = false;
    }

    /// <summary>
    /// Same forward-or-fail pattern as GetUserInformation, with the level arguments passed through
    /// unchanged.
    /// </summary>
    public void GetLevelPoints(int worldId, int levelId, int count, WebBackend.OnLevelGet method)
    {
        if (MonoSingleton<WebBackend>.Instance.IsSupported && !string.IsNullOrEmpty(this.AccessToken))
        {
            MonoSingleton<WebBackend>.Instance.GetPoints(worldId, levelId, count, method, true);
        }
        else if (method != null)
        {
            WebRequest<WebDataLevelGet> request = MonoSingleton<WebBackend>.Instance.GetPoints(worldId, levelId, count, method, false);
            request.SetError(MonoSingleton<WebBackend>.Instance.IsSupported ? "Invalid access token" : "Not supported");
            method(request);
        }
    }
    /// <summary>
    /// Fire-and-forget: the caller gets no callback, and the reply only clears the level's dirty
    /// mark.
    /// </summary>
    public void SetLevelPoints(int worldId, int levelId, int points, int stars, bool questCollected)
    {
        if (MonoSingleton<WebBackend>.Instance.IsSupported && !string.IsNullOrEmpty(this.AccessToken))
        {
            MonoSingleton<WebBackend>.Instance.SetPoints(worldId, levelId, points, stars, questCollected, this.OnSetLevelPointsCompleted, true);
        }
    }
    /// <summary>
    /// World and level are found again from the request's parameters. Ids that no longer exist
    /// locally are ignored, and on error the level stays dirty.
    /// </summary>
    private void OnSetLevelPointsCompleted(WebRequest<WebData> request)
    {
        if (!request.IsError)
        {
            int worldId = request.GetParameter("WorldId").IntValue;
            int levelId = request.GetParameter("LevelId").IntValue;

            Data.World world = DataStorage.Worlds.Get(worldId);
            if(world != null)
            {
                Data.LevelInfo levelInfo = world.Get(levelId);
                if(levelInfo != null)
                {
                    levelInfo.UnmarkAsDirty();
                }
            }
        }
    }
    /// <summary>
    /// On success, each backend world and level found locally is unlocked and gets its points,
    /// stars and quest flag. The highest world id and the highest level id within that world are
    /// tracked, every level up to that point is unlocked, and the level after it opens if it has
    /// been played. The callback and onGetProgressCompleted fire on both success and error.
    /// </summary>
    private void OnBackendGetLevelProgressCompleted(WebRequest<WebDataLevelGetProgress> request)
    {
        if (!request.IsError)
        {
            int highestUnlockedWorldId = 0;
            int highestUnlockedLevelId = 0;
            for (int i = 0; i < request.Data.Entries.Length; i++)
            {
                WebDataLevelGetProgress.WorldEntry entry = request.Data.Entries[i];
                Data.World world = DataStorage.Worlds.Get(entry.WId);

                // World from backend doesn't exist
                if (world == null)
                { continue; }

                // Unlocking world
                world.Unlock();
                // A higher world resets the level tracker, so the level id always belongs to
                // highestUnlockedWorldId. For example, if world 2 arrives before world 1, world
                // 1's levels cannot raise the tracker because their WorldId does not match.
                if (highestUnlockedWorldId < world.Id)
                {
                    highestUnlockedWorldId = world.Id;
                    highestUnlockedLevelId = 0;
                }

                

                // Loop through each level in the world
                for (int j = 0; j < entry.Levels.Length; j++)
                {
                    WebDataLevelGetProgress.LevelEntry levelEntry = entry.Levels[j];
                    Data.LevelInfo levelInfo = world.Get(levelEntry.LId);
                    
                    // Level from backend doesn't exist
                    if (levelInfo == null)
                    { continue; }

                    // Unlocking level
                    levelInfo.Unlock();

                    // Setting values
                    levelInfo.SetValues(levelEntry.Points, levelEntry.Stars, levelEntry.QuestCollected);
                    
                    // Checking if levelInfo is more far ahead then highestUnlockedLevel
                    if (highestUnlockedWorldId == levelInfo.WorldId && highestUnlockedLevelId < levelInfo.Id)
                    {
                        highestUnlockedLevelId = levelInfo.Id;
                    }

                    // Objectives that are not loaded are loaded only for this step and unloaded
                    // again afterwards. The first Stars objectives are marked collected; for
                    // example, 2 stars marks Objectives[0] and Objectives[1].
                    bool deleteObjectives = levelInfo.Objectives.Length == 0;
                    if(deleteObjectives)
                    {
                        levelInfo.LoadObjectives();
                    }

                    // Collect all objectives
                    for(int k = 0; k < levelInfo.Stars; k++)
                    {
                        levelInfo.Objectives[k].SetAsCollected();
                    }

                    if(deleteObjectives)
                    {
                        levelInfo.UnloadObjectives(false);
                    }
                }
            }

            // Second pass: unlocks everything below the highest point that was reached.
            Data.World highestUnlockedWorld = DataStorage.Worlds.Get(highestUnlockedWorldId);
            if (highestUnlockedWorld != null)
            {
                Data.LevelInfo highestUnlockedLevel = highestUnlockedWorld.Get(highestUnlockedLevelId);
                if (highestUnlockedLevel != null)
                {
                    // Visits world positions 0 through highestUnlockedWorldId through GetAt and
                    // unlocks each of those worlds that is still locked.
                    for (int j = 0; j < highestUnlockedWorldId + 1; j++)
                    {
                        Data.World w = DataStorage.Worlds.GetAt(j);
                        if (!w.IsUnlocked)
                        { w.Unlock(); }
                        for (int k = 0; k < w.Levels.Length; k++)
                        {
                            // next level in the world
                            Data.LevelInfo li = w.GetAt(k);
                            if (!li.IsUnlocked)
                            {
                                if (li.WorldId <= highestUnlockedLevel.WorldId)
                                {
                                    // Levels in a lower world are all unlocked; in the highest
                                    // world, only levels whose id is at or below the highest. For
                                    // example, with highest (2,3), all of world 1 unlocks and
                                    // levels 1 to 3 of world 2 unlock.
                                    if (li.WorldId < highestUnlockedLevel.WorldId || li.Id <= highestUnlockedLevel.Id)
                                    {
                                        li.Unlock();
                                    }
                                }
                            }
                        }
                    }

                    // Player has played the last unlocked level
                    if (highestUnlockedLevel.HasPlayed)
                    {
                        // Unlock next level
                        Data.World nextWorld = null;
                        Data.LevelInfo nextLevel = null;
                        // If no next level exists, nothing more is unlocked. If the next level is
                        // in another world, that world is unlocked too.
                        if (DataStorage.Worlds.TryGetNext(highestUnlockedLevel, out nextWorld, out nextLevel))
                        {
                            // Next world is different
                            if (nextWorld.Id != highestUnlockedWorld.Id)
                            {
                                nextWorld.Unlock();
                            }

                            // Unlock next level
                            nextLevel.Unlock();
                        }
                    }
                }
            }

            // Consumables are reloaded from Prefs after a successful download. The retrieved flag
            // is saved so Awake can restore it.
            DataStorage.Consumables.LoadPrefsData();

            Prefs.SetRetrievedProgress(true);
            this.HasRetrievedProgress = true;
        }

        if(methodGetLevelProgressCompleted != null)
        {
            methodGetLevelProgressCompleted(!request.IsError);
        }

        methodGetLevelProgressCompleted = null;

        if(onGetProgressCompleted != null)
        {
            onGetProgressCompleted();
        }
    }
    #endregion

    #region Achievements
    /// <summary>
    /// Uses the same silent refusal and single-pending rule as GetLevelProgress.
    /// </summary>
    public void GetAllAchievements(OnGetAllAchievementsCompleted method)
    {
        if(MonoSingleton<WebBackend>.Instance.IsSupported && !string.IsNullOrEmpty(this.AccessToken) && methodGetAllAchievementsCompleted == null)
        {
            this.methodGetAllAchievementsCompleted = method;
            MonoSingleton<WebBackend>.Instance.GetAllAchievements(OnBackendGetAllAchievementsCompleted, true);
        }
    }

    /// <summary>
    /// Resets the handshake flags before starting the upload coroutine; refused calls return
    /// without invoking the method.
    /// </summary>
    public void SetAllAchievements(OnSetAllAchievementsCompleted method)
    {
        if (!MonoSingleton<WebBackend>.Instance.IsSupported || string.IsNullOrEmpty(this.AccessToken) || methodSetAllAchievementsCompleted != null)
        {
            return;
        }

        this.methodSetAllAchievementsCompleted = method;

        this.isWaitingForSetAllAchievements = false;
        this.isSetAllAchievementsSuccess = true;
        this.StartCoroutine(this.DoSetAllAchievements());
    }

    /// <summary>
    /// Fire-and-forget upload of one value; OnSetAchievementCompleted handles the reply.
    /// </summary>
    public void SetAchievementSet(byte id, uint value)
    {
        if (MonoSingleton<WebBackend>.Instance.IsSupported && !string.IsNullOrEmpty(this.AccessToken))
        {
            MonoSingleton<WebBackend>.Instance.SetAchievement(id, value, OnSetAchievementCompleted, true);
        }
    }

    /// <summary>
    /// On success, the local CurrentValue is only raised, never lowered, and the dirty mark is
    /// cleared either way. For example, local 3 with server 5 becomes 5, while local 7 with server
    /// 5 stays 7.
    /// </summary>
    private void OnSetAchievementCompleted(WebRequest<WebDataAchievementSet> request)
    {
        if(!request.IsError)
        {
            int id = request.GetParameter("AchievementId").IntValue;
            Data.Achievement achievement = DataStorage.Achievements.Get(id);
            if(achievement != null)
            {
                if(achievement.CurrentValue < request.Data.Value)
                {
                    achievement.SetValue(request.Data.Value);
                }            
                achievement.UnmarkAsDirty();
            }
        }
    }

    /// <summary>
    /// Achievements whose id is unknown locally are skipped; each known one takes its backend value
    /// through SetBackendValue.
    /// </summary>
    private void OnBackendGetAllAchievementsCompleted(WebRequest<WebDataAchievementGetAll> request)
    {
        if(!request.IsError)
        {
            for (int i = 0; i < request.Data.Entries.Length; i++)
            {
                WebDataAchievementGetAll.Entry entry = request.Data.Entries[i];
                Data.Achievement achievement = DataStorage.Achievements.Get(entry.AchievementId);
                if(achievement == null)
                {
                    continue;
                }

                achievement.SetBackendValue(entry.Value);
            }

            Prefs.SetRetrievedAchievements(true);
            this.HasRetrievedAchievements = true;
        }

        if(methodGetAllAchievementsCompleted != null)
        {
            methodGetAllAchievementsCompleted(!request.IsError);
        }

        methodGetAllAchievementsCompleted = null;
    }

    /// <summary>
    /// Unlike the level upload, every achievement is checked, with no stop at locked entries. Dirty
    /// ones are sent one at a time, and the first failure ends the loop.
    /// </summary>
    private IEnumerator DoSetAllAchievements()
    {
        for (int i = 0; i < DataStorage.Achievements.Count; i++)
        {
            Data.Achievement a = DataStorage.Achievements.GetAt(i);
            {
                if (a.IsBackendMarkedAsDirty)
                {
                    this.isWaitingForSetAllAchievements = true;

                    // The id is cast to byte, so ids must lie in 0 to 255 to reach the backend
                    // unchanged.
                    MonoSingleton<WebBackend>.Instance.SetAchievement((byte)a.Id, a.CurrentTotalValue, this.OnSubSetAchievementCompleted, true);

                    while (this.isWaitingForSetAllAchievements)
                    {
                        yield return null;
                    }

                    if (!this.isSetAllAchievementsSuccess) { break; }
                }
            }
        }

        if(this.methodSetAllAchievementsCompleted != null)
        {
            this.methodSetAllAchievementsCompleted(this.isSetAllAchievementsSuccess);
        }

        this.methodSetAllAchievementsCompleted = null;

        yield return null;
    }

    /// <summary>
    /// Releases the coroutine's wait. On success it compares against CurrentTotalValue and raises
    /// the value only through SetBackendValue, unlike OnSetAchievementCompleted, which uses
    /// CurrentValue and SetValue.
    /// </summary>
    private void OnSubSetAchievementCompleted(WebRequest<WebDataAchievementSet> request)
    {
        this.isSetAllAchievementsSuccess = !request.IsError;
        this.isWaitingForSetAllAchievements = false;

        if(this.isSetAllAchievementsSuccess)
        {
            int id = request.GetParameter("AchievementId").IntValue;
            Data.Achievement achievement = DataStorage.Achievements.Get(id);
            if(achievement != null)
            {
                if(achievement.CurrentTotalValue < request.Data.Value)
                {
                    achievement.SetBackendValue(request.Data.Value);
                }            
                achievement.UnmarkAsDirty();
            }
        }
    }
    #endregion

    #region Gifts
    /// <summary>
    /// A refused call here does report back: the method is called at once with false and an empty
    /// array.
    /// </summary>
    public void GetAllGifts(OnGetAllGiftsCompleted method)
    {
        if (MonoSingleton<WebBackend>.Instance.IsSupported && !string.IsNullOrEmpty(this.AccessToken) && methodGetAllGiftsCompleted == null)
        {
            this.methodGetAllGiftsCompleted = method;
            MonoSingleton<WebBackend>.Instance.GetAllGifts(OnBackendGetAllGiftsCompleted, true);
        } else if (method != null) {
            method (false, new GiftProduct[0]);
        }
    }

    // Bad implementation from api
    // Current implementation only supports single one request at a time.
    public IEnumerator SetGifts(long[] toUserIds, byte itemId, byte value, OnSetGiftsCompleted method)
    {
        if (MonoSingleton<WebBackend>.Instance.IsSupported && !string.IsNullOrEmpty(this.AccessToken) && toUserIds.Length > 0)
        {
            // The counter starts at the number of recipients, and each reply lowers it by one.
            int sendingGiftsCount = toUserIds.Length;
            WebRequest<WebData>[] requests = new WebRequest<WebData>[toUserIds.Length];
            for (int i = 0; i < toUserIds.Length; i++)
            {
                // count is the counter's value before this send. For example, with 3 recipients,
                // the first pass waits while the counter is still 3, and the reply drops it to 2
                // so the next send can start.
                int count = toUserIds.Length - i;
                MonoSingleton<WebBackend>.Instance.SetGift(toUserIds[i], itemId, value,
                    delegate(WebRequest<WebData> r) {
                        // Clamp keeps the counter within 0 to the number of recipients.
                        sendingGiftsCount = Mathf.Clamp(sendingGiftsCount - 1, 0, toUserIds.Length);
                        requests[i] = r;
                    },
                    true
                );
                while (count == sendingGiftsCount)
                {
                    yield return null;
                }
            }
            if (method != null)
            {
                method(requests);
            }
        } else if (method != null) {
            // This request is built locally only to carry the error to the method.
            var request = new WebRequest<WebData>(0, string.Empty);
            request.SetError("Not supported");
            method(new WebRequest<WebData>[] {request});
            yield return null;
        }
    }

    /// <summary>
    /// Single gift: forwards to the backend, or hands the method a locally built "Not supported"
    /// request.
    /// </summary>
    public void SetGift(long toUserId, byte itemId, byte value, WebBackend.OnCompleted method)
    {
        if (MonoSingleton<WebBackend>.Instance.IsSupported && !string.IsNullOrEmpty(this.AccessToken))
        {
            MonoSingleton<WebBackend>.Instance.SetGift(toUserId, itemId, value, method, true);
        }
        else if (method != null)
        {
            var request = new WebRequest<WebData>(0, string.Empty);
            request.SetError("Not supported");
            method(request);
        }
    }

    // Bad implementation on api
    // Collect gift now returns single gift instead of whole array
    public void CollectGift(long id , WebBackend.OnGiftCollect method)
    {
        // Forwards the collect request when supported and a token exists; otherwise an error
        // request is passed straight to the method.
        if (MonoSingleton<WebBackend>.Instance.IsSupported && !string.IsNullOrEmpty(this.AccessToken))
        {
            MonoSingleton<WebBackend>.Instance.CollectGift(id, method, true);
        }
        else if (method != null)
        {
            var request = new WebRequest<WebDataGiftCollect>(0, string.Empty);
            request.SetError("Not supported");
            method(request);
        }
    }

    // Returns an array of GiftProducts
    private void OnBackendGetAllGiftsCompleted(WebRequest<WebDataGiftGetAll> request)
    {
        GiftProduct[] data = new GiftProduct[0];
        if(!request.IsError)
        {
            var entries = new System.Collections.ArrayList();
            for (int i = 0; i < request.Data.Entries.Length; i++)
            {
                WebDataGiftGetAll.Entry entry = request.Data.Entries[i];
                Data.DailyProduct product = DataStorage.Configuration.GetGift(entry.ItemId);
                
                if(product != null)
                {
                    entries.Add(new GiftProduct(entry, product));
                }
            }
            // The untyped list is copied into a typed GiftProduct array.
            data = (GiftProduct[]) entries.ToArray(typeof(GiftProduct));
        }

        if(methodGetAllGiftsCompleted != null)
        {
            methodGetAllGiftsCompleted(!request.IsError, data);
        }

        methodGetAllGiftsCompleted = null;
    }
    #endregion
    #endregion

    #region Helper Methods
    private FacebookAccount GetFacebookAccount()
    {
        return new FacebookAccount();
    }

    /// <summary>
    /// On success the Facebook user id and token are sent to the backend, whose reply goes to
    /// OnCreateUserCompleted. On failure the user is logged out and the login callback receives the
    /// Facebook message.
    /// </summary>
    private void OnFacebookGetMyID(bool success, long userId, string message)
    {
        if(success)
        {
            MonoSingleton<WebBackend>.Instance.CreateUser(userId, Facebook.GetAccessToken(), this.OnCreateUserCompleted, true);
        }
        else
        {
            this.Logout();

            if(methodLoginCompleted != null)
            {
                methodLoginCompleted(false, message);
            }

            this.methodLoginCompleted = null;
        }
    }

    // This was to forcefully make players Logout if their accesstoken is invalid.
    private void OnPreCompletedEvents(string message, bool isError)
    {
        if (message.Equals("Invalid access token"))
        {
            this.Logout();
        }
    }
	#endregion
}
