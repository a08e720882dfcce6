/*
 * Plays a translate and/or scale tween on a target transform, either once or looping. The tween
 * starts after a delay that grows as the target gets closer to x = 0. Go resets time, computes the
 * delay and snaps the target to its start pose. Update then advances time, scaled by
 * GameTime.TimeScale and duration, and it pauses while the loading screen object is active. A run
 * that does not loop stops at time 1 and can disable the component.
 */
using UnityEngine;
public class EnvironmentEffect : MonoBehaviour
{
	[Header("Target")]
	[SerializeField]
	private Transform target;
	[SerializeField]
	private bool isLoopable;
	[SerializeField]
	private bool disableOnComplete;
	[SerializeField]
	[Header("Options")] private bool playOnAwake = true;
	[SerializeField]
	private float duration = 1f;
	[SerializeField]
	[Header("Delay")] private float delayConstant = 0.5f;
	[SerializeField]
	private float delayPerX = 0.1f;
	[Header("Translate")]
	[SerializeField]
	private bool useTranslate;
	[SerializeField]
	private bool useTranslateXSign;
	[SerializeField]
	private Vector2 translateFrom = Vector2.zero;
	[SerializeField]
	private Vector2 translateTo = Vector2.zero;
	[SerializeField]
	private AnimationCurve translateCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	[SerializeField]
	[Header("Scale")] private bool useScale;
	[SerializeField]
	private Vector3 scaleFrom = Vector3.one;
	[SerializeField]
	private Vector3 scaleTo = Vector3.one;
	[SerializeField]
	private AnimationCurve scaleCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	private float time;
	private float delay;
	private bool isPlaying;
	private LoadingScreenPlay loadingScreen;
	private void Awake()
	{
		loadingScreen = LoadingScreenPlay.Instance;
	}
	private void Start()
	{
		// With disableOnComplete set, the component starts disabled, though Go turns it back on
		// when playOnAwake calls it.
		base.enabled = !disableOnComplete;
		if (playOnAwake)
		{
			Go();
		}
	}
	private void Update()
	{
		if (!isPlaying || (loadingScreen != null && loadingScreen.gameObject.activeSelf))
		{
			return;
		}
		delay -= Time.deltaTime * GameTime.TimeScale;
		if (delay > 0f)
		{
			return;
		}
		// This is normalized progress: with a duration of 2, each second of scaled time adds 0.5.
		time += Time.deltaTime * GameTime.TimeScale * (1f / duration);
		if (isLoopable)
		{
			time = Mathf.Repeat(time, 1f);
		}
		else
		{
			time = Mathf.Clamp01(time);
		}
		if (useTranslate)
		{
			target.localPosition = GetTranslateFrom() + (translateTo - GetTranslateFrom()) * translateCurve.Evaluate(time);
		}
		if (useScale)
		{
			target.localScale = scaleFrom + (scaleTo - scaleFrom) * scaleCurve.Evaluate(time);
		}
		// The exact comparison works because Clamp01 returns exactly 1 once time passes it.
		if (!isLoopable && time == 1f)
		{
			isPlaying = false;
			if (disableOnComplete)
			{
				base.enabled = false;
			}
		}
	}
	private Vector2 GetTranslateFrom()
	{
		if (!useTranslateXSign)
		{
			return translateFrom;
		}
		Vector2 result = translateFrom;
		// Flips the x of the start offset for objects left of the world origin, so effects on the
		// two sides move as mirror images.
		if (base.transform.position.x < 0f)
		{
			result.x = 0f - result.x;
		}
		return result;
	}
	public void Go()
	{
		time = 0f;
		// With the default values and the target at x = ±15, the delay is 0.5 + (20 − 15) × 0.1 =
		// 1 s. Beyond |x| = 20 the distance term becomes negative.
		delay = delayConstant + (20f - Mathf.Abs(target.position.x)) * delayPerX;
		if (useTranslate)
		{
			target.localPosition = GetTranslateFrom();
		}
		if (useScale)
		{
			target.localScale = scaleFrom;
		}
		isPlaying = true;
		base.enabled = true;
	}
}
