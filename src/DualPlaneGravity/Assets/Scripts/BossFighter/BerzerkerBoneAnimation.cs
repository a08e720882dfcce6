/*
 * Keeps selected Spine bones fixed in world space while certain clips play, even if this object's
 * transform moves. Start looks up the named bones on the controller's skeleton. It then hooks into
 * SkeletonAnimation's UpdateLocal and UpdateComplete callbacks and the controller's
 * onAnimationStarted event. When a listed clip starts, OnAnimationStarted captures the transform
 * position and the flip bones' world rotations. While such a clip is active, OnUpdateLocal copies
 * the skeleton's flipX onto the flip bones. OnUpdateComplete then moves the world positions back
 * by however far the transform has moved since that capture.
 */
using UnityEngine;

public class BerzerkerBoneAnimation : MonoBehaviour
{
    [Header("Spine")]
    [SerializeField] private SpineAnimationController controller;

    [SpineAnimation]
    [SerializeField] private string[] clipnames = new string[0];

    [SpineBone]
    [SerializeField] private string[] boneNames = new string[0];

    [SpineBone]
    [SerializeField] private string[] flipBoneNames = new string[0];

    /// <summary>
    /// Extra world X shift applied only to the bones in bones, and only while the skeleton is
    /// flipped; -3 moves them three units to the left.
    /// </summary>
    [SerializeField] private float flipXBoneOffset = -3f;

    /// <summary>
    /// True only while the most recently started clip is in clipnames; both update callbacks do
    /// nothing otherwise.
    /// </summary>
    private bool isAnimating;

    private Spine.Bone[] bones = new Spine.Bone[0];
    private Spine.Bone[] flipBones = new Spine.Bone[0];

    /// <summary>
    /// Transform position captured when a listed clip starts; each frame's offset is measured from
    /// it.
    /// </summary>
    private Vector2 transformWorldPosition = Vector2.zero;
    /// <summary>
    /// Parallel to flipBones: the world rotation of each flip bone at clip start, written back
    /// every frame.
    /// </summary>
    private float[] flipRotations = new float[0];

    void Start()
    {
        SkeletonRenderer skeletonRenderer = this.controller.GetComponent<SkeletonRenderer>();

        // Bone arrays are sized from the inspector name arrays, so index i of bones matches
        // boneNames[i] and flipRotations[i] matches flipBones[i].
        this.bones = new Spine.Bone[this.boneNames.Length];
        this.flipBones = new Spine.Bone[this.flipBoneNames.Length];
        this.flipRotations = new float[this.flipBones.Length];

        for (int i = 0; i < this.bones.Length; i++)
        {
            this.bones[i] = skeletonRenderer.skeleton.FindBone(this.boneNames[i]);
        }
        for (int i = 0; i < this.flipBones.Length; i++)
        {
            this.flipBones[i] = skeletonRenderer.skeleton.FindBone(this.flipBoneNames[i]);
        }

        SkeletonAnimation skeleonAnimation = this.controller.GetComponent<SkeletonAnimation>();
        // UpdateLocal fires before world transforms are computed, so it can change bone flags.
        // UpdateComplete fires after, so the world values it edits are the final ones for the
        // frame.
        skeleonAnimation.UpdateComplete += OnUpdateComplete;
        skeleonAnimation.UpdateLocal += OnUpdateLocal;

        this.controller.onAnimationStarted += OnAnimationStarted;
    }

    private void OnUpdateLocal(SkeletonRenderer skeletonRenderer)
    {
        if (!this.isAnimating)
            return;

        for (int i = 0; i < this.flipBones.Length; i++)
        {
            Spine.Bone bone = this.flipBones[i];

            if (skeletonRenderer.skeleton.flipX)
            {
                bone.flipX = true;
            }
            else
            {
                bone.flipX = false;
            }
        }
    }

    private void OnUpdateComplete(SkeletonRenderer skeletonRenderer)
    {
        if (!this.isAnimating)
            return;

        // Example: transform at (10, 0) when the clip started and at (12, 1) now gives offset (-2,
        // -1), pulling every bone back to its start-time world position.
        Vector2 offset = this.transformWorldPosition - (Vector2)this.transform.position;

        for (int i = 0; i < this.flipBones.Length; i++)
        {
            Spine.Bone bone = this.flipBones[i];

            if (skeletonRenderer.skeleton.flipX)
            {
                // When flipped, worldX is mirrored about the skeleton origin before the offset is
                // added.
                bone.worldX =  -bone.worldX + offset.x;
            }
            else
            {
                bone.worldX += offset.x;
            }

            bone.worldY += offset.y;
            // Overwriting with the captured rotation keeps the flip bones from turning while the
            // clip plays.
            bone.worldRotation = this.flipRotations[i];
        }

        for (int i = 0; i < this.bones.Length; i++)
        {
            Spine.Bone bone = this.bones[i];

            if (skeletonRenderer.skeleton.flipX)
            {
                // Example: offset.x of -2 with the default flipXBoneOffset of -3 shifts a flipped
                // bone 5 units left.
                bone.worldX += offset.x + this.flipXBoneOffset;
            }
            else
            {
                bone.worldX += offset.x;
            }

            bone.worldY += offset.y;
        }
    }

    private void OnAnimationStarted(string clipname)
    {
        bool isValidClip = false;
        for (int i = 0; i < this.clipnames.Length; ++i)
        {
            if (this.clipnames[i].Equals(clipname))
            {
                isValidClip = true;
                break;
            }
        }

        // Only a change of state does anything, so restarting a listed clip while one is already
        // active keeps the original snapshot.
        if (isValidClip != this.isAnimating)
        {
            this.isAnimating = isValidClip;

            if (this.isAnimating)
            {
                for (int i = 0; i < this.flipRotations.Length; i++)
                {
                    Spine.Bone bone = this.flipBones[i];
                    this.flipRotations[i] = bone.worldRotation;
                }

                this.transformWorldPosition = this.transform.position;
            }
        }
    }
}
