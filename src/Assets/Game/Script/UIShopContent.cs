/*
 * Base class for a horizontally swipeable shop page. Start scales the x of both change points to
 * the screen aspect and aligns their y with the transform. Drag records the last movement, which
 * ShouldChange and GetChangeTarget read. DoUpdate eases the page toward the chosen change point or
 * back to origin, and SetToChangeTarget places it on the opposite side so it can slide back in.
 */
using UnityEngine;

public class UIShopContent : MonoBehaviour 
{
	[Header("Aspect Ratios"), SerializeField] private EAspectRatio fromAspect;
	[SerializeField] private EAspectRatio toAspect = EAspectRatio.Aspect16by9;

	[Header("Drag properties"), SerializeField] protected Vector2 leftChangePoint = new Vector2();
	[SerializeField] protected Vector2 rightChangePoint = new Vector2();
	[SerializeField] protected float changeThreshold = 10;
	[SerializeField] protected Vector2 originPosition = new Vector2();

	protected Vector2 currentChangePoint = new Vector2();
	protected Vector3 lastDelta = new Vector3();
	protected bool isChanging;
	protected int currentIndex;


	public Vector2 LeftChangePoint
	{
		get { return leftChangePoint; }
	}
	
	public Vector2 RightChangePoint
	{
		get { return rightChangePoint; }
	}

	/// <summary>
	/// progress measures where the camera aspect lies between fromAspect (0) and toAspect (1). With
	/// aspects 1.5 and 2.0 and a camera at 1.75, progress is 0.5 and multiplier = 1 + 0.5 * 0.5 *
	/// 0.5 = 1.125.
	/// </summary>
	protected virtual void Start()
	{
		var defaultAspect = AspectRatioUtility.GetAspectRatio(fromAspect);
		var aspect = AspectRatioUtility.GetAspectRatio(toAspect);
		
		float progress = (Camera.main.aspect - defaultAspect) / (aspect - defaultAspect);
		float multiplier = 1 + (aspect - defaultAspect) * 0.5f * progress;
		
		leftChangePoint.x *= multiplier;
		rightChangePoint.x *= multiplier;

		leftChangePoint.y = transform.localPosition.y;
		rightChangePoint.y = transform.localPosition.y;
	}

	/// <summary>
	/// Only x moves and y is kept. moveProgress is the fraction of the remaining distance covered
	/// on this call, so 1 arrives at once.
	/// </summary>
	public virtual void DoUpdate(float moveProgress, bool isChanging)
	{
		this.isChanging = isChanging;
		if(isChanging)
		{
			transform.localPosition = Vector2.Lerp(transform.localPosition, new Vector2(currentChangePoint.x, transform.localPosition.y), moveProgress);
		}
		else
		{
			transform.localPosition = Vector2.Lerp(transform.localPosition, new Vector2(originPosition.x, transform.localPosition.y), moveProgress);
		}
	}

	public virtual void BeginDrag()
	{
		lastDelta = Vector3.zero;
	}

	public virtual void Drag(DragEventData data)
	{
		transform.localPosition += data.worldDelta;
		lastDelta = data.worldDelta;
	}

	/// <summary>
	/// Only while not already changing: with threshold 10, a last delta x of -12 returns true.
	/// </summary>
	public virtual bool ShouldChange()
	{
		return !isChanging && Mathf.Abs(lastDelta.x) > changeThreshold;
	}

	public virtual bool ShouldChangeInstant()
	{
		return transform.localPosition.x <= leftChangePoint.x || transform.localPosition.x >= rightChangePoint.x;
	}

	public bool CurrentTargetIncrements(Vector2 target)
	{
		return target == leftChangePoint;
	}

	public virtual Vector2 GetChangeTarget()
	{
		// A negative x delta targets the left point; zero or positive targets the right.
		return lastDelta.x < 0  ? leftChangePoint : rightChangePoint;
	}

	public virtual void SetChangeTarget(Vector2 target)
	{
		// Writing target.x into lastDelta means a later GetChangeTarget chooses by the sign of the
		// target's own x.
		lastDelta.x = target.x;
		currentChangePoint = target;
	}

	public virtual void SetToChangeTarget()
	{
		// Jumps to the point opposite the current target.
		transform.localPosition = currentChangePoint == leftChangePoint ? rightChangePoint : leftChangePoint;
	}

	public virtual void SetIndex(int newIndex)
	{
		currentIndex = newIndex;
	}

	/// <summary>
	/// Both change points follow the origin's y, and Reset then snaps the page to the new origin.
	/// </summary>
	public void SetOriginalPosition(Vector2 position)
	{
		originPosition = position;
		leftChangePoint.y = originPosition.y;
		rightChangePoint.y = originPosition.y;

		Reset();
	}

	public virtual void Reset()
	{
		isChanging = false;
		transform.localPosition = originPosition;
	}
}
