/*
 * Moves a chosen bone along two curves while one named clip plays, carrying every other bone
 * except "root" and "waterpool" along by the same offset. Start caches the bone, its local
 * position and the list of other bones. It subscribes to the skeleton's UpdateLocal, the
 * controller's start and complete events, LevelController.onUpdate (which supplies dt) and the
 * level-restart event. Each UpdateLocal while animating advances a normalized time by dt /
 * duration and evaluates xCurve and yCurve between from and to. The main bone is placed at its
 * origin plus that offset, and time wraps to 0 at 1. A level restart stops the motion, and
 * completion of "LooserLoop" snaps the bone back. OnDestroy removes all the subscriptions.
 */
using System.Collections.Generic;

using UnityEngine;

public class CryCorrectionAnimation : MonoBehaviour
{
    [SerializeField] private SpineAnimationController controller;

    [SpineBone]
    [SerializeField] private string boneName = string.Empty;
    [Header("Animation")]
    [SerializeField] private AnimationCurve xCurve = new AnimationCurve();
    [SerializeField] private AnimationCurve yCurve = new AnimationCurve();
    [SerializeField] private Vector2 from = new Vector2();
    [SerializeField] private Vector2 to = new Vector2();
    [SerializeField] private float duration = 0f;
    [SerializeField]
    [SpineAnimation]
    private string clipname = string.Empty;

    private Spine.Bone bone;
    private bool isAnimating;

    /// <summary>
    /// Last frame delta received from LevelController.onUpdate; it is 0 until the first such
    /// update.
    /// </summary>
    private float dt;
    /// <summary>
    /// Normalized progress through one pass of the curves, from 0 to 1.
    /// </summary>
    private float time;

    private List<Spine.Bone> additionalBones = new List<Spine.Bone>();

    /// <summary>
    /// Local position of the main bone, captured at Start and at every clip start. The main bone is
    /// set to this plus the curve offset rather than accumulating.
    /// </summary>
    private Vector2 originBonePos = new Vector2();

    // Use this for initialization
    void Start()
    {
        SkeletonRenderer skeletonRenderer = this.controller.GetComponent<SkeletonRenderer>();
        this.bone = skeletonRenderer.skeleton.FindBone(boneName);

        Spine.Bone rootBone = skeletonRenderer.skeleton.FindBone("root");
        Spine.Bone waterPoolBone = skeletonRenderer.skeleton.FindBone("waterpool");

        this.originBonePos = new Vector2(this.bone.X, this.bone.Y);

        List<Spine.Bone> bones = skeletonRenderer.skeleton.bones;
        for (int i = 0; i < bones.Count; i++)
        {
            Spine.Bone bone = bones[i];
            // The main bone is skipped because it is positioned absolutely below; root and
            // waterpool are left unmoved.
            if (bone == rootBone || bone == this.bone || bone == waterPoolBone)
                continue;

            this.additionalBones.Add(bone);
        }

        SkeletonAnimation skeleonAnimation = skeletonRenderer.GetComponent<SkeletonAnimation>();
        skeleonAnimation.UpdateLocal += OnUpdateLocal;

        this.controller.onAnimationStarted += OnAnimationStarted;
        this.controller.onAnimationCompleted += OnAnimationCompleted;

        LevelController.onUpdate += OnUpdate;
        // If no LevelController instance exists yet, restart events are never received by this
        // component.
        if(MonoSingleton<LevelController>.Instance != null)
            MonoSingleton<LevelController>.Instance.onLevelRestarted += OnLevelRestarted;
    }

    private void OnDestroy()
    {
        LevelController.onUpdate -= OnUpdate;
        if(MonoSingleton<LevelController>.Instance != null)
            MonoSingleton<LevelController>.Instance.onLevelRestarted -= OnLevelRestarted;

        if(this.controller != null)
        {
            this.controller.onAnimationStarted -= OnAnimationStarted;
            this.controller.onAnimationCompleted -= OnAnimationCompleted;

            SkeletonAnimation skeleonAnimation = this.controller.GetComponent<SkeletonAnimation>();
            if (skeleonAnimation != null)
                skeleonAnimation.UpdateLocal -= OnUpdateLocal;
        }
    }

	private void OnUpdateLocal(SkeletonRenderer skeletonRenderer)
    {
        if (this.isAnimating && this.bone != null)
        {
            // Example: dt 0.02 and duration 2 advance time by 0.01 per update, so one pass takes
            // 100 updates.
            this.time += this.dt / this.duration;
            // A curve value of 0 gives from and 1 gives to. With from.x 0, to.x 0.5 and a curve
            // value of 0.4, x is 0.2.
            float x = this.from.x + (this.to.x - this.from.x) * this.xCurve.Evaluate(this.time);
            float y = this.from.y + (this.to.y - this.from.y) * this.yCurve.Evaluate(this.time);

            Vector2 pos = new Vector2(x, y);

            this.bone.X = this.originBonePos.x + pos.x;
            this.bone.Y = this.originBonePos.y + pos.y;

            for (int i = 0; i < this.additionalBones.Count; i++)
            {
                Spine.Bone bone = this.additionalBones[i];
                // Unlike the main bone, the other bones get the offset added to their current
                // local position.
                bone.X += pos.x;
                bone.Y += pos.y;
            }

            // Wraps to the start of the curves; any overshoot past 1 is dropped.
            if (this.time >= 1f)
                this.time = 0f;
        }
    }

    private void OnUpdate(float dt, float timeScale)
    {
        this.dt = dt;
    }

    private void OnLevelRestarted()
    {
        this.isAnimating = false;
    }

    private void OnAnimationStarted(string animationName)
    {
        if(animationName == clipname)
        {
            this.isAnimating = true;
            // Recaptured so the curve offsets are relative to where the bone sits when the clip
            // starts.
            this.originBonePos = new Vector2(this.bone.X, this.bone.Y);
        }
    }

    private void OnAnimationCompleted(string clipName)
    {
        // Only completion of "LooserLoop" resets the bone and time; isAnimating stays as it is.
        if (!clipName.Equals("LooserLoop"))
            return;

        this.bone.X = this.originBonePos.x;
        this.bone.Y = this.originBonePos.y;
        this.time = 0f;
    }

}
