/*
 * Walks a pooled unit through a list of WalkPoints. Each DoUpdate moves the unit from the previous
 * point toward the current one over that point's Duration and advances once it is within 0.1
 * units. The unit is turned to face along each leg. At least two points are needed, since it
 * starts at index 1.
 */
using UnityEngine;

public class CutsceneMoving : CutsceneControls
{
	[SerializeField]
	[Header("Unit id")]
	private int unitId;

	[SerializeField]
	[Header("Moving points")]
	private WalkPoint[] points;

	private MonoPoolable movingObject;

	private float progress;

	private int currentIndex = 1;

	public override void Enable()
	{
		base.Enable();
		currentIndex = 1;
		progress = 0f;
		movingObject = (MonoPoolable)Pool.Get(1024 + unitId);
		AnimationController componentInChildren = movingObject.GetComponentInChildren<AnimationController>();
		componentInChildren.DoReset();
		componentInChildren.DoUpdate(0f, GameTime.TimeScale);
		componentInChildren.GetComponent<ZSorting>().Refresh();
		movingObject.transform.position = points[currentIndex].Point;
		FlipScale();
	}

	public override void DoUpdate(float dt)
	{
		if (currentIndex <= points.Length - 1)
		{
			// Progress is the fraction of the leg covered, from 0 to 1: a Duration of 2 and dt of
			// 0.5 add 0.25 each frame.
			progress += dt / points[currentIndex].Duration;
			Vector3 position = Vector3.Lerp(points[currentIndex - 1].Point, points[currentIndex].Point, progress);
			movingObject.transform.position = position;
			// The index advances once the unit is within 0.1 units of the target rather than
			// exactly at progress 1, and progress starts over for the next leg.
			if (Vector3.Distance(movingObject.transform.position, points[currentIndex].Point) < 0.1f)
			{
				currentIndex++;
				progress = 0f;
				FlipScale();
			}
		}
	}

	private void FlipScale()
	{
		if (currentIndex <= points.Length - 1)
		{
			// A positive x difference means the leg heads left, which sets the x scale to 1; legs
			// heading right or straight up or down set -1.
			if ((points[currentIndex - 1].Point - points[currentIndex].Point).x > 0f)
			{
				Vector3 localScale = movingObject.transform.localScale;
				movingObject.transform.localScale = new Vector3(1f, localScale.y, localScale.z);
			}
			else
			{
				Vector3 localScale = movingObject.transform.localScale;
				movingObject.transform.localScale = new Vector3(-1f, localScale.y, localScale.z);
			}
		}
	}

	public override void Stop()
	{
		base.Stop();
		Pool.Return(movingObject);
		movingObject = null;
	}
}
