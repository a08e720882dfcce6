/*
 * Pooled trap that captures the first living AI unit entering its trigger. It kills that unit once
 * it crosses an activation line and pins it at a stop line. On capture, the trigger stores the
 * unit as target and disables the box collider so no second unit is captured, and LateUpdate
 * compares the unit's x with both lines each frame. Activate starts the kill, a scale tween and
 * the default animation, and the trap returns itself to the pool when that animation completes. If
 * the unit dies or is returned before activation, the trap releases it and re-arms the collider.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D), typeof(SpineAnimationController))]
public class Trap : MonoPoolable
{
    [Header("Positioning")]
    [SerializeField]
    private Vector2 offset = Vector2.zero;
    [SerializeField]
    private float rotationOffset = 0f;

    [Header("Activation")]
    [SerializeField]
    private float xActivationPosition = 0f;
    [SerializeField]
    private float xMaxPosition = -1f;

    [SerializeField]
    private float unitKillDelay = 0.4f;
    [SerializeField]
    private float scaleDuration = 0.4f;
    [SerializeField]
    private float additionalScaleMultiplier = 1.5f;

    [Header("Audio controller")]
    [SerializeField]
    private AudioController audioController = null;

    [SerializeField]
    [HideInInspector]
    private BoxCollider2D boxCollider = null;

    [HideInInspector]
    [SerializeField]
    private SpineAnimationController animator = null;

    private AiControls target = null;
    private bool isActivated = false;
    private bool setPosition = false;

    // - MonoBehaviour

    private void Awake()
    {
        boxCollider = GetComponent<BoxCollider2D>();
        animator = GetComponent<SpineAnimationController>();
        animator.onAnimationCompleted += OnAnimationCompleted;
    }

    private void LateUpdate()
    {
        if (target == null)
        {
            return;
        }

        // Applies the configured offset once per pool use. Because of the early return above, this
        // happens only after a target exists.
        if (setPosition)
        {
            transform.position += (Vector3)offset;
            setPosition = false;
        }

        if (!isActivated)
        {
            // Both lines are x offsets from the trap, tested with less-than. With the trap at x 5,
            // xActivationPosition 0 and xMaxPosition -1, a unit activates the trap once it is
            // below x 5. It is pinned at x 4 if it gets below that.
            if (target.transform.position.x < transform.position.x + xActivationPosition)
            {
                Activate();
                // Returning here defers the stop-line check to the next frame.
                return;
            }
        }
        if (target.transform.position.x < transform.position.x + xMaxPosition)
        {
            // Force position
            if (!isActivated)
            {                
                Activate();
            }
            // Clamps the unit to the stop line, stops its movement and lets go of it. From then
            // on, only the animation completion returns the trap.
            Vector3 position = target.transform.position;
            position.x = transform.position.x + xMaxPosition;
            target.transform.position = position;
            target.SetMovementDirection(Vector2.zero);
            target.onStateChanged -= OnTargetStateChanged;
            target.Controller.onReturned -= OnTargetReturned;
            target = null;
        } 
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (target != null)
        {
            return;
        }

        EventCollider2D collider2D = other.GetComponent<EventCollider2D>();
        if (collider2D == null)
        {
            return;
        }

        UnitController controller = collider2D.Parent.GetComponent<UnitController>();
        if (controller == null)
        {
            return;
        }

        // Only AI-controlled units that are not already dead are captured.
        AiControls controls = controller.Controls as AiControls;
        if (controls == null || controls.State == AiControls.EState.Dead)
        {
            return;
        }

        target = controls;
        target.onStateChanged += OnTargetStateChanged;
        target.Controller.onReturned += OnTargetReturned;
        // Stays disabled while a unit is held so no further unit is captured. It is re-enabled if
        // the unit is lost before activation.
        boxCollider.enabled = false;
    }

    private void OnTargetStateChanged(AiControls controls, AiControls.EState state)
    {
        if (state == AiControls.EState.Dead)
        {
            // After activation only the state subscription is dropped. The target is kept so
            // LateUpdate can still pin it at the stop line.
            controls.onStateChanged -= OnTargetStateChanged;
            if (!isActivated)
            {
                controls.Controller.onReturned -= OnTargetReturned;
                if (target == controls)
                {
                    target = null;
                    boxCollider.enabled = true;
                }
            }
        }
    }

    private void OnTargetReturned(UnitController obj)
    {
        if (target != null)
        {
            target.onStateChanged -= OnTargetStateChanged;
            target.Controller.onReturned -= OnTargetReturned;
            if (!isActivated)
            {
                boxCollider.enabled = true;
            }
        }
        target = null;
    }

    private void Activate()
    {
        isActivated = true;

        // Reads the direction before Kill and reapplies it right after the call.
        Vector2 direction = target.MoveDirection;

        target.Kill(EElementType.None, false, 0f, unitKillDelay, OnRedirectStatistics);
        target.SetMovementDirection(direction);

        boxCollider.enabled = false;
        
        // Overwrite rotation
        transform.rotation = Quaternion.identity;

        GoTweenConfig config = new GoTweenConfig();
        // Grows to the unit's DeathScale times additionalScaleMultiplier over scaleDuration
        // seconds.
        config.scale(target.DeathScale * additionalScaleMultiplier, false);
        config.setEaseType(GoEaseType.Linear);
        Go.to(transform, scaleDuration, config);

        animator.PlayDefault();

        if (audioController != null)
        {
            audioController.Play(EAudioClip.TRAP);
        }
    }

    protected override void OnPostPoolUsed()
    {
        base.OnPostPoolUsed();
        boxCollider.enabled = true;
        isActivated = false;
        // Reapplies the inspector rotation on each use, since Activate resets rotation to
        // identity.
        transform.rotation = Quaternion.AngleAxis(rotationOffset, new Vector3(0f, 0f, 1f));
        setPosition = true;
    }

        protected override void OnPostPoolReturned()
    {
        base.OnPostPoolReturned();
        if (target != null)
        {
            target.onStateChanged -= OnTargetStateChanged;
            target.Controller.onReturned -= OnTargetReturned;
        }
        target = null;
        isActivated = false;
        transform.localScale = Vector3.one;
        // Parks the trap at y 100 and kills its scale tween, so a reused trap starts from unit
        // scale.
        transform.position = new Vector3(0f, 100f, 0f);
        boxCollider.enabled = true;
        animator.PlayDefault();
        animator.Stop();
        Go.killAllTweensWithTarget(transform);
    }

    private void OnRedirectStatistics(UnitController controller)
    {
        Game.Instance.Statistics.AddKillWithTrap(controller, controller.transform.position);
    }

    private void OnAnimationCompleted(string clipName)
    {
        // Only a completion that happens after activation returns the trap.
        if (isActivated)
        {
            Pool.Return(this);
        }        
    }

    private void OnDrawGizmosSelected()
    {
        Vector3 position = transform.position;
        // When the trap is selected in the editor, the red sphere marks the activation line and
        // the blue sphere the stop line.
        position.x += xActivationPosition;
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(position, 0.25f);

        position = transform.position;
        position.x += xMaxPosition;
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(position, 0.25f);
    }

}
