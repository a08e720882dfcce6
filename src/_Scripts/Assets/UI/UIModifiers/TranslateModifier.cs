/*
 * Moves the GameObject between two positions along a curve each time the UIModifier base calls
 * DoAnimation with a normalized time. The one useWorldPosition flag picks both the position that
 * is read and the one that is written, so the two are always in the same space. Axes whose flag is
 * off are copied through unchanged.
 */
using UnityEngine;
public class TranslateModifier : UIModifier
{
	[Header("Position")]
	[SerializeField]
	private Vector3 from = Vector3.zero;
	[SerializeField]
	private Vector3 to = Vector3.zero;
	[SerializeField]
	[Header("Options")] private bool useXPosition = true;
	[SerializeField]
	private bool useYPosition = true;
	[SerializeField]
	private bool useZPosititon = true;
	[SerializeField]
	private bool useWorldPosition = true;
	[SerializeField]
	[Header("Animation")] private AnimationCurve curve = new AnimationCurve();
	public override void Reset(bool isReverse = false)
	{
		base.Reset(isReverse);
	}
	protected override void DoAnimation(float normalizedTime)
	{
		base.DoAnimation(normalizedTime);
		// With from (0,0,0), to (10,0,0) and a curve value of 0.3, the target is (3,0,0). Only the
		// enabled axes of that target are applied.
		Vector3 target = from + (to - from) * curve.Evaluate(normalizedTime);
		if (useWorldPosition)
		{
			SetPosition(GetPosition(base.transform.position, target));
		}
		else
		{
			SetPosition(GetPosition(base.transform.localPosition, target));
		}
	}
	private void SetPosition(Vector3 position)
	{
		if (useWorldPosition)
		{
			base.transform.position = position;
		}
		else
		{
			base.transform.localPosition = position;
		}
	}
	/// <summary>
	/// Starting from the current position keeps any value that other code set on a disabled axis.
	/// </summary>
	private Vector3 GetPosition(Vector3 current, Vector3 target)
	{
		if (useXPosition)
		{
			current.x = target.x;
		}
		if (useYPosition)
		{
			current.y = target.y;
		}
		if (useZPosititon)
		{
			current.z = target.z;
		}
		return current;
	}
}
