/*
 * Runs a pooled pickup that flies in an arc from a start point to a target, then bobs in place
 * until it is tapped, auto-collected or expires. While in use it is driven by
 * LevelController.onUpdate, which is subscribed when the pool hands it out and removed when it is
 * returned or destroyed. Each tick DoUpdate does one of two things. Before collection it animates
 * the drop and checks touches. Once Collect has set _isCollected it calls DoUpdateCollected
 * instead, which subclasses override to hold back the pool return. Setup and SetAutoCollect
 * configure one flight, and OnPostPoolUsed resets the per-use state.
 */
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class DropItem : MonoPoolable, IInput
{
    /// <summary>
    /// Chooses when an auto-collecting drop collects itself: as soon as the throw lands, or at the
    /// moment its blink phase would begin.
    /// </summary>
    public enum EAutoCollect : byte
    {
        AfterThrow,
        BeforeBlink
    }

    protected   enum EState : byte
    {
        Throw,
        Hover
    }

    [Header("ID")]
    [SerializeField]
    private     int             _id = 0;

    [Header("Animation")]
    [SerializeField]
    private     float           speed = 1f;
    [SerializeField]
    private		float			throwSpeed = 4f;
    [SerializeField]
    private     float           height = 0.5f;
    [SerializeField]
    private     float           throwHeight = 1f;
    [SerializeField]
    protected   float           yOffset = 0f;

    [Header("Disappear")]
    [SerializeField]
    private     bool            useDisappear = false;
    [SerializeField]
    private     float           disappearLifeTime = 3f;
    [SerializeField]
    private     float           disappearBlinkTime = 1f;
    [SerializeField]
    private     float           disappearMaxFrequence = 0.25f;
    [SerializeField]
    private     float           disappearMinFrequence = 0.1f;

    [Header("Shadow")]
    [SerializeField]
    private     float           minSize = 0.5f;
    [SerializeField]
    private     float           maxSize = 1f;

    [Header("Value")]
    [SerializeField]
    protected   int             value = 5;

    [Header("References")]
    [SerializeField]
    private     Transform       graphicsTransform = null;
    [SerializeField]
    protected SpriteRenderer graphicsSpriteRenderer = null;
    [SerializeField]
    private     Transform       shadowTransform = null;
    [SerializeField]
    private     SpriteRenderer  shadowSpriteRenderer = null;    
    [SerializeField]
    private		AudioController	audioController = null;
    [SerializeField]
    private     Collider2D      myCollider = null;

    protected   bool            _isCollected = false;
    
    private     Vector3         originalPosition = Vector3.zero;
    private     Vector3         targetPosition = Vector3.zero;
    private     float           time = 0f;
    private     float           life = 0f;
    private     float           lastBlinkTime = 0f;
    private     float           delay = 0f;
    private     bool            autoCollect = false;
    private     EAutoCollect    autoCollectType = EAutoCollect.AfterThrow;
    private     EState          state = EState.Throw;

    bool IInput.Usable(CTouch touch)
    {
        // Casts a zero-length ray at the touch's world point against the InteractiveDrop layer
        // only. The touch counts only when the hit object is this drop's own transform.
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touch.Position), Vector2.zero, 1f, 1 << LayerMask.NameToLayer("InteractiveDrop")); ;
        return (hit.transform != null && hit.transform.Equals(this.transform));
    }

    // - Properties

    public  int         Id              { get { return _id; } }
    public  bool        IsCollected     { get { return _isCollected; } }

    // - MonoBehaviour

    protected override void OnDestroy()
    {
        base.OnDestroy();
        LevelController.onUpdate -= DoUpdate;
    }

    // - MonoBehaviour

    private void DoUpdate(float dt, float timeScale)
    {
        if (_isCollected)
        {
            DoUpdateCollected(dt);
        }
        else
        {
            DoUpdateLife(dt);
            DoInput();
        }
    }

    /// <summary>
    /// The base behaviour returns the drop to the pool on the first tick after collection.
    /// Subclasses delay this while their effects play.
    /// </summary>
    protected virtual void DoUpdateCollected(float dt)
    {
        Pool.Return(this);
    }

    private void DoUpdateLife(float dt)
    {
        if (state == EState.Throw)
        {
            // While a start delay runs, the drop stays at the zero scale set in Setup. When the
            // delay crosses zero, the overshoot becomes this tick's dt. With delay 0.05 and dt
            // 0.1, the throw advances by 0.05 rather than a whole tick.
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f)
                {
                    return;
                }
                dt = -delay;
                transform.localScale = Vector3.one;
            }

            // time runs from 0 to 1 over 1/throwSpeed seconds, which is 0.25 s at the default 4.
            // Lerp holds the position at the target once time passes 1. The sine arc peaks at
            // throwHeight when time is 0.5 and is back at yOffset at 1.
            time += dt * throwSpeed;
            transform.position = Vector3.Lerp(originalPosition, targetPosition, time);
            graphicsTransform.localPosition = new Vector2(0f, yOffset + Mathf.Sin(Mathf.Clamp01(time) * Mathf.PI) * throwHeight);

            // time is not reset when switching to Hover, so the bob carries on from just past 1
            // instead of restarting.
            if (time > 1f)
            {
                state = EState.Hover;
                if (autoCollect && autoCollectType == EAutoCollect.AfterThrow)
                {
                    Collect();
                }
            }
        }
        else
        {
            // Hover bobs between yOffset - height and yOffset + height, one full cycle every
            // 2/speed seconds.
            time += dt * speed;
            graphicsTransform.localPosition = new Vector2(0f, yOffset + Mathf.Sin(time * Mathf.PI) * height);
        }

        if (shadowTransform != null)
        {
            // Maps the graphic's height to the shadow size. With height 0.5 and yOffset 0, y =
            // -0.5 gives t = 0 and maxSize, and y = 0.5 gives t = 1 and minSize, so the shadow
            // shrinks as the item rises. Lerp clamps t, which also covers the taller throw arc.
            float size = Mathf.Lerp(maxSize, minSize, (graphicsTransform.localPosition.y - yOffset + height) / (height * 2f));
            shadowTransform.localScale = new Vector3(size, size, size);
        }

        if (useDisappear)
        {
            life += dt;
            // Blinking starts disappearBlinkTime seconds before the end of life; with the defaults
            // 3 and 1, that is after 2 s.
            if (life > disappearLifeTime - disappearBlinkTime)
            {
                if (autoCollect && autoCollectType == EAutoCollect.BeforeBlink)
                {
                    Collect();
                }
                else
                {
                    lastBlinkTime += dt;
                    // progress falls from 1 to 0 across the blink window. The toggle interval
                    // therefore shrinks from disappearMaxFrequence toward disappearMinFrequence
                    // and the blinking speeds up. At life 2.5 with the defaults, the interval is
                    // 0.175 s.
                    float progress  = (disappearLifeTime - life) / disappearBlinkTime;
                    float frequence = Mathf.Lerp(disappearMinFrequence, disappearMaxFrequence, progress);
                    if (lastBlinkTime > frequence)
                    {
                        SetGraphicsVisibility(!graphicsSpriteRenderer.enabled);
                        lastBlinkTime = 0f;
                    }
                }
            }

            // Auto-collecting drops are not expired by this check; they are collected at their
            // configured moment instead.
            if (!_isCollected && !autoCollect && life > disappearLifeTime)
            {
                Pool.Return(this);
            }
        }
    }

    private void DoInput()
    {
        // Every current touch is tested, so any touch that hits the collider collects the drop.
        int touchCount = CInput.TouchCount();
        if (touchCount <= 0)
        {
            return;
        }

        CTouch touch = null;
        IInput input = this;

        for (int i = 0; i < touchCount; i++)
        {
            touch = CInput.GetTouch(i);
            if (input.Usable(touch))
            {
                Collect();
            }
        }
    }

    // - Public

    public void Setup(Vector3 position, Vector3 target, int value, float delay, float duration)
    {
        // Starts the throw at position. When a delay is given, the drop is hidden at zero scale.
        // duration replaces disappearLifeTime, so it only has an effect when useDisappear is set.
        transform.position          = originalPosition  = position;
        transform.localScale        = (delay == 0f ? Vector3.one : Vector3.zero);
        targetPosition              = target;
        this.value                  = value;
        this.delay                  = delay;
        disappearLifeTime           = duration;
    }

    public void SetAutoCollect(bool autoCollect, EAutoCollect autoCollectType = EAutoCollect.AfterThrow)
    {
        // OnPostPoolUsed clears autoCollect, so a setting made before that reset does not survive
        // it.
        this.autoCollect        = autoCollect;
        this.autoCollectType    = autoCollectType;
    }

    public virtual void Collect()
    {
        // Setting _isCollected switches DoUpdate to DoUpdateCollected from the next tick.
        // Disabling the collider stops further raycast hits.
        _isCollected = true;

        // Graphics
        SetGraphicsVisibility(false);
        shadowSpriteRenderer.enabled    = false;
        myCollider.enabled              = false;

        // Audio
        if (audioController != null)
        {
            audioController.Play();
        }
    }

    // - Protected

    protected void SetGraphicsVisibility(bool visible)
    {
        // Shows or hides the graphic and its shadow together; SetShadowVisibility changes the
        // shadow alone.
        shadowSpriteRenderer.enabled = graphicsSpriteRenderer.enabled = visible;
    }

    protected void SetShadowVisibility(bool visible)
    {
        shadowSpriteRenderer.enabled = visible;
    }

    protected void SetGraphicsSortingLayer(string sortingLayer, int sortingOrder)
    {
        graphicsSpriteRenderer.sortingLayerName = sortingLayer;
        graphicsSpriteRenderer.sortingOrder     = sortingOrder;
    }

    // - MonoPoolable

    protected override void OnPostPoolCreate(IPoolable original)
    {
        base.OnPostPoolCreate(original);
        // Pooled drops are parented under the level controller once, when the pool creates them.
        transform.parent = LevelController.Instance.transform;    
    }

    protected override void OnPostPoolUsed()
    {
        base.OnPostPoolUsed();
        // Clears all per-use timers and flags so a reused drop starts a fresh throw. Position,
        // target, value and delay come only from Setup.
        time = life = lastBlinkTime = 0f;
        state = EState.Throw;
        _isCollected = false;
        myCollider.enabled = true;
        autoCollect = false;
        SetGraphicsVisibility(true);
        // Pairs with the removals in OnPostPoolReturned and OnDestroy, so a returned drop no
        // longer ticks.
        LevelController.onUpdate += DoUpdate;
        gameObject.SetActive(true);
    }

    protected override void OnPostPoolReturned()
    {
        base.OnPostPoolReturned();
        LevelController.onUpdate -= DoUpdate;
    }

    int IInput.GetInstanceID()
    {
        return base.GetInstanceID();
    }

}
