/*
 * Base for time-driven UI animations. Update waits out the delay, moves a normalised CurrentTime
 * from 0 to 1 (1 to 0 in reverse) and passes it to DoAnimation, which subclasses override to apply
 * the pose. onStarted fires when a delay ends and onComplete when a non-looping run finishes. Go
 * and Reset set the state that Update reads.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;

/// <summary>
/// Modifier base class.
/// </summary>
public class UIModifier : MonoBehaviour
{
    public Action<UIModifier> onStarted;
    public Action<UIModifier> onComplete;

    [Header("Options")]
    [SerializeField]
    protected bool playOnAwake;
    [SerializeField]
    protected bool isLoopable;
    [SerializeField]
    protected bool isSynchronized;
    [SerializeField]
    protected float delay;
    [FormerlySerializedAs("duration")]
    [SerializeField]
    protected float _duration = 1f;

    public float Duration { get { return _duration; } }
    public bool IsAnimating { get; protected set; }
    public bool IsPaused { get; protected set; }
    public float CurrentTime { get; protected set; }
    public bool IsReverse { get; protected set; }
    public float DelayLeft { get; protected set; }

    protected virtual void Awake()
    {
        DelayLeft = delay;
    }

    protected virtual void Start()
    {
        if(playOnAwake)
            Go();
    }

    void Update()
    {
        if(!IsAnimating || IsPaused)
            return;

        if(DelayLeft > 0f)
        {
            DelayLeft -= Time.deltaTime;

            if(DelayLeft > 0f)
                return;

            // This is reached only when a positive delay was pending, so with no delay onStarted
            // never fires.
            if(onStarted != null)
                onStarted(this);
        }

        // Duration 2 at 60 frames per second adds about 0.0083 per frame.
        float delta = Time.deltaTime * (1f / _duration);

        if(IsReverse)
        {
            // Synchronized modifiers take their phase from the global clock: duration 2 at
            // Time.time 4.5 gives 0.25 forward and 0.75 in reverse, whenever Go was called.
            CurrentTime = isSynchronized ? (_duration - (Time.time % _duration)) / _duration : Mathf.Clamp01(CurrentTime - delta);
            CurrentTime = Mathf.Clamp01(CurrentTime);

            if(CurrentTime <= 0f)
            {
                // A looping run wraps to the other end and keeps going; otherwise it stops and the
                // end pose is applied.
                IsAnimating = isLoopable;
                if(isLoopable)
                {
                    CurrentTime = 1f;
                }
                else
                {
                    if(onComplete != null)
                        onComplete(this);
                }

                if(!IsAnimating)
                    DoAnimation(0f);
            }
        }
        else
        {
            CurrentTime = isSynchronized ? (Time.time % _duration) / _duration : Mathf.Clamp01(CurrentTime + delta);
            CurrentTime = Mathf.Clamp01(CurrentTime);

            if(CurrentTime >= 1f)
            {
                IsAnimating = isLoopable;
                if(isLoopable)
                {
                    CurrentTime = 0f;
                }
                else
                {
                    if(onComplete != null)
                        onComplete(this);
                }

                if(!IsAnimating)
                    DoAnimation(1f);
            }
        }

        if(IsAnimating)
            DoAnimation(CurrentTime);
    }

    /// <summary>
    /// A non-immediate call keeps CurrentTime and continues from it; an immediate call jumps to the
    /// end pose (0 in reverse, 1 forward) without animating.
    /// </summary>
    public virtual void Go(bool reverse = false, bool isImmediate = false)
    {
        IsAnimating = !isImmediate;
        IsReverse = reverse;
        DelayLeft = delay;
        IsPaused = false;
        if(isImmediate)
        {
            CurrentTime = reverse ? 0f : 1f;
            DelayLeft = 0f;
        }

        DoAnimation(CurrentTime);
    }

    /// <summary>
    /// This overload always restarts from the start (1 in reverse, 0 forward) with the given delay,
    /// so isImmediate shows the start pose, not the end.
    /// </summary>
    public virtual void Go(float newDelay, bool reverse = false, bool isImmediate = false)
    {
        IsAnimating = !isImmediate;
        IsReverse = reverse;
        DelayLeft = newDelay;
        IsPaused = false;
        if(isImmediate)
            DelayLeft = 0f;
        CurrentTime = reverse ? 1f : 0f;

        DoAnimation(CurrentTime);
    }

    public virtual void SetPauseState(bool isPaused)
    {
        IsPaused = isPaused;
    }

    protected virtual void DoAnimation(float normalizedTime)
    {

    }

    /// <summary>
    /// Stops and rewinds without calling DoAnimation; subclasses apply the pose themselves if
    /// needed.
    /// </summary>
    public virtual void Reset(bool isReverse = false)
    {
        IsAnimating = false;
        CurrentTime = isReverse ? 1f : 0f;
        DelayLeft = delay;
    }

    /// <summary>
    /// Compares Duration plus the configured delay. It expects at least one element, and ties keep
    /// the earlier one.
    /// </summary>
    public static UIModifier GetLongestModifier(UIModifier[] modifiers)
    {
        UIModifier longestModifier = modifiers[0];

        for(int i = 0; i < modifiers.Length; i++)
        {
            UIModifier current = modifiers[i];
            float currentTimeWithDelay = current.Duration + current.delay;
            if(currentTimeWithDelay > longestModifier.Duration + longestModifier.delay)
                longestModifier = current;
        }

        return longestModifier;
    }
}
