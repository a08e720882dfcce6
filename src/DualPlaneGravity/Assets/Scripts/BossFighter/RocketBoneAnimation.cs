/*
 * While one named clip plays, drifts a bone along a randomly tilted direction, turns it toward the
 * same random angle and blends a particle system between two emission states. OnAnimationStarted
 * picks a target angle between -angle and angle, records the bone's current rotation, restarts
 * time and plays the particles. Any other clip stops the particles and the motion. Each
 * UpdateLocal advances time by dt, taken from LevelController.onUpdate, and moves the bone by
 * moveCurve scaled by moveMultiplier and dt. It also interpolates direction and rotation by time
 * and sets particle lifetime and rate from curve.
 */
using UnityEngine;

public class RocketBoneAnimation : MonoBehaviour
{
    [Header("Spine")]
    [SerializeField] private SpineAnimationController controller;

    [Header("Particles")]
    [SerializeField] private ParticleSystem ps;

    [Header("Animation")]
    [SpineAnimation]
    [SerializeField] private string clipname = string.Empty;

    [SpineBone]
    [SerializeField] private string boneName = string.Empty;
    [SerializeField] private AnimationCurve curve = new AnimationCurve();
    [SerializeField] private AnimationCurve moveCurve = new AnimationCurve();
    [SerializeField] private float moveMultiplier = 5f;
    [SerializeField] private float angle = 25f;

    [Header("States")]
    [SerializeField] private State stateFrom = new State();
    [SerializeField] private State stateTo = new State();

    /// <summary>
    /// A particle lifetime and emission rate pair; Lerp blends from stateFrom to stateTo.
    /// </summary>
    [System.Serializable]
    public struct State
    {
        public float life;
        public float rate;
    }

    private Vector2 targetDirection = Vector2.up;
    private Vector2 currentDirection = Vector2.up;

    private Spine.Bone bone;

    private float targetAngle;
    private float startAngle;

    private float time;
    private bool isAnimating;

    /// <summary>
    /// Delta used until LevelController.onUpdate first supplies one.
    /// </summary>
    private float dt = 0.02f;

    // Use this for initialization
    void Start()
    {
        SkeletonRenderer skeletonRenderer = this.controller.GetComponent<SkeletonRenderer>();
        this.bone = skeletonRenderer.skeleton.FindBone(boneName);

        SkeletonAnimation skeleonAnimation = skeletonRenderer.GetComponent<SkeletonAnimation>();
        skeleonAnimation.UpdateLocal += OnUpdateLocal;

        this.controller.onAnimationStarted += OnAnimationStarted;

        LevelController.onUpdate += OnUpdate;
    }

    private void OnUpdateLocal(SkeletonRenderer sr)
    {
        if (this.isAnimating && this.bone != null)
        {
            this.time += this.dt;
            // Example: moveCurve value 1, moveMultiplier 5 and dt 0.02 move the bone 0.1 units
            // this update.
            float addition = this.moveCurve.Evaluate(this.time) * this.moveMultiplier * this.dt;
            // Vector2.Lerp clamps time to 1, so after one second the direction stays at the
            // target.
            this.currentDirection = Vector2.Lerp(Vector2.up, this.targetDirection, this.time);

            this.bone.X += this.currentDirection.x * addition;
            this.bone.Y += this.currentDirection.y * addition;

            // Rotation is set absolutely each update and reaches the target angle at time 1, where
            // Mathf.Lerp's clamping holds it.
            this.bone.rotation = Mathf.Lerp(this.startAngle, this.targetAngle, this.time);

            this.Lerp(this.curve.Evaluate(this.time));
        }
    }

    private void OnDestroy()
    {
        LevelController.onUpdate -= OnUpdate;
    }

    private void OnUpdate(float dt, float timeScale)
    {
        this.dt = dt;
    }

    private void Lerp(float t)
    {
        // Clamped so curve values outside 0 to 1 cannot push the particles past either state.
        t = Mathf.Clamp01(t);

        this.ps.startLifetime = Mathf.Lerp(this.stateFrom.life, this.stateTo.life, t);
        this.ps.emissionRate = Mathf.Lerp(this.stateFrom.rate, this.stateTo.rate, t);
    }

    private void OnAnimationStarted(string clipname)
    {
        this.isAnimating = this.clipname.Equals(clipname);

        if(this.isAnimating)
        {
            this.targetAngle = Random.Range(-this.angle, this.angle);
            if(this.bone != null)
                this.startAngle = this.bone.rotation;

            this.currentDirection = Vector2.up;
            // Rotates up by targetAngle about Z. A positive angle tilts left; 25 degrees gives
            // roughly (-0.42, 0.91).
            this.targetDirection = Quaternion.AngleAxis(this.targetAngle, new Vector3(0f, 0f, 1f)) * Vector3.up;
            this.ps.Play();

            this.time = 0f;
            // Starts the particles at stateFrom, matching time 0.
            this.Lerp(0f);
        }
        else
        {
            this.ps.Stop();
        }
    }
}
