/*
 * A ScrollRect that can glide to a normalized horizontal position. SetTarget turns on easing,
 * which runs in LateUpdate after the base update. A user drag cancels it, and ResetTarget turns it
 * off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIHorizontalScrollRect : ScrollRect
{
	public float targetSpeed = 20;
	
	private bool _isDragging;
	public bool IsDragging {
		get { return _isDragging; }
	}

	private bool isUsingTarget;

	private float target;
	
	protected override void LateUpdate()
	{
		base.LateUpdate();
		
		// Each frame covers deltaTime * targetSpeed of the remaining gap, about 0.33 at 60 fps
		// with speed 20. Lerp clamps values of 1 or more to a snap, and easing stays on until a
		// drag or ResetTarget.
		if(isUsingTarget)
			horizontalNormalizedPosition = Mathf.Lerp(horizontalNormalizedPosition, target, Time.deltaTime * targetSpeed);
	}
	
	public override void OnBeginDrag(PointerEventData eventData)
	{
		base.OnBeginDrag(eventData);
		_isDragging = true;
		isUsingTarget = false;
	}
	
	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);
		_isDragging = false;
	}
	
	public void SetTarget(float normalized)
	{
		isUsingTarget = true;
		target = normalized;
	}
	
	public void ResetTarget()
	{
		isUsingTarget = false;
		target = 0;
	}
}
