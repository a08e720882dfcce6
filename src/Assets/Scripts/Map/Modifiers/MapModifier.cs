/*
 * Base for map animations that advance a normalised time from 0 to 1 over duration seconds and
 * pass it to DoAnimation, which subclasses override to change the object. Time moves only through
 * DoUpdate, which is called with a frame delta. Go starts a run, Stop pauses it and Reset rewinds
 * it. Non-looping runs end at exactly 1 and raise onCompleted; looping runs wrap.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class MapModifier : MapElement
{
    [Header("Options")]
    [SerializeField]
    protected bool playOnAwake;
    [SerializeField]
    [FormerlySerializedAs("isLoopable")]
    protected bool _isLoopable;
    [SerializeField]
    [Header("Start Time")]
    bool useRandomStartTime;
    [SerializeField]
    float initialStartTime;

    [SerializeField]
    protected float duration = 1f;

    protected Transform myTransform;

    public bool IsLoopable
    {
        get
        {
            return _isLoopable;
        }
    }

    /// <summary>
    /// If we are currently animating
    /// </summary>
    public bool IsAnimating
    {
        get;
        protected set;
    }

    /// <summary>
    /// The current time we are at
    /// </summary>
    public float CurrentTime
    {
        get;
        protected set;
    }

    public Action<MapModifier> onCompleted;

    protected virtual void Awake()
    {
        myTransform = GetComponent<Transform>();
    }

    protected virtual void Start()
    {
        // Go resets CurrentTime to 0, so assigning the start time afterwards lets a play-on-awake
        // run begin there; any later Go resets it to 0 again.
        if (playOnAwake)
        {
            Go();
        }

        CurrentTime = (useRandomStartTime) ? UnityEngine.Random.value : initialStartTime;
    }

    public override void DoUpdate(float dt)
    {
        base.DoUpdate(dt);

        if (!IsAnimating)
        {
            return;
        }

        // Scales the delta to normalised time: with duration 2 and dt 0.5, the time moves by 0.25.
        CurrentTime += dt * (1f / duration);

        if (_isLoopable)
        {
            // Wraps instead of finishing, so a looping modifier never raises onCompleted; for
            // example 1.1 becomes 0.1.
            CurrentTime %= 1f;
        }
        else
        {
            if (CurrentTime >= 1f)
            {
                // Clamped so the last frame is drawn exactly at the curve end before the run stops
                // and onCompleted fires.
                CurrentTime = 1f;

                DoAnimation(CurrentTime);
                IsAnimating = false;

                if (onCompleted != null)
                {
                    onCompleted(this);
                }
            }
        }

        // Checked again so that a run that has just finished is not drawn twice.
        if (IsAnimating)
        {
            DoAnimation(CurrentTime);
        }
    }

    public virtual void Go()
    {
        // Calling Go during a run is ignored rather than restarting it.
        if (IsAnimating)
        {
            return;
        }

        IsAnimating = true;
        CurrentTime = 0f;

        DoAnimation(CurrentTime);
    }

    public virtual void Stop()
    {
        // Keeps CurrentTime, unlike Reset.
        IsAnimating = false;
    }

    protected virtual void DoAnimation(float normalizedTime)
    {
    }

    public virtual void Reset()
    {
        IsAnimating = false;
        CurrentTime = 0f;
    }
}
