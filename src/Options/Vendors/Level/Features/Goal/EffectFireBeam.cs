/*
 * Plays a beam sprite stretch whenever a chosen Spine clip starts on the controller. Update
 * advances game-scaled time and widens the sprite along X by scaleCurve between the scale-up
 * times. It holds the last width until scaleDownStartTime, then plays the curve backwards until
 * scaleDownFinishedTime, when Reset hides the sprite and stops. Y and Z keep the scale the object
 * had in Awake.
 */
using System;
using UnityEngine;

public class EffectFireBeam : MonoBehaviour
{
	[SerializeField]
	private string clipName = string.Empty;

	[SerializeField]
	[Header("Controller")]
	private SpineAnimationController controller;

	[SerializeField]
	[Header("Scale Times")]
	private float scaleUpStartTime;

	[SerializeField]
	private float scaleUpFinishedTime = 0.25f;

	[SerializeField]
	private float scaleDownStartTime = 0.5f;

	[SerializeField]
	private float scaleDownFinishedTime = 0.5f;

	[SerializeField]
	[Header("Scale Curve")]
	private AnimationCurve scaleCurve = new AnimationCurve();

	[SerializeField]
	private float scaleCurveMultiplier = 1f;

	[SerializeField]
	[Header("Move")]
	private bool useMovePosition;

	[SerializeField]
	private AnimationCurve moveCurve = new AnimationCurve();

	[SerializeField]
	private Vector2 minPosition = Vector2.zero;

	[SerializeField]
	private Vector2 maxPosition = Vector2.zero;

	private bool isAnimating;

	private bool isScalingUp = true;

	private float time;

	private Vector3 initialScale = Vector3.one;

	private SpriteRenderer spriteRenderer;

	private Transform myTransform;

	private void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		myTransform = GetComponent<Transform>();
		initialScale = myTransform.localScale;
		controller.onAnimationStarted = (Action<string>)Delegate.Combine(controller.onAnimationStarted, new Action<string>(OnAnimationStarted));
		// Starts hidden and idle until the clip fires.
		Reset();
	}

	private void OnDestroy()
	{
		if (controller != null)
		{
			controller.onAnimationStarted = (Action<string>)Delegate.Remove(controller.onAnimationStarted, new Action<string>(OnAnimationStarted));
		}
	}

	private void Update()
	{
		if (!isAnimating)
		{
			return;
		}
		time += Time.deltaTime * GameTime.TimeScale;
		if (isScalingUp)
		{
			if (time < scaleUpStartTime)
			{
				return;
			}
			float duration = scaleUpFinishedTime - scaleUpStartTime;
			// Example: with start 0 and finish 0.25, time 0.1 gives progress 0.4, so the X scale
			// is scaleCurve at 0.4 times scaleCurveMultiplier.
			float progress = (time - scaleUpStartTime) / duration;
			float scaleX = scaleCurve.Evaluate(progress) * scaleCurveMultiplier;
			myTransform.localScale = new Vector3(scaleX, initialScale.y, initialScale.z);
			if (!spriteRenderer.enabled)
			{
				spriteRenderer.enabled = true;
			}
			// Switches to the scale-down phase on the first frame at or past scaleUpFinishedTime.
			isScalingUp = time < scaleUpFinishedTime;
		}
		else
		{
			if (time < scaleDownStartTime)
			{
				return;
			}
			float duration = scaleDownFinishedTime - scaleDownStartTime;
			// Progress runs from 1 back to 0, reusing the scale-up curve in reverse.
			float progress = 1f - (time - scaleDownStartTime) / duration;
			float scaleX = scaleCurve.Evaluate(progress) * scaleCurveMultiplier;
			myTransform.localScale = new Vector3(scaleX, initialScale.y, initialScale.z);
			if (time > scaleDownFinishedTime)
			{
				Reset();
			}
		}
		if (useMovePosition)
		{
			// Position follows moveCurve over the whole run, with time taken as a fraction of
			// scaleDownFinishedTime; frames that returned early above leave the position
			// unchanged.
			myTransform.localPosition = minPosition + (maxPosition - minPosition) * moveCurve.Evaluate(time / scaleDownFinishedTime);
		}
	}

	private void OnAnimationStarted(string clipName)
	{
		if (clipName.Equals(this.clipName))
		{
			Reset();
			isAnimating = true;
		}
	}

	private void Reset()
	{
		spriteRenderer.enabled = false;
		isAnimating = false;
		isScalingUp = true;
		time = 0f;
	}
}
