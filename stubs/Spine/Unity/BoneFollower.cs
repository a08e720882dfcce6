// Stand-in for spine-unity 2.x BoneFollower: after the skeleton's update, puts this transform on a bone's world position.
using System;
using Spine;
using UnityEngine;

public class BoneFollower : MonoBehaviour
{
	public SkeletonRenderer skeletonRenderer;
	public string boneName;
	public bool followZPosition = true;
	public bool followBoneRotation = true;
	public bool resetOnAwake = true;
	[NonSerialized] public Bone bone;
	[NonSerialized] public bool valid;

	public void Reset()
	{
		bone = null;
		valid = skeletonRenderer != null && skeletonRenderer.valid;
	}

	void Awake()
	{
		if (resetOnAwake) Reset();
	}

	public void LateUpdate()
	{
		if (!valid) {
			Reset();
			return;
		}
		if (bone == null) {
			if (string.IsNullOrEmpty(boneName)) return;
			bone = skeletonRenderer.skeleton.FindBone(boneName);
			if (bone == null) {
				Debug.LogWarning("Bone not found: " + boneName, this);
				return;
			}
		}
		Transform skeletonTransform = skeletonRenderer.transform;
		Vector3 target = skeletonTransform.position + skeletonTransform.TransformVector(new Vector3(bone.worldX, bone.worldY, 0f));
		if (!followZPosition) target.z = transform.position.z;
		transform.position = target;
		if (followBoneRotation) {
			Skeleton skeleton = skeletonRenderer.skeleton;
			float flip = skeleton.flipX != skeleton.flipY ? -1f : 1f;
			transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, skeletonTransform.rotation.eulerAngles.z + bone.worldRotation * flip));
		}
	}
}
