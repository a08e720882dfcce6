// Stand-in for GoKit's GoTweenConfig: the properties to tween and the tween's options.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unlike GoKit's config, this stub has no setIterations; iterations and loopType change only
/// through their public fields.
/// </summary>
public class GoTweenConfig
{
	public List<AbstractTweenProperty> tweenProperties = new List<AbstractTweenProperty>();
	public int iterations = 1;
	public GoLoopType loopType;
	public GoEaseType easeType;
	public float delay;

	public GoTweenConfig addTweenProperty(AbstractTweenProperty tweenProp)
	{
		tweenProperties.Add(tweenProp);
		return this;
	}

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		return addTweenProperty(new PositionTweenProperty(endValue, isRelative, true));
	}

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return addTweenProperty(new ScaleTweenProperty(endValue, isRelative));
	}

	public GoTweenConfig scale(float endValue, bool isRelative = false)
	{
		return scale(new Vector3(endValue, endValue, endValue), isRelative);
	}

	public GoTweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}
}
