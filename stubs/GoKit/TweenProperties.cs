// Stand-in for GoKit's tween properties on a Transform target: position / localPosition and scale, absolute or relative.
using UnityEngine;

public abstract class AbstractTweenProperty
{
	public abstract void prepare(object target);
	public abstract void tick(object target, float easedProgress);
}

public abstract class Vector3TweenProperty : AbstractTweenProperty
{
	protected readonly Vector3 endValue;
	protected readonly bool isRelative;
	Vector3 start, end;

	protected Vector3TweenProperty(Vector3 endValue, bool isRelative)
	{
		this.endValue = endValue;
		this.isRelative = isRelative;
	}

	protected abstract Vector3 get(Transform target);
	protected abstract void set(Transform target, Vector3 value);

	public override void prepare(object target)
	{
		start = get((Transform)target);
		end = isRelative ? start + endValue : endValue;
	}

	public override void tick(object target, float easedProgress)
	{
		set((Transform)target, start + (end - start) * easedProgress);
	}
}

public class PositionTweenProperty : Vector3TweenProperty
{
	readonly bool useLocalPosition;

	public PositionTweenProperty(Vector3 endValue, bool isRelative = false, bool useLocalPosition = false) : base(endValue, isRelative)
	{
		this.useLocalPosition = useLocalPosition;
	}

	protected override Vector3 get(Transform target) { return useLocalPosition ? target.localPosition : target.position; }

	protected override void set(Transform target, Vector3 value)
	{
		if (useLocalPosition) target.localPosition = value;
		else target.position = value;
	}
}

public class ScaleTweenProperty : Vector3TweenProperty
{
	public ScaleTweenProperty(Vector3 endValue, bool isRelative = false) : base(endValue, isRelative) { }

	protected override Vector3 get(Transform target) { return target.localScale; }
	protected override void set(Transform target, Vector3 value) { target.localScale = value; }
}
