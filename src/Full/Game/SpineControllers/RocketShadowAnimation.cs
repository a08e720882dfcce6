/*
 * While the configured clip plays, a shadow bone shrinks as the root bone rises and follows the
 * root's X on each local skeleton update.
 */
using UnityEngine;
using Spine;

// Handles rocket shadow effects.
public class RocketShadowAnimation : MonoBehaviour {

	[Header("Spine")]
	[SerializeField] private SpineAnimationController controller;
	[SpineAnimation][SerializeField] private string clipname = string.Empty;
	[SpineBone][SerializeField] private string boneName = string.Empty;
	[SpineBone][SerializeField] private string rootBoneName = string.Empty;

	[Header("Animation")]
	[SerializeField] private float initialYOffset = .35f;
	[SerializeField] private float scaleMultiplier = 1f;

	private Bone bone;
	private Bone rootBone;

	private bool isAnimating;


	private void Start() {

		SkeletonRenderer renderer = controller.GetComponent<SkeletonRenderer>();
		bone = renderer.skeleton.FindBone(boneName);
		rootBone = renderer.skeleton.FindBone(rootBoneName);

		SkeletonAnimation skeletonAnimation = renderer.GetComponent<SkeletonAnimation>();
		skeletonAnimation.UpdateLocal += OnUpdateLocal;
		controller.onAnimationStarted += OnAnimationStarted;
	}

	private void OnUpdateLocal(SkeletonRenderer sr) {

		if (isAnimating && bone != null) {
			// Lerp clamps its factor: root Y 0.85, offset 0.35 and multiplier 1 give scale 0.5. At
			// or below the offset the scale is 1, and from 1.35 up it is 0.
			float scale = Mathf.Lerp(1f, 0f, (rootBone.Y - initialYOffset) * scaleMultiplier);

			bone.ScaleX = scale;
			bone.ScaleY = scale;
			bone.X = rootBone.X;
		}
	}

	private void OnAnimationStarted(string clipname) {
		// Starting any other clip stops the tracking.
		isAnimating = this.clipname.Equals(clipname);
	}
}
