/*
 * Keeps the latest network time for the game in one persistent component. It asks NTPTimeCheck for
 * the time on Start and again each time the app resumes, stores the result and reports it through
 * onUpdate. HasTime says whether the last query succeeded.
 */
using System;
using UnityEngine;

public class NTPTime : MonoSingleton<NTPTime>
{
    public Action<bool, DateTime> onUpdate;

    private bool _hasTime = false;

    /// <summary>
    /// Until a query returns, the stored time is NTPTimeCheck's reference time.
    /// </summary>
    private DateTime time = NTPTimeCheck.ReferenceTime;

    public bool HasTime
    {
        get { return _hasTime; }
    }

    protected override void Awake()
    {
        base.Awake();

        if(NTPTime.Instance != null && !this.Equals(NTPTime.Instance))
        {
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        FetchTime();
    }

    /// <summary>
    /// Read before base.OnDestroy clears the registration, so only the registered instance closes
    /// the shared worker.
    /// </summary>
    protected override void OnDestroy()
    {
        bool isInstance = this.Equals(NTPTime.Instance);
        base.OnDestroy();
        if (isInstance)
            NTPTimeCheck.Close();
    }

    private void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
            return;

        // On resume, listeners first get the old time flagged as unavailable, and then a fresh
        // query starts.
        if(onUpdate != null)
            onUpdate(false, time);

        _hasTime = false;

        FetchTime();
    }

    private void FetchTime()
    {
        NTPTimeCheck.GetTime(new NTPTimeCheck.OnGetTime(OnGetTime));
    }

    /// <summary>
    /// Called from the worker thread, so onUpdate listeners run off Unity's main thread.
    /// </summary>
    private void OnGetTime(bool success, DateTime time)
    {
        _hasTime = success;
        this.time = time;

        if (onUpdate != null)
            onUpdate(_hasTime, time);
    }
}
