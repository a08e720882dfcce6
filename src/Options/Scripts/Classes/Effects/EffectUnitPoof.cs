/*
 * Besides the base return-to-pool wait, shrinks the target transform toward nothing after a delay
 * and then restores it to unit scale.
 */
using System.Collections;
using UnityEngine;

public class EffectUnitPoof : Effect
{
	[SerializeField]
	[Header("Target scale")]
	private float scaleDelay;

	[SerializeField]
	private float scaleSpeed = 3f;

	private Transform target;

	public override void SetTarget(Transform t, Vector3 offset, float scale, float delay)
	{
		base.SetTarget(t, offset, scale, delay);
		target = t;
	}

	protected override IEnumerator DoWaitReturnToPool()
	{
		StartCoroutine(DoScaleTarget());
		return base.DoWaitReturnToPool();
	}

	private IEnumerator DoScaleTarget()
	{
		yield return StartCoroutine(WaitForSecondsGameTime.Go(scaleDelay));
		float time = 0f;
		while (time < 1f)
		{
			// Progress grows by game-scaled time times scaleSpeed, so with scaleSpeed 3 the shrink
			// takes about a third of a second.
			time += GameTime.TimeScale * Time.deltaTime * scaleSpeed;
			float scale = 1f - time;
			target.localScale = new Vector3(scale, scale, scale);
			yield return null;
		}
		target.localScale = Vector3.one;
	}
}
