/*
 * Each Spine call sits behind one of AnimationController's overrides. Every access to the Skeleton
 * property lazily finds the SkeletonAnimation and passes its AnimationState to Hook, which
 * subscribes End and Complete only for a state not yet hooked. Flip, color, time scale and enable
 * go straight to the skeleton or its component. PlayClip and ClearTracks also run the base
 * implementation around the Spine call.
 */
using UnityEngine;
using Spine;

//----------------------------------------------------------------------------
// AnimationController over a Spine SkeletonAnimation on the same object: queued clips become track animations,
// Spine's start/complete/end events become onAnimationStarted/Completed/Ended.
public class SpineAnimationController : AnimationController
{
    //------------------------------------------------------------------------
    private SkeletonAnimation _skeletonAnimation;
    private Renderer _renderer;
    /// <summary>
    /// This is the last state whose events were subscribed, compared by reference so the same state
    /// is not hooked twice by this component.
    /// </summary>
    private Spine.AnimationState hookedState;

    //------------------------------------------------------------------------
    private SkeletonAnimation Skeleton {
        get {
            if ( _skeletonAnimation == null ) {
                _skeletonAnimation = GetComponent<SkeletonAnimation>();
            }
            // It runs on every access; Hook ignores null and an already hooked state, so repeated
            // calls cost one comparison.
            Hook( _skeletonAnimation.state );
            return _skeletonAnimation;
        }
    }

    public override bool IsOnScreen {
        get {
            if ( _renderer == null ) {
                _renderer = GetComponent<Renderer>();
            }
            // A disabled renderer counts as off screen, while a missing renderer falls through to
            // the camera test.
            if ( _renderer != null && !_renderer.enabled ) {
                return false;
            }
            Camera camera = Camera.main;
            // Without a main camera the test can't be made, so the object is treated as on screen.
            if ( camera == null ) {
                return true;
            }
            Vector3 point = camera.WorldToScreenPoint( transform.position );
            // Only the transform's position is tested against the pixel rectangle, not the
            // renderer bounds, and screen z is not checked.
            return point.x >= 0 && point.x <= Screen.width && point.y >= 0 && point.y <= Screen.height;
        }
    }

    public override bool FlipX {
        get { return Skeleton.skeleton.flipX; }
        set { Skeleton.skeleton.flipX = value; }
    }

    public override bool FlipY {
        get { return Skeleton.skeleton.flipY; }
        set { Skeleton.skeleton.flipY = value; }
    }

    //------------------------------------------------------------------------
    private void Awake() {
        Hook( Skeleton.state );
    }

    private void Hook( Spine.AnimationState state ) {
        if ( state == null || state == hookedState ) {
            return;
        }
        hookedState = state;
        state.End += OnEnd;
        state.Complete += OnComplete;
    }

    //------------------------------------------------------------------------
    public override void SetTime( float time ) {
        // Only track 0 is moved; with nothing playing on it the call does nothing.
        TrackEntry entry = Skeleton.state.GetCurrent( 0 );
        if ( entry != null ) {
            entry.Time = time;
        }
    }

    protected override void SetTimeScale( float timeScale ) {
        Skeleton.timeScale = timeScale;
    }

    public override void SetColor( Color c ) {
        Spine.Skeleton skeleton = Skeleton.skeleton;
        skeleton.r = c.r;
        skeleton.g = c.g;
        skeleton.b = c.b;
        skeleton.a = c.a;
    }

    public override void Enable() {
        Skeleton.enabled = true;
    }

    public override void Disable() {
        Skeleton.enabled = false;
    }

    protected override float GetClipDuration( string clipName ) {
        Spine.Animation animation = Skeleton.skeleton.Data.FindAnimation( clipName );
        // An unknown clip name yields a duration of 0 instead of an error.
        return animation != null ? animation.Duration : 0f;
    }

    //------------------------------------------------------------------------
    protected override void PlayClip( QueuedClip clip ) {
        // Spine starts the clip on the queued track, replacing what that track was playing.
        // Looping comes from the clip's isLoopable flag.
        Skeleton.state.SetAnimation( clip.trackId, clip.clip.name, clip.clip.isLoopable );
        base.PlayClip( clip );
    }

    protected override void ClearTracks() {
        base.ClearTracks();
        Skeleton.state.ClearTracks();
    }

    public override void DoReset() {
        base.DoReset();
        // After the base reset, the skeleton returns to its setup pose, so no pose of the last
        // animation remains.
        Skeleton.skeleton.SetToSetupPose();
    }

    //------------------------------------------------------------------------
    private void OnEnd( Spine.AnimationState state, int trackIndex ) {
        // The name is read from the track's current entry when the event fires; if the track is
        // empty, no callback runs.
        TrackEntry entry = state.GetCurrent( trackIndex );
        if ( entry != null && onAnimationEnded != null ) {
            onAnimationEnded( entry.Animation.Name );
        }
    }

    /// <summary>
    /// loopCount is ignored, so for a looping clip the completed callback fires on every finished
    /// loop.
    /// </summary>
    private void OnComplete( Spine.AnimationState state, int trackIndex, int loopCount ) {
        TrackEntry entry = state.GetCurrent( trackIndex );
        if ( entry != null && onAnimationCompleted != null ) {
            onAnimationCompleted( entry.Animation.Name );
        }
    }
}
