// Stand-in for GoKit's ease types, with the standard (Penner) easing curves on a 0..1 progress.
using System;

/// <summary>
/// Only these thirteen ease types exist in this stub; GoKit's own enum also has further families
/// such as expo, elastic and back.
/// </summary>
public enum GoEaseType
{
	Linear,
	SineIn,
	SineOut,
	SineInOut,
	QuadIn,
	QuadOut,
	QuadInOut,
	CubicIn,
	CubicOut,
	CubicInOut,
	BounceIn,
	BounceOut,
	BounceInOut
}

public static class GoEase
{
	public static float evaluate(GoEaseType type, float t)
	{
		switch (type) {
			case GoEaseType.SineIn: return 1 - (float)Math.Cos(t * Math.PI / 2);
			case GoEaseType.SineOut: return (float)Math.Sin(t * Math.PI / 2);
			case GoEaseType.SineInOut: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
			case GoEaseType.QuadIn: return t * t;
			case GoEaseType.QuadOut: return -t * (t - 2);
			case GoEaseType.QuadInOut: return t < 0.5f ? 2 * t * t : -2 * t * t + 4 * t - 1;
			case GoEaseType.CubicIn: return t * t * t;
			case GoEaseType.CubicOut: return (t - 1) * (t - 1) * (t - 1) + 1;
			case GoEaseType.CubicInOut: return t < 0.5f ? 4 * t * t * t : 4 * (t - 1) * (t - 1) * (t - 1) + 1;
			case GoEaseType.BounceIn: return 1 - BounceOut(1 - t);
			case GoEaseType.BounceOut: return BounceOut(t);
			case GoEaseType.BounceInOut: return t < 0.5f ? (1 - BounceOut(1 - 2 * t)) / 2 : (1 + BounceOut(2 * t - 1)) / 2;
			default: return t;
		}
	}

	static float BounceOut(float t)
	{
		if (t < 1 / 2.75f) return 7.5625f * t * t;
		if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
