/*
 * Plays short sprite animations, one per matching Spine clip start, from a fixed set of reusable
 * elements. Each time the chosen clip starts, the first idle element is shown with its time
 * zeroed; if all are busy, that start is ignored. Update moves every visible element by
 * game-scaled time along curves for position, rotation and scale, and hides it once its time
 * passes duration. All elements are reset at start, on disable and on level restarts.
 */
using System;
using UnityEngine;

public class EffectFeedback : MonoBehaviour
{
	[Serializable]
	private class Element
	{
		[SerializeField]
		private Transform spriteTransform;

		private float _time;

		/// <summary>
		/// An element counts as animating exactly while its sprite object is active, so visibility
		/// doubles as the busy flag.
		/// </summary>
		public bool IsAnimating => spriteTransform.gameObject.activeSelf;

		public float Time => _time;

		public void AddTime(float delta)
		{
			_time += delta;
		}

		public void Set(float x, float y, float rotation, float scale)
		{
			spriteTransform.localPosition = new Vector3(x, y, 0f);
			// The local position is applied first; the resulting world position is then replaced
			// by what LevelUtility.GetTargetLevelPosition returns for it.
			spriteTransform.position = LevelUtility.GetTargetLevelPosition(spriteTransform.position);
			spriteTransform.localRotation = Quaternion.AngleAxis(rotation, new Vector3(0f, 0f, 1f));
			spriteTransform.localScale = new Vector3(scale, scale, scale);
		}

		public void Reset()
		{
			spriteTransform.gameObject.SetActive(value: false);
			_time = 0f;
		}

		public void SetVisibility(bool visible)
		{
			// Showing first resets the time to zero. Hiding only deactivates and keeps the time,
			// which the next show zeroes.
			if (visible)
			{
				Reset();
			}
			spriteTransform.gameObject.SetActive(visible);
		}
	}

	[SerializeField]
	[Header("Spine")]
	private SpineAnimationController controller;

	[SerializeField]
	[Header("Elements")]
	private Element[] elements = new Element[0];

	[Header("Activation")]
	[SerializeField]
	private string clipname = string.Empty;

	[Header("Animation")]
	[SerializeField]
	private float duration = 1f;

	[SerializeField]
	private AnimationCurve positionCurve = new AnimationCurve();

	[SerializeField]
	private float xMultiplier = 1f;

	[SerializeField]
	private AnimationCurve rotationCurve = new AnimationCurve();

	[SerializeField]
	private AnimationCurve scaleCurve = new AnimationCurve();

	private void Start()
	{
		controller.onAnimationStarted = (Action<string>)Delegate.Combine(controller.onAnimationStarted, new Action<string>(OnAnimationStarted));
		if ((bool)MonoSingleton<LevelController>.Instance)
		{
			MonoSingleton<LevelController>.Instance.onLevelRestarted = (Action)Delegate.Combine(MonoSingleton<LevelController>.Instance.onLevelRestarted, new Action(OnLevelRestarted));
			MonoSingleton<LevelController>.Instance.onLevelRestartedFrom = (Action<int>)Delegate.Combine(MonoSingleton<LevelController>.Instance.onLevelRestartedFrom, new Action<int>(OnLevelRestartedFrom));
		}
		Reset();
	}

	private void OnDisable()
	{
		Reset();
	}

	private void OnDestroy()
	{
		if (controller != null)
		{
			controller.onAnimationStarted = (Action<string>)Delegate.Remove(controller.onAnimationStarted, new Action<string>(OnAnimationStarted));
		}
		if ((bool)MonoSingleton<LevelController>.Instance)
		{
			MonoSingleton<LevelController>.Instance.onLevelRestarted = (Action)Delegate.Remove(MonoSingleton<LevelController>.Instance.onLevelRestarted, new Action(OnLevelRestarted));
			MonoSingleton<LevelController>.Instance.onLevelRestartedFrom = (Action<int>)Delegate.Remove(MonoSingleton<LevelController>.Instance.onLevelRestartedFrom, new Action<int>(OnLevelRestartedFrom));
		}
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime * GameTime.TimeScale;
		for (int i = 0; i < elements.Length; i++)
		{
			Element element = elements[i];
			if (!element.IsAnimating)
			{
				continue;
			}
			element.AddTime(deltaTime);
			// Example: duration 1, xMultiplier 2 and time 0.5 give progress 0.5 and x 1; past
			// duration, progress stays clamped at 1 for the final pose.
			float progress = Mathf.Clamp01(element.Time / duration);
			float x = progress * xMultiplier;
			float y = positionCurve.Evaluate(progress);
			float rotation = rotationCurve.Evaluate(progress);
			float scale = scaleCurve.Evaluate(progress);
			element.Set(x, y, rotation, scale);
			// The element still gets its final pose this frame before it is hidden.
			if (element.Time > duration)
			{
				element.SetVisibility(visible: false);
			}
		}
	}

	private void OnAnimationStarted(string clipname)
	{
		if (!this.clipname.Equals(clipname))
		{
			return;
		}
		for (int i = 0; i < elements.Length; i++)
		{
			Element element = elements[i];
			if (!element.IsAnimating)
			{
				element.SetVisibility(visible: true);
				break;
			}
		}
	}

	private void OnLevelRestartedFrom(int index)
	{
		Reset();
	}

	private void OnLevelRestarted()
	{
		Reset();
	}

	private void Reset()
	{
		for (int i = 0; i < elements.Length; i++)
		{
			elements[i].Reset();
		}
	}
}
