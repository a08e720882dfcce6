/*
 * Persistent singleton that sends, lists and collects social gifts through the web backend
 * handler, passing each outcome to listeners through its Action fields. FetchGifts blocks
 * overlapping requests with a flag cleared in its callback, which replaces the cached gift array,
 * or empties it on failure. Collect removes the gift from the cache on success or when the backend
 * reports it no longer exists. The send cooldown is kept as a UTC time stored in prefs and
 * compared against a configured number of seconds.
 */
using System;
using UnityEngine;

public class GiftReward : MonoSingleton<GiftReward>
{
    public enum ERespons : byte
    {
        Success,
        Failed,
        AlreadyCollected,
    }

    private const string socialGiftKey = "SocialGiftSend";

    public Action<bool> onSendCompleted;
    public Action<bool> onReceivedList;
    public Action<ERespons, long> onCollected;

    private bool isFetchingGifts;

    [SerializeField]
    private GiftProduct[] _gifts = new GiftProduct[0];

    private DateTime lastSend = DateTime.MinValue;

    #region Properties

    public GiftProduct[] Gifts { get { return _gifts; } }
    public bool IsUnlocked { get { return MonoSingleton<WebBackendHandler>.Instance.IsLoggedIn; } }
    public DateTime LastSend { get { return lastSend; } }

    #endregion

    #region MonoSingleton

    protected override void Awake()
    {
        base.Awake();

        // A second instance destroys itself, so the first, kept across scene loads, stays the only
        // one.
        if (MonoSingleton<GiftReward>.Instance != null && !this.Equals(MonoSingleton<GiftReward>.Instance))
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);

        // Restores the last send time so the cooldown survives restarts.
        lastSend = Prefs.GetDateTime(socialGiftKey);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        onSendCompleted = null;
        onReceivedList = null;
        onCollected = null;
    }

    #endregion

    #region Methods

    public void Send(long to, byte id, byte value)
    {
        MonoSingleton<WebBackendHandler>.Instance.SetGift(to, id, value, OnSetGiftCompleted);
    }

    /// <summary>
    /// Sends to several players in one coroutine; the callback receives one request per recipient.
    /// </summary>
    public void Send(long[] tos, byte id, byte value)
    {
        StartCoroutine(MonoSingleton<WebBackendHandler>.Instance.SetGifts(tos, id, value, OnSetGiftCompleted));
    }

    public void FetchGifts()
    {
        if (isFetchingGifts)
        {
            return;
        }

        isFetchingGifts = true;

        MonoSingleton<WebBackendHandler>.Instance.GetAllGifts(OnGetAllGiftsCompleted);
    }

    public void Collect(long id)
    {
        MonoSingleton<WebBackendHandler>.Instance.CollectGift(id, OnGiftCollected);
    }

    public void Clear()
    {
        this._gifts = new GiftProduct[0];
    }

    /// <summary>
    /// Removes only the first gift with a matching id; an unknown id leaves the array unchanged.
    /// </summary>
    private void Remove(long id)
    {
        int index = -1;

        for (int i = 0; i < this._gifts.Length; i++)
        {
            if (this._gifts[i].Id == id)
            {
                index = i;
                break;
            }
        }

        if (index != -1)
        {
            ArrayUtility.RemoveAt(ref this._gifts, index);
        }
    }

    /// <summary>
    /// Positive while the cooldown runs and negative once it has passed. Example: 3600 configured
    /// seconds with the last send 1000 seconds ago gives 2600 seconds.
    /// </summary>
    public TimeSpan GetTimeTillNextSend()
    {
        System.DateTime now = DateTime.UtcNow;
        TimeSpan timeTillNextSend = now - lastSend;
        timeTillNextSend = new TimeSpan(0, 0, DataStorage.Configuration.SecondsBetweenGiftSend).Subtract(timeTillNextSend);
        return timeTillNextSend;
    }

    /// <summary>
    /// Send does not call this, so the caller must set the cooldown after sending.
    /// </summary>
    public void SetLastSend()
    {
        Prefs.SetDateTime(socialGiftKey, DateTime.UtcNow, CPlayerPrefs.EPriority.Important);
        lastSend = DateTime.UtcNow;
    }

    #endregion

    #region Callbacks

    private void OnSetGiftCompleted(WebRequest<WebData> requests)
    {
        if (onSendCompleted != null)
        {
            onSendCompleted(!requests.IsError);
        }
    }

    /// <summary>
    /// Counts the send as a success if at least one request succeeded.
    /// </summary>
    private void OnSetGiftCompleted(WebRequest<WebData>[] requests)
    {
        bool success = false;

        for (int i = 0; i < requests.Length; i++)
        {
            if (!requests[i].IsError)
            {
                success = true;
                break;
            }
        }

        if (onSendCompleted != null)
        {
            onSendCompleted(success);
        }
    }

    private void OnGetAllGiftsCompleted(bool success, GiftProduct[] entries)
    {
        // Cleared before listeners run, so a listener can start a new fetch.
        isFetchingGifts = false;

        if (success)
        {
            this._gifts = entries;
        }
        else
        {
            this._gifts = new GiftProduct[0];
        }

        if (onReceivedList != null)
        {
            onReceivedList(success);
        }
    }

    private void OnGiftCollected(WebRequest<WebDataGiftCollect> request)
    {
        ERespons respons = ERespons.Success;
        long id = request.Data.Id;

        if (request.IsError)
        {

            respons = ERespons.Failed;
        }
        else if (request.Type == WebRequestType.Error && request.Message.Contains("Gift with id") && request.Message.Contains("does not exist"))
        {
            id = request.GetParameter("Id").LongValue;
            respons = ERespons.AlreadyCollected;
        }

        // Removes the gift from the cache for both Success and AlreadyCollected.
        if (respons != ERespons.Failed)
        {
            Remove(id);
        }

        if (onCollected != null)
        {
            onCollected(respons, id);
        }
    }

    #endregion
}
