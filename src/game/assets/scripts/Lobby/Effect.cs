/*
 * Pooled one-shot visual effect that is placed on a unit or transform and can first wait a delay
 * measured in game time. It then shows its object, plays its Spine animation and optional sound,
 * and returns itself to the pool after a fixed time once any sound has ended. Its animator is
 * advanced manually from LevelController.onUpdate, subscribed for the object's whole lifetime
 * rather than per pool use. Every SetTarget overload funnels into the four-argument Transform
 * version, and the return hook resets the effect and raises onReturned.
 */
using UnityEngine;
using System.Collections;

public class Effect : MonoPoolable
{
    [Header("Animator")]
    [SerializeField]
    protected GameObject            effectObj = null;
    [SerializeField]
    protected SpineAnimationController   animator = null;

    [Header("Unit")]
    [SerializeField]
    protected Color                 tintColor = Color.white;
    [SerializeField]
    protected float                 zOffset = -0.1f;
    [Header("Time")]
    [SerializeField]
    protected float                 time = 2f;
    
    [Header("Audio")]
    [SerializeField]
    protected AudioController       audioController = null;
    [SerializeField]
    private     bool                playOnUsage = false;
    /// <summary>
    /// Per-use copy of playOnUsage. SetPlayOnUsage changes it for one use, and the return hook
    /// restores the inspector value.
    /// </summary>
    private     bool                playOnUsageToUse = false;

    public System.Action<Effect> onReturned = null;

    // - MonoBehaviour

    protected virtual void Awake()
    {
        playOnUsageToUse = playOnUsage;
        LevelController.onUpdate += DoUpdate;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        LevelController.onUpdate -= DoUpdate;
    }

    protected virtual void DoUpdate(float dt, float timeScale)
    {
        if (animator != null)
        {
            animator.DoUpdate(dt, timeScale);
        }
    }

    // - Public
    
    public void SetTarget(UnitController controller)
    {
        SetTarget(controller, Vector3.zero, 1f, 0f);
    }

    public void SetTarget(UnitController controller, Vector3 offset)
    {
        SetTarget(controller, offset, 1f, 0f);
    }

    public void SetTarget(UnitController controller, Vector3 offset, float scale)
    {
        SetTarget(controller, offset, scale, 0f);
    }

    public virtual void SetTarget(UnitController controller, Vector3 offset, float scale, float delay)
    {
        // Tints the target unit's own animator, not the effect.
        controller.Animator.SetColor(tintColor);

        offset.z += zOffset;

        ZSorting sorting = controller.Animator.GetComponent<ZSorting>();
        if (sorting != null)
        {
            // Adds the z of the unit's ZSorting transform on top of zOffset, so the effect's depth
            // follows the unit's.
            offset.z += sorting.transform.position.z;
        }

        SetTarget(controller.transform, offset, scale, delay);
    }

    public void SetTarget(Transform t)
    {
        SetTarget(t, Vector3.zero, 1f, 0f);
    }

    public void SetTarget(Transform t, Vector3 offset)
    {
        SetTarget(t, offset, 1f, 0f);
    }

    public void SetTarget(Transform t, Vector3 offset, float scale)
    {
        SetTarget(t, offset, scale, 0f);
    }

    public virtual void SetTarget(Transform t, Vector3 offset, float scale, float delay)
    {
        // The position is copied once here; nothing in this class moves the effect with its target
        // afterwards.
        transform.position = t.position + offset;

        transform.localScale = new Vector3(scale, scale, scale);

        // Cancels any pending delay or return timer, so retargeting an active effect restarts its
        // timing.
        StopAllCoroutines();
        if (delay > 0f)
        {
            StartCoroutine(DoWaitForDelay(delay));
        }
        else
        {
            EndDelay();
        }
    }

    public void SetPlayOnUsage(bool value)
    {
        playOnUsageToUse = value;
    }

    // - Private

    protected virtual IEnumerator DoWaitForDelay(float delay)
    {
        // Waits in game time, so the delay follows the game clock rather than real time.
        yield return StartCoroutine(WaitForSecondsGameTime.Go(delay));
        EndDelay();
    }

    private void EndDelay()
    {
        // Audio Play
        if (playOnUsageToUse && audioController != null)
        {
            audioController.Play();
        }

        // Animation
        effectObj.SetActive(true);
        if (animator != null)
        {
            animator.PlayDefault();
        }

        // - Return to pool
        StartCoroutine(DoWaitReturnToPool());
    }

    protected virtual IEnumerator DoWaitReturnToPool()
    {
        // Waits time game seconds, then keeps the effect alive until its audio stops.
        yield return StartCoroutine(WaitForSecondsGameTime.Go(time));

        while (audioController != null && audioController.IsPlaying)
        {
            yield return null;
        }

        Pool.Return(this);
    }

    // - MonoPoolable

    protected override void OnPostPoolCreate(IPoolable original)
    {
        base.OnPostPoolCreate(original);

        effectObj.SetActive(false);
        
        transform.parent = Effects.Instance.transform;
    }

    protected override void OnPostPoolReturned()
    {
        base.OnPostPoolReturned();

        // Stopping coroutines here keeps a pending delay or return timer from running on an effect
        // that is already back in the pool.
        StopAllCoroutines();
        if (animator != null)
        {
            animator.DoReset();
        }

        if (onReturned != null)
        {
            onReturned(this);
        }

        playOnUsageToUse = playOnUsage;

        effectObj.SetActive(false);
    }

}
