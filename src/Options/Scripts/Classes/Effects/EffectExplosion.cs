/*
 * Drives a set of particle systems alongside the base Effect lifecycle: they start once the base
 * delay ends, follow the game time scale on every update, and stop when the effect goes back to
 * the pool.
 */
using System.Collections;
using UnityEngine;

public class EffectExplosion : Effect
{
	[SerializeField]
	[Header("Particle System")]
	private ParticleSystem[] particleSystems = new ParticleSystem[3];

	protected override void DoUpdate(float dt, float timeScale)
	{
		base.DoUpdate(dt, timeScale);
		for (int i = 0; i < particleSystems.Length; i++)
		{
			particleSystems[i].playbackSpeed = timeScale;
		}
	}

	protected override IEnumerator DoWaitForDelay(float delay)
	{
		yield return StartCoroutine(base.DoWaitForDelay(delay));
		int i = 0;
		while (i < particleSystems.Length)
		{
			particleSystems[i].Play();
			i++;
		}
	}

	protected override void OnPostPoolReturned()
	{
		base.OnPostPoolReturned();
		for (int i = 0; i < particleSystems.Length; i++)
		{
			particleSystems[i].Stop();
		}
	}
}
