// Stand-in for spine-unity 2.x SkeletonRenderer: builds the Skeleton from its SkeletonDataAsset (no mesh is drawn).
using System;
using Spine;
using UnityEngine;

public delegate void UpdateBonesDelegate(SkeletonRenderer skeletonRenderer);

public class SkeletonRenderer : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
	public string initialSkinName;
	[NonSerialized] public bool valid;
	[NonSerialized] public Skeleton skeleton;

	public virtual void Reset()
	{
		valid = false;
		skeleton = null;
		if (skeletonDataAsset == null) {
			Debug.LogWarning("Missing SkeletonData asset.", this);
			return;
		}
		SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
		if (data == null) return;
		skeleton = new Skeleton(data);
		if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
		skeleton.UpdateWorldTransform();
		valid = true;
	}

	public virtual void Awake()
	{
		Reset();
	}
}
