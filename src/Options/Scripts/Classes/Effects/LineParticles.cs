/*
 * Moves an end-point particle emitter to the positions it is given. Show switches emission on at a
 * position, AddSample only moves the emitter, and Hide switches emission off, which Awake also
 * does at start.
 */
using UnityEngine;

public class LineParticles : MonoBehaviour
{
	[SerializeField]
	[Header("Particle Systems")]
	private ParticleSystem particleEnd;

	private Transform transformEnd;

	private void Awake()
	{
		transformEnd = particleEnd.transform;
		Hide();
	}

	public void Show(Vector3 worldPosition)
	{
		particleEnd.enableEmission = true;
		transformEnd.position = worldPosition;
		particleEnd.Simulate(0.1f);
		particleEnd.Play();
		particleEnd.Clear();
	}

	public void AddSample(Vector3 worldPosition)
	{
		transformEnd.position = worldPosition;
	}

	public void Hide()
	{
		if (particleEnd != null)
		{
			particleEnd.enableEmission = false;
		}
	}
}
