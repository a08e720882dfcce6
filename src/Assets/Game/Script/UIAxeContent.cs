/*
 * Drives a shop page whose content is an axe on a Spine skeleton. Rather than moving its transform
 * like the base class, it steers one bone's world X through currentOffset. Drag, DoUpdate and
 * SetToChangeTarget only change currentOffset and shouldOffset. The skeleton's UpdateComplete
 * callback then writes currentOffset.x into the bone after every animation update. originPosition
 * is read from the attacher slot's bone in Start and Reset, so the skeleton must already be posed
 * when those run.
 */
using UnityEngine;
using Spine;
using System;

public class UIAxeContent : UIShopContent 
{
	/// <summary>
	/// Bone whose world X is overwritten after each skeleton update and which ShouldChangeInstant
	/// tests.
	/// </summary>
	[SpineBone, SerializeField] private string boneName = string.Empty;
	[SpineAnimation, SerializeField] private string idleAnimation = string.Empty;

	[SerializeField] private SkeletonRenderer skeletonRenderer;
	[SerializeField] private SkeletonAnimation skeletonAnimation;
	[SerializeField] private SpineSpriteAttacher spriteattatcher;
	[SerializeField] private SpineAnimationController controller;
	
	/// <summary>
	/// Target bone position in skeleton world space; it holds the origin, a change point or a
	/// dragged value.
	/// </summary>
	[SerializeField] private Vector2 currentOffset = new Vector2();
	[SerializeField] protected float dragFactor = 1;
	/// <summary>
	/// While true the bone override is written on every update; once it turns false,
	/// OnUpdateComplete writes one final time and then stops.
	/// </summary>
	private bool shouldOffset;

	private bool hasUpdatedBoneLastTime;

	private bool playAxeAnimation;
	public Action axeMoveCompleted;
	public Action axeAnimationInterrupted;
	

	/// <summary>
	/// Poses the skeleton to setup pose and forces one update so the slot bone's world position is
	/// valid before it becomes the origin. base.Start is not called, so the change points keep
	/// their serialized values without aspect scaling or y alignment.
	/// </summary>
	protected override void Start()
	{
		skeletonAnimation.skeleton.SetToSetupPose();
		skeletonAnimation.skeleton.SetBonesToSetupPose();
		skeletonAnimation.Update();
		skeletonAnimation.UpdateComplete += OnUpdateComplete;

		var bone = skeletonRenderer.skeleton.FindSlot(spriteattatcher.slot).bone;
		originPosition = new Vector2(bone.worldX, bone.worldY);
		currentOffset = originPosition;
	}
	
	/// <summary>
	/// Runs after each skeleton update, which recomputes world transforms from the animation, so
	/// only X is overridden. While shouldOffset is true it writes every time and keeps
	/// hasUpdatedBoneLastTime false. On the first call after shouldOffset drops, it writes once
	/// more and sets the flag, then returns early until offsetting resumes.
	/// </summary>
	private void OnUpdateComplete(SkeletonRenderer skeletonRenderer)
	{
		if(!shouldOffset && hasUpdatedBoneLastTime)
			return;

		var arm = skeletonRenderer.skeleton.FindBone(boneName);
		arm.worldX =  currentOffset.x;
		hasUpdatedBoneLastTime = !shouldOffset;
	}


	/// <summary>
	/// Eases currentOffset by the fraction moveProgress. For example, 0.5 from x 0 toward x 10
	/// gives 5. When moveProgress reaches 1 on the way back, the override ends and an armed axe
	/// move fires axeMoveCompleted once.
	/// </summary>
	public override void DoUpdate(float moveProgress, bool isChanging)
	{
		this.isChanging = isChanging;
		if(isChanging)
		{
			currentOffset = Vector2.Lerp(currentOffset, currentChangePoint, moveProgress);
			shouldOffset = true;
		}
		else
		{
			currentOffset = Vector2.Lerp(currentOffset, originPosition, moveProgress);
			if(moveProgress >= 1)
				shouldOffset = false;
			if(playAxeAnimation && moveProgress >= 1)
			{
				playAxeAnimation = false;
				if(axeMoveCompleted != null)
					axeMoveCompleted();
			}

		}
	}

	/// <summary>
	/// When a non-idle animation is playing, a drag restores the default animation, snaps to origin
	/// and reattaches the sprite, and that drag's delta is dropped. Only during idle does the
	/// delta, scaled by dragFactor, move the bone. lastDelta keeps the unscaled delta.
	/// </summary>
	public override void Drag(DragEventData data)
	{
		var worldDelta = data.worldDelta;
		if(skeletonAnimation.AnimationName != idleAnimation)
		{
			controller.PlayDefault();
			currentOffset = originPosition;
			spriteattatcher.Attach();
		}
		else
		{
			shouldOffset = true;	
			currentOffset += (Vector2)worldDelta * dragFactor;
			lastDelta = worldDelta;
		}
	}
	
	/// <summary>
	/// Tests the bone's current world X against the change points, not the transform position.
	/// </summary>
	public override bool ShouldChangeInstant()
	{
		var bone = skeletonRenderer.skeleton.FindBone(boneName);
		var position = new Vector2(bone.worldX, bone.worldY);
		return position.x <= leftChangePoint.x || position.x >= rightChangePoint.x;
	}
	
	/// <summary>
	/// Jumps the offset to the point opposite the one being approached and arms axeMoveCompleted
	/// for when DoUpdate brings it back to origin.
	/// </summary>
	public override void SetToChangeTarget()
	{
		var target = currentChangePoint == leftChangePoint ? rightChangePoint : leftChangePoint;
		currentOffset = target;

		playAxeAnimation = true;

		shouldOffset = true;
	}
	/// <summary>
	/// Re-reads the origin from the slot bone. base.Reset is not called, so the transform itself is
	/// left where it is.
	/// </summary>
	public override void Reset()
	{
		isChanging = false;
		shouldOffset = false;
		playAxeAnimation = false;

		var bone = skeletonRenderer.skeleton.FindSlot(spriteattatcher.slot).bone;
		originPosition = new Vector2(bone.worldX, bone.worldY);
		currentOffset = originPosition;
	}

}
