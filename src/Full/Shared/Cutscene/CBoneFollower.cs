/*
 * Each LateUpdate moves this object to a named bone of skeletonRenderer and optionally copies the
 * bone's world rotation. Reset looks the bone up, and LateUpdate retries it every frame until
 * renderer, skeleton and name yield a match.
 */
using Spine;
using UnityEngine;

// Keeps this object on a bone of a SkeletonRenderer (position, and rotation when followBoneRotation).
public class CBoneFollower : MonoBehaviour {

	public SkeletonRenderer skeletonRenderer;
	public string boneName = string.Empty;
	public bool followBoneRotation = true;
	public bool flippedRotation;
	public Vector3 offset = Vector3.zero;
	public float zRotationOffset;

	private Bone bone;

	public void Reset() {
		bone = null;
		if (skeletonRenderer != null && skeletonRenderer.skeleton != null && !string.IsNullOrEmpty(boneName)) {
			bone = skeletonRenderer.skeleton.FindBone(boneName);
		}
	}

	private void LateUpdate() {
		if (bone == null) {
			Reset();
			if (bone == null) {
				return;
			}
		}

		Transform skeletonTransform = skeletonRenderer.transform;
		// Bone world coordinates are local to the skeleton object. Offset is added first, then
		// TransformVector applies that transform's rotation and scale, so the offset scales with
		// the skeleton.
		Vector3 local = new Vector3(bone.worldX, bone.worldY, 0f) + offset;
		transform.position = skeletonTransform.position + skeletonTransform.TransformVector(local);

		if (followBoneRotation) {
			// flippedRotation negates the bone angle before zRotationOffset is added; for example,
			// a 30° bone with offset 10 gives -20°.
			float rotation = bone.worldRotation * (flippedRotation ? -1f : 1f) + zRotationOffset;
			transform.rotation = skeletonTransform.rotation * Quaternion.Euler(0f, 0f, rotation);
		}
	}
}
