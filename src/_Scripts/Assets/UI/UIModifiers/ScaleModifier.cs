/*
 * Animates the GameObject's local scale between two vectors along a curve, using the normalized
 * time that the UIModifier base passes to DoAnimation. Axes whose flag is off keep their current
 * scale.
 */
using UnityEngine;
public class ScaleModifier : UIModifier
{
	[SerializeField]
	[Header("Scales")] private Vector3 from = Vector3.one;
	[SerializeField]
	private Vector3 to = Vector3.one;
	[SerializeField]
	[Header("Options")] private bool useXScale = true;
	[SerializeField]
	private bool useYScale = true;
	[SerializeField]
	private bool useZScale = true;
	[Header("Animation")]
	[SerializeField]
	private AnimationCurve curve = new AnimationCurve();
	protected override void DoAnimation(float normalizedTime)
	{
		base.DoAnimation(normalizedTime);
		// The curve value weights the from-to blend, and values outside 0–1 overshoot. For
		// example, from (1,1,1), to (2,2,2) and a curve value of 0.5 give (1.5,1.5,1.5).
		Vector3 target = from + (to - from) * curve.Evaluate(normalizedTime);
		base.transform.localScale = GetScale(base.transform.localScale, target);
	}
	private Vector3 GetScale(Vector3 current, Vector3 target)
	{
		if (useXScale)
		{
			current.x = target.x;
		}
		if (useYScale)
		{
			current.y = target.y;
		}
		if (useZScale)
		{
			current.z = target.z;
		}
		return current;
	}
}
