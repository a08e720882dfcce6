// Stand-in for GoKit's Go: the tween manager. A hidden, DontDestroyOnLoad "GoKit" object created on first use advances
// the running tweens by Time.deltaTime every frame.
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
	static Go _instance;
	readonly List<AbstractGoTween> _tweens = new List<AbstractGoTween>();

	static Go instance {
		get {
			if (_instance == null) {
				var host = new GameObject("GoKit");
				host.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(host);
				_instance = host.AddComponent<Go>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// All tweens advance in Update by Time.deltaTime, whereas GoKit also runs them in LateUpdate,
	/// FixedUpdate or unscaled time per their update type.
	/// </summary>
	void Update()
	{
		foreach (AbstractGoTween tween in _tweens.ToArray()) {
			if (!_tweens.Contains(tween)) continue;
			if (!tween.isValid()) {
				_tweens.Remove(tween);
			} else if (tween.update(Time.deltaTime)) {
				_tweens.Remove(tween);
				if (tween.onComplete != null) tween.onComplete(tween);
			}
		}
	}

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		var tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	public static void addTween(AbstractGoTween tween)
	{
		List<AbstractGoTween> tweens = instance._tweens;
		if (!tweens.Contains(tween)) tweens.Add(tween);
	}

	public static bool removeTween(AbstractGoTween tween)
	{
		return _instance != null && _instance._tweens.Remove(tween);
	}

	public static void killAllTweensWithTarget(object target)
	{
		if (_instance != null) _instance._tweens.RemoveAll(t => t is GoTween g && Equals(g.target, target));
	}
}
