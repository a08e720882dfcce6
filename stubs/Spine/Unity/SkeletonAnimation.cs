// Stand-in for spine-unity 2.x SkeletonAnimation: each frame advances its AnimationState by deltaTime * timeScale,
// applies it, updates the bones' world transforms and calls UpdateLocal / UpdateWorld / UpdateComplete.
using System;
using Spine;
using UnityEngine;

public class SkeletonAnimation : SkeletonRenderer
{
	public float timeScale = 1;
	public bool loop;
	[NonSerialized] public Spine.AnimationState state;
	public UpdateBonesDelegate UpdateLocal;
	public UpdateBonesDelegate UpdateWorld;
	public UpdateBonesDelegate UpdateComplete;
	[SerializeField] string _animationName;

	// Setting a name plays it on track 0 (looped if loop is set); an empty name clears track 0.
	public string AnimationName {
		get {
			TrackEntry entry = state == null ? null : state.GetCurrent(0);
			return entry == null ? null : entry.Animation.Name;
		}
		set {
			if (_animationName == value) return;
			_animationName = value;
			if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
			else state.SetAnimation(0, value, loop);
		}
	}

	public override void Reset()
	{
		base.Reset();
		if (!valid) return;
		state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
		if (!string.IsNullOrEmpty(_animationName)) {
			state.SetAnimation(0, _animationName, loop);
			Update(0);
		}
	}

	public virtual void Update()
	{
		Update(Time.deltaTime);
	}

	public virtual void Update(float deltaTime)
	{
		if (!valid) return;
		deltaTime *= timeScale;
		state.Update(deltaTime);
		state.Apply(skeleton);
		if (UpdateLocal != null) UpdateLocal(this);
		skeleton.UpdateWorldTransform();
		if (UpdateWorld != null) {
			UpdateWorld(this);
			skeleton.UpdateWorldTransform();
		}
		if (UpdateComplete != null) UpdateComplete(this);
	}
}
