// Stand-in for GoKit's tweens: AbstractGoTween (delay, iterations, loop type, completion) and GoTween, which sets its
// target's properties each frame along the eased progress.
using System;
using System.Collections.Generic;

public enum GoLoopType
{
	RestartFromBeginning,
	PingPong
}

public abstract class AbstractGoTween
{
	public float duration;
	public float delay;
	public int iterations = 1;
	public GoLoopType loopType;
	public Action<AbstractGoTween> onComplete;

	protected float elapsed;
	protected int completedIterations;
	protected bool isReversed;
	bool started;

	protected abstract void onStart();
	protected abstract void apply(float progress);
	public virtual bool isValid() { return true; }

	// Advances the tween; true once every iteration is done (-1 iterations = forever).
	public bool update(float deltaTime)
	{
		if (!started) {
			delay -= deltaTime;
			if (delay > 0) return false;
			deltaTime = -delay;
			delay = 0;
			started = true;
			onStart();
		}
		elapsed += deltaTime;
		while (duration <= 0 || elapsed >= duration) {
			completedIterations++;
			if (iterations >= 0 && completedIterations >= iterations || duration <= 0) {
				apply(isReversed ? 0 : 1);
				return true;
			}
			elapsed -= duration;
			if (loopType == GoLoopType.PingPong) isReversed = !isReversed;
		}
		float t = elapsed / duration;
		apply(isReversed ? 1 - t : t);
		return false;
	}
}

public class GoTween : AbstractGoTween
{
	public object target;
	public GoEaseType easeType;
	readonly List<AbstractTweenProperty> properties;

	public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null)
	{
		this.target = target;
		this.duration = duration;
		delay = config.delay;
		iterations = config.iterations;
		loopType = config.loopType;
		easeType = config.easeType;
		properties = new List<AbstractTweenProperty>(config.tweenProperties);
		this.onComplete = onComplete;
	}

	public override bool isValid()
	{
		return !(target is UnityEngine.Object o) || o != null;
	}

	protected override void onStart()
	{
		foreach (AbstractTweenProperty property in properties) property.prepare(target);
	}

	protected override void apply(float progress)
	{
		float eased = GoEase.evaluate(easeType, progress);
		foreach (AbstractTweenProperty property in properties) property.tick(target, eased);
	}
}
