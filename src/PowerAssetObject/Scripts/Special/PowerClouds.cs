/*
 * A singleton that slides two cloud halves shut or apart around power effects. Close and Open are
 * reference counted: only the first of overlapping Close calls tints the clouds and moves them in,
 * and only the Open that balances the last Close moves them out. Reset clears the count and the
 * tweens, and returns the clouds to their out positions if they start out.
 */
using UnityEngine;

public class PowerClouds : MonoSingleton<PowerClouds>
{
	[SerializeField]
	[Header("Options")]
	private bool startOut;

	[SerializeField]
	private Transform leftTransform;

	[SerializeField]
	private Transform rightTransform;

	[SerializeField]
	[Header("Clouds")]
	private SpriteRenderer[] renderers = new SpriteRenderer[0];

	[SerializeField]
	private Vector2 leftOutPosition = Vector2.zero;

	[SerializeField]
	private Vector2 rightOutPosition = Vector2.zero;

	[SerializeField]
	[Header("Transition")]
	private float inDuration = 1.0f;

	[SerializeField]
	private float inDelay;

	[SerializeField]
	private float outDuration = 1.0f;

	[SerializeField]
	private float outDelay = 0.5f;

	[SerializeField]
	private GoEaseType inEaseType;

	[SerializeField]
	private GoEaseType outEaseType;

	/// <summary>
	/// openCount holds the number of Close calls not yet balanced by Open.
	/// </summary>
	private int openCount;

	protected override void Awake()
	{
		base.Awake();

		// When startOut is set, the clouds begin off screen; otherwise they keep their scene
		// positions.
		if (startOut)
		{
			leftTransform.localPosition = leftOutPosition;
			rightTransform.localPosition = rightOutPosition;
		}
	}

	public void Open()
	{
		// With two overlapping Closes, the first Open brings the count to 1 and nothing moves; the
		// second brings it to 0 and starts the out tweens after outDelay.
		openCount--;

		if (openCount == 0)
		{
			GoTweenConfig tween = new GoTweenConfig();
			tween.setDelay(outDelay);
			tween.setEaseType(outEaseType);
			tween.localPosition(leftOutPosition);

			Go.killAllTweensWithTarget(leftTransform);
			Go.to(leftTransform, outDuration, tween);

			tween = new GoTweenConfig();
			tween.setDelay(outDelay);
			tween.setEaseType(outEaseType);
			tween.localPosition(rightOutPosition);

			Go.killAllTweensWithTarget(rightTransform);
			Go.to(rightTransform, outDuration, tween);
		}
	}

	public void Close(Color color)
	{
		openCount++;

		// Only the first Close recolours and moves the clouds, so the colour of a later
		// overlapping Close is ignored.
		if (openCount == 1)
		{
			SetColor(color);

			GoTweenConfig tween = new GoTweenConfig();
			tween.setDelay(inDelay);
			tween.setEaseType(inEaseType);
			// A local position of zero is the closed position for both halves.
			tween.localPosition(Vector2.zero);

			Go.killAllTweensWithTarget(leftTransform);
			Go.to(leftTransform, inDuration, tween);

			tween = new GoTweenConfig();
			tween.setDelay(inDelay);
			tween.setEaseType(inEaseType);
			tween.localPosition(Vector2.zero);

			Go.killAllTweensWithTarget(rightTransform);
			Go.to(rightTransform, inDuration, tween);
		}
	}

	private void SetColor(Color color)
	{
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].color = color;
		}
	}

	public void Reset()
	{
		// Zeroing the count means a later Open, without a Close first, makes the count -1, and the
		// clouds will not move.
		openCount = 0;
		Go.killAllTweensWithTarget(leftTransform);
		Go.killAllTweensWithTarget(rightTransform);

		if (startOut)
		{
			leftTransform.localPosition = leftOutPosition;
            rightTransform.localPosition = rightOutPosition;
		}
	}
}
