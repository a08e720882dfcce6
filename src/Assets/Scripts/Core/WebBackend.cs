/*
 * Builds versioned backend URLs and parameter lists for user, level, file, achievement, gift and
 * ad-settings endpoints, and hands each request to WebAPI.Instance to send. Each public request
 * method takes a fresh id from a static counter. When it sends, Call attaches a typed internal
 * handler and OnPreCompleted, and stores the caller's callback under that id. On completion the
 * internal handler casts the request back to its type, GetDelegate removes and returns the stored
 * callback, and the handler invokes it if there is one. OnPreCompleted clears IsSupported on the
 * exact message "Version not supported", and SetUrl, SetVersion and ResetUrl set it back to true
 * whenever they change a value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0168

/// <summary>
/// Singleton that survives scene loads; in Awake a second instance destroys its own GameObject so
/// only the first one handles requests.
/// </summary>
public class WebBackend : MonoSingleton<WebBackend>
{
    /// <summary>
    /// Each callback type matches one response data type. Callbacks are stored as object and cast
    /// back with GetDelegate, so the type a handler asks for must match the one its public method
    /// accepted, or the cast throws InvalidCastException.
    /// </summary>
    public delegate void OnUserGetInformation(WebRequest<WebDataUserGetInformation> request);

    public delegate void OnCompleted(WebRequest<WebData> request);

    public delegate void OnGetFileListCompleted(WebRequest<WebDataFileGetList> request);

    public delegate void OnGetFileCompleted(WebRequest<WebDataFileGet> request);

    public delegate void OnAchievementSet(WebRequest<WebDataAchievementSet> request);

    public delegate void OnAchievementGetAll(WebRequest<WebDataAchievementGetAll> request);

    public delegate void OnGiftGetAll(WebRequest<WebDataGiftGetAll> request);

    public delegate void OnGiftCollect(WebRequest<WebDataGiftCollect> request);

    public delegate void OnGetCommercialSettingsCompleted(WebRequest<WebDataCommercialSettings> request);

    public delegate void OnLevelGetProgress(WebRequest<WebDataLevelGetProgress> request);

    public delegate void OnLevelGetFriends(WebRequest<WebDataLevelGetFriends> request);

    public delegate void OnLevelGet(WebRequest<WebDataLevelGet> request);

    /// <summary>
    /// Passed as the useToken flag to every Call from the public methods; when true, WebAPI also
    /// receives _tokenKey and _token.
    /// </summary>
    [SerializeField, Header("Cryptography")] private bool _useToken = false;

    [SerializeField, Header("URL")] private string _url = string.Empty;
    /// <summary>
    /// Inserted into every URL as "V" plus this value; an empty value drops that segment (see
    /// GetUrl). The GetCommercialSettings overload without a platform warns unless it is exactly
    /// "1000".
    /// </summary>
    [SerializeField] private string _version = "1000";
    [SerializeField] private string _tokenKey = string.Empty;
    /// <summary>
    /// Read at send time by the four-argument Call, so a SetToken(string) call affects only
    /// requests sent after it.
    /// </summary>
    [SerializeField] private string _token = string.Empty;

    /// <summary>
    /// Raised by OnPreCompleted for every request sent through Call, after IsSupported has been
    /// updated.
    /// </summary>
    public Action<string, bool> onPreCompletedEvents;

    /// <summary>
    /// Taken from the serialized _url in Awake, before any SetUrl, so ResetUrl can restore the
    /// inspector value.
    /// </summary>
    private string defaultUrl = string.Empty;

    /// <summary>
    /// Caller callbacks keyed by request id. An entry is removed on its first lookup, and an id
    /// that is already present makes Add throw ArgumentException.
    /// </summary>
    private readonly Dictionary<int, object> cachedDelegates = new Dictionary<int, object>();
    /// <summary>
    /// Static, so it is shared by every instance. It advances for every request built, including
    /// ones created with call set to false, and in the default unchecked context it wraps to
    /// negative after int.MaxValue.
    /// </summary>
    private static int nextId;

    public string Url => _url;
    public string Version => _version;
    public bool UseToken => _useToken;
    public string TokenKey => _tokenKey;
    public string Token => _token;

    /// <summary>
    /// False until Awake runs; also false after the server reports an unsupported version, until
    /// the URL or version changes.
    /// </summary>
    public bool IsSupported { get; private set; }

    #region METHODS

    /// <summary>
    /// The Instance check comes first so a duplicate is destroyed without running base.Awake or
    /// overwriting defaultUrl.
    /// </summary>
    protected override void Awake()
    {
        if (Instance != null && !Instance.Equals(this))
        {
            Destroy(gameObject);
        }
        else
        {
            defaultUrl = Url;
            IsSupported = true;

            DontDestroyOnLoad(gameObject);

            base.Awake();
        }
    }

    /// <summary>
    /// A changed URL marks the backend as supported again, so a server that rejected the old URL or
    /// version does not block the new one. An equal URL changes nothing.
    /// </summary>
    public void SetUrl(string url)
    {
        if (_url.Equals(url))
            return;

        _url = url;

        IsSupported = true;
    }

    /// <summary>
    /// Same rule as SetUrl: only a real change resets IsSupported.
    /// </summary>
    public void SetVersion(string version)
    {
        if (_version.Equals(version))
            return;

        _version = version;

        IsSupported = true;
    }

    /// <summary>
    /// Only stores the token used for later sends; the three-argument overload below sends a token
    /// to the server and leaves _token unchanged.
    /// </summary>
    public void SetToken(string token)
    {
        _token = token;
    }

    public void ResetUrl()
    {
        if (_url.Equals(defaultUrl))
            return;

        _url = defaultUrl;

        IsSupported = true;
    }

    /// <summary>
    /// On success the handler stores the FacebookId in Prefs. The other methods read their user id
    /// from Prefs.GetFacebookId, so they see the new id only after this request completes.
    /// </summary>
    public WebRequest<WebData> CreateUser(long facebookId, string token, OnCompleted onCompleted, bool call = true)
    {
        var url = GetUrl("User/Create");

        var param0 = new WebParameter("FacebookId", facebookId);
        var param1 = new WebParameter("Token", token);

        var request = new WebRequest<WebData>(nextId++, url, param0, param1);

        // With call false, no handlers are attached and no callback is cached, so onCompleted is
        // never stored or invoked by this class.
        if (call)
        {
            Call(request, InternalOnUserCreationCompleted, onCompleted, _useToken);
        }

        return request;
    }

    public WebRequest<WebDataUserGetInformation> GetUserInformation(OnUserGetInformation onCompleted, bool call = true)
    {
        var url = GetUrl("User/GetUserInformation");

        var param0 = new WebParameter("Id", Prefs.GetFacebookId());

        var request = new WebRequest<WebDataUserGetInformation>(nextId++, url, param0);

        if (call)
        {
            Call(request, InternalOnUserGetInformationCompleted, onCompleted, _useToken);
        }

        return request;
    }

    /// <summary>
    /// Sends the token under the id currently in Prefs; the result goes through the shared
    /// InternalOnCallCompleted.
    /// </summary>
    public WebRequest<WebData> SetToken(string token, OnCompleted onCompleted, bool call = true)
    {
        var url = GetUrl("User/SetToken");

        var param0 = new WebParameter("Id", Prefs.GetFacebookId());
        var param1 = new WebParameter("Token", token);

        var request = new WebRequest<WebData>(nextId++, url, param0, param1);

        if (call)
        {
            Call(request, InternalOnCallCompleted, onCompleted, _useToken);
        }

        return request;
    }

    /// <summary>
    /// Saves the id only when the request has no error flag and its type is not Error, but the
    /// caller's callback is invoked in every case.
    /// </summary>
    private void InternalOnUserCreationCompleted(object requestObject)
    {
        var request = (WebRequest<WebData>) requestObject;

        if (!request.IsError)
        {
            if (request.Type != WebRequestType.Error)
            {
                // Reads back the FacebookId parameter attached to the request in CreateUser.
                var iD = request.GetParameter("FacebookId").LongValue;

                Prefs.SetFacebookId(iD);
            }
        }


        var @delegate = GetDelegate<OnCompleted>(request.Id);

        @delegate?.Invoke(request);
    }

    private void InternalOnUserGetInformationCompleted(object requestObject)
    {
        var request = (WebRequest<WebDataUserGetInformation>) requestObject;

        var @delegate = GetDelegate<OnUserGetInformation>(request.Id);

        @delegate?.Invoke(request);
    }

    /// <summary>
    /// Shared completion handler for SetToken, SetPoints and SetGift, which all respond with plain
    /// WebData.
    /// </summary>
    private void InternalOnCallCompleted(object requestObject)
    {
        var request = (WebRequest<WebData>) requestObject;

        var @delegate = GetDelegate<OnCompleted>(request.Id);

        @delegate?.Invoke(request);
    }

    public WebRequest<WebDataLevelGetProgress> GetProgress(OnLevelGetProgress onCompleted, bool call = true)
    {
        var url = GetUrl("Level/GetProgress");

        var param0 = new WebParameter("UserId", Prefs.GetFacebookId());

        var request = new WebRequest<WebDataLevelGetProgress>(nextId++, url, param0);

        if (call)
        {
            Call(request, InternalOnGetProgressCompleted, onCompleted, _useToken);
        }

        return request;
    }

    /// <summary>
    /// Stars and points are sent as given, with no range check here. The questCompleted flag is
    /// sent under the key "QuestCollected".
    /// </summary>
    public WebRequest<WebData> SetPoints(int worldId, int levelId, int points, int stars, bool questCompleted,
        OnCompleted onCompleted, bool call = true)
    {
        var url = GetUrl("Level/SetPoints");

        var param0 = new WebParameter("Id", Prefs.GetFacebookId());
        var param1 = new WebParameter("WorldId", worldId);
        var param2 = new WebParameter("LevelId", levelId);
        var param3 = new WebParameter("Points", points);
        var param4 = new WebParameter("Stars", stars);
        var param5 = new WebParameter("QuestCollected", questCompleted);

        var request = new WebRequest<WebData>(nextId++, url, param0, param1, param2, param3, param4, param5);

        if (call)
        {
            Call(request, InternalOnCallCompleted, onCompleted, _useToken);
        }

        return request;
    }

    public WebRequest<WebDataLevelGetFriends> GetFriendsProgress(OnLevelGetFriends onCompleted, bool call = true)
    {
        var url = GetUrl("Level/GetFriendsProgress");

        var param0 = new WebParameter("UserId", Prefs.GetFacebookId());

        var request = new WebRequest<WebDataLevelGetFriends>(nextId++, url, param0);

        if (call)
        {
            Call(request, InternalOnGetFriendsCompleted, onCompleted, _useToken);
        }

        return request;
    }

    /// <summary>
    /// Count is passed to the server as given; the user id comes from Prefs.
    /// </summary>
    public WebRequest<WebDataLevelGet> GetPoints(int worldId, int levelId, int count, OnLevelGet onCompleted,
        bool call = true)
    {
        var url = GetUrl("Level/GetPoints");

        var param0 = new WebParameter("UserId", Prefs.GetFacebookId());
        var param1 = new WebParameter("WorldId", worldId);
        var param2 = new WebParameter("LevelId", levelId);
        var param3 = new WebParameter("Count", count);

        var request = new WebRequest<WebDataLevelGet>(nextId++, url, param0, param1, param2, param3);

        if (call)
        {
            Call(request, InternalOnGetPointsCompleted, onCompleted, _useToken);
        }

        return request;
    }

    private void InternalOnGetProgressCompleted(object requestObject)
    {
        var request = (WebRequest<WebDataLevelGetProgress>) requestObject;

        var @delegate = GetDelegate<OnLevelGetProgress>(request.Id);

        @delegate?.Invoke(request);
    }

    private void InternalOnGetFriendsCompleted(object requestObject)
    {
        var request = (WebRequest<WebDataLevelGetFriends>) requestObject;

        var @delegate = GetDelegate<OnLevelGetFriends>(request.Id);

        @delegate?.Invoke(request);
    }

    private void InternalOnGetPointsCompleted(object requestObject)
    {
        var request = (WebRequest<WebDataLevelGet>) requestObject;

        var @delegate = GetDelegate<OnLevelGet>(request.Id);

        @delegate?.Invoke(request);
    }

    /// <summary>
    /// Unlike most request methods, this one has no call flag and returns nothing: it always sends.
    /// The version argument is a request parameter and is separate from the _version placed in the
    /// URL.
    /// </summary>
    public void GetFileList(string version, OnGetFileListCompleted onCompleted)
    {
        var url = GetUrl("File/GetList");

        var param0 = new WebParameter("AppVersion", version);

        var request = new WebRequest<WebDataFileGetList>(nextId++, url, param0);

        Call(request, InternalOnGetFileListCallCompleted, onCompleted, _useToken);
    }

    public void GetFile(ushort id, OnGetFileCompleted onCompleted)
    {
        var url = GetUrl("File/Get");

        // The ushort id is widened to int for the parameter, so every id from 0 to 65535 is kept
        // unchanged.
        var param0 = new WebParameter("Id", (int) id);

        var request = new WebRequest<WebDataFileGet>(nextId++, url, param0);

        Call(request, InternalOnGetFileCallCompleted, onCompleted, _useToken);
    }

    private void InternalOnGetFileListCallCompleted(object requestObject)
    {
        var request = (WebRequest<WebDataFileGetList>) requestObject;

        var @delegate = GetDelegate<OnGetFileListCompleted>(request.Id);

        @delegate?.Invoke(request);
    }

    private void InternalOnGetFileCallCompleted(object requestObject)
    {
        var request = (WebRequest<WebDataFileGet>) requestObject;

        var @delegate = GetDelegate<OnGetFileCompleted>(request.Id);

        @delegate?.Invoke(request);
    }

    public WebRequest<WebDataAchievementSet> SetAchievement(byte id, uint value, OnAchievementSet onCompleted,
        bool call = true)
    {
        var url = GetUrl("Achievement/Set");

        var param0 = new WebParameter("Id", Prefs.GetFacebookId());
        // The byte id goes out as int; the uint value goes out as long, so values above
        // int.MaxValue keep their sign. For example, 4000000000 stays 4000000000 instead of
        // becoming negative.
        var param1 = new WebParameter("AchievementId", (int) id);
        var param2 = new WebParameter("Value", (long) value);

        var request = new WebRequest<WebDataAchievementSet>(nextId++, url, param0, param1, param2);

        if (call)
        {
            Call(request, InternalOnSetAchievementCallCompleted, onCompleted, _useToken);
        }

        return request;
    }

    public WebRequest<WebDataAchievementGetAll> GetAllAchievements(OnAchievementGetAll onCompleted, bool call = true)
    {
        var url = GetUrl("Achievement/GetAll");

        var param0 = new WebParameter("Id", Prefs.GetFacebookId());

        var request = new WebRequest<WebDataAchievementGetAll>(nextId++, url, param0);

        if (call)
        {
            Call(request, InternalOnGetAllAchievementsCallCompleted, onCompleted, _useToken);
        }

        return request;
    }

    private void InternalOnSetAchievementCallCompleted(object requestObject)
    {
        var request = (WebRequest<WebDataAchievementSet>) requestObject;

        var @delegate = GetDelegate<OnAchievementSet>(request.Id);

        @delegate?.Invoke(request);
    }

    private void InternalOnGetAllAchievementsCallCompleted(object requestObject)
    {
        var request = (WebRequest<WebDataAchievementGetAll>) requestObject;

        var @delegate = GetDelegate<OnAchievementGetAll>(request.Id);

        @delegate?.Invoke(request);
    }

    /// <summary>
    /// Sender comes from Prefs and the recipient from toId; the byte item id and value are widened
    /// to int.
    /// </summary>
    public WebRequest<WebData> SetGift(long toId, byte itemId, byte value, OnCompleted onCompleted,
        bool call = true)
    {
        var url = GetUrl("Gift/Set");

        var param0 = new WebParameter("UserId", Prefs.GetFacebookId());
        var param1 = new WebParameter("ToId", toId);
        var param2 = new WebParameter("ItemId", (int) itemId);
        var param3 = new WebParameter("Value", (int) value);

        var request = new WebRequest<WebData>(nextId++, url, param0, param1, param2, param3);

        if (call)
        {
            Call(request, InternalOnCallCompleted, onCompleted, _useToken);
        }

        return request;
    }

    public WebRequest<WebDataGiftGetAll> GetAllGifts(OnGiftGetAll onCompleted, bool call = true)
    {
        var url = GetUrl("Gift/GetAll");

        var param0 = new WebParameter("UserId", Prefs.GetFacebookId());

        var request = new WebRequest<WebDataGiftGetAll>(nextId++, url, param0);

        if (call)
        {
            Call(request, InternalOnGetAllGiftsCallCompleted, onCompleted, _useToken);
        }

        return request;
    }

    /// <summary>
    /// UserId is the current user from Prefs; Id is the gift to collect.
    /// </summary>
    public WebRequest<WebDataGiftCollect> CollectGift(long id, OnGiftCollect onCompleted, bool call = true)
    {
        var url = GetUrl("Gift/Collect");

        var param0 = new WebParameter("UserId", Prefs.GetFacebookId());
        var param1 = new WebParameter("Id", id);

        var request = new WebRequest<WebDataGiftCollect>(nextId++, url, param0, param1);

        if (call)
        {
            Call(request, InternalOnCollectGiftCallCompleted, onCompleted, _useToken);
        }

        return request;
    }

    private void InternalOnGetAllGiftsCallCompleted(object requestObject)
    {
        var request = (WebRequest<WebDataGiftGetAll>) requestObject;

        var @delegate = GetDelegate<OnGiftGetAll>(request.Id);

        @delegate?.Invoke(request);
    }

    private void InternalOnCollectGiftCallCompleted(object requestObject)
    {
        var request = (WebRequest<WebDataGiftCollect>) requestObject;

        var @delegate = GetDelegate<OnGiftCollect>(request.Id);

        @delegate?.Invoke(request);
    }

    /// <summary>
    /// The version check only logs a warning; the request is still sent.
    /// </summary>
    public void GetCommercialSettings(OnGetCommercialSettingsCompleted onCompleted)
    {
        if (!Version.Equals("1000"))
            Debug.LogWarning("Unsupported version (only V1000 is supported)");

        var url = GetUrl("Ads/GetSettings");

        var param0 = new WebParameter("Junk", "Yes");

        var request = new WebRequest<WebDataCommercialSettings>(nextId++, url, param0);

        Call(request, InternalOnGetCommercialSettingsCompleted, onCompleted, _useToken);
    }

    /// <summary>
    /// This overload sends the platform under "Os" and skips the version warning.
    /// </summary>
    public void GetCommercialSettings(string platform, OnGetCommercialSettingsCompleted onCompleted)
    {
        var url = GetUrl("Ads/GetSettings");

        var param0 = new WebParameter("Os", platform);

        var request = new WebRequest<WebDataCommercialSettings>(nextId++, url, param0);

        Call(request, InternalOnGetCommercialSettingsCompleted, onCompleted, _useToken);
    }

    private void InternalOnGetCommercialSettingsCompleted(object requestObject)
    {
        var request = (WebRequest<WebDataCommercialSettings>) requestObject;

        var @delegate = GetDelegate<OnGetCommercialSettingsCompleted>(request.Id);

        @delegate?.Invoke(request);
    }

    /// <summary>
    /// The match is exact and case-sensitive, so any other message leaves IsSupported unchanged.
    /// </summary>
    private void OnPreCompleted(string message, bool isError)
    {
        if (message.Equals("Version not supported"))
        {
            IsSupported = false;
        }

        if (onPreCompletedEvents != null)
            onPreCompletedEvents(message, isError);
    }

    /// <summary>
    /// Uses the current _token at the moment of sending.
    /// </summary>
    private void Call<T>(WebRequest<T> request, WebAPI.OnCompleted internalOnCompleted, object externalOnCompleted,
        bool useToken) where T : WebData, new()
    {
        Call(request, internalOnCompleted, externalOnCompleted, useToken, _token);
    }

    /// <summary>
    /// Handlers are attached and the callback cached before WebAPI.Call, so they are in place
    /// whenever the request completes. A null external callback is not cached; GetDelegate then
    /// returns null and the handler's null-conditional call does nothing.
    /// </summary>
    private void Call<T>(WebRequest<T> request, WebAPI.OnCompleted internalOnCompleted, object externalOnCompleted,
        bool useToken, string token) where T : WebData, new()
    {
        request.onCompleted += internalOnCompleted;
        request.onPreCompleted += OnPreCompleted;

        if (externalOnCompleted != null)
            cachedDelegates.Add(request.Id, externalOnCompleted);

        // With useToken, WebAPI gets the token key and token; otherwise the request is sent
        // without them.
        if (useToken)
            WebAPI.Instance.Call(request, _tokenKey, token);
        else
            WebAPI.Instance.Call(request);
    }

    /// <summary>
    /// One-shot lookup: the entry is removed before the cast, so a second completion for the same
    /// id gets default(T), which is null for delegate types.
    /// </summary>
    private T GetDelegate<T>(int id)
    {
        object obj = null;

        if (cachedDelegates.TryGetValue(id, out obj))
        {
            cachedDelegates.Remove(id);

            return (T) obj;
        }

        return default(T);
    }

    /// <summary>
    /// With _url "api", version "1000" and method "Level/GetPoints", this gives
    /// "api/V1000/Level/GetPoints". With a null or empty version it gives "api/Level/GetPoints".
    /// </summary>
    private string GetUrl(string method)
    {
        return string.IsNullOrEmpty(_version) ? string.Format("{0}/{1}", _url, method) : string.Format("{0}/V{1}/{2}", _url, _version, method);
    }

    #endregion
}
