// Stand-in for spine-unity 2.x assets (SkeletonDataAsset, AtlasAsset). The skeleton JSON is replaced by a SkeletonData
// built in code (skeletonData); a blank asset gives a skeleton with one "root" bone and no animations.
using System;
using Spine;

public class SkeletonDataAsset : UnityEngine.Object
{
	public AtlasAsset[] atlasAssets = new AtlasAsset[0];
	public SkeletonData skeletonData;
	[NonSerialized] AnimationStateData stateData;

	public void Reset()
	{
		stateData = null;
	}

	public SkeletonData GetSkeletonData(bool quiet)
	{
		if (skeletonData == null) {
			skeletonData = new SkeletonData();
			skeletonData.AddBone("root");
		}
		return skeletonData;
	}

	public AnimationStateData GetAnimationStateData()
	{
		if (stateData == null) stateData = new AnimationStateData(GetSkeletonData(false));
		return stateData;
	}
}

public class AtlasAsset : UnityEngine.Object
{
}
