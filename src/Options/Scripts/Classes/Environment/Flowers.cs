/*
 * Flower patch that puts particles on AI units walking through its trigger. Start makes 16
 * FlowerParticles children. An entering AI unit gets the first instance whose particles have died,
 * and leaving clears the instance following it. Level restarts force-clear every instance, and
 * game play-state changes are passed on to all of them.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class Flowers : MonoBehaviour
{
	[SerializeField]
	[Header("Prefab")]
	private FlowerParticles effectPrefab;

	private FlowerParticles[] objects = new FlowerParticles[0];

	private void Awake()
	{
		LevelController instance = MonoSingleton<LevelController>.Instance;
		if (instance != null)
		{
			// Registers only when a LevelController exists; OnDestroy checks again before
			// unregistering.
			instance.onLevelRestarted = (Action)Delegate.Combine(instance.onLevelRestarted, new Action(OnLevelRestarted));
		}
		GameTime.onPlayStateChanged = (Action<EPlayState>)Delegate.Combine(GameTime.onPlayStateChanged, new Action<EPlayState>(OnPlayStateChanged));
	}

	private void Start()
	{
		objects = new FlowerParticles[16];
		for (int i = 0; i < objects.Length; i++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(effectPrefab.gameObject);
			gameObject.transform.parent = base.transform;
			objects[i] = gameObject.GetComponent<FlowerParticles>();
		}
	}

	private void OnDestroy()
	{
		if ((bool)MonoSingleton<LevelController>.Instance)
		{
			MonoSingleton<LevelController>.Instance.onLevelRestarted = (Action)Delegate.Remove(MonoSingleton<LevelController>.Instance.onLevelRestarted, new Action(OnLevelRestarted));
		}
		GameTime.onPlayStateChanged = (Action<EPlayState>)Delegate.Remove(GameTime.onPlayStateChanged, new Action<EPlayState>(OnPlayStateChanged));
	}

	private FlowerParticles GetAvailable()
	{
		for (int i = 0; i < objects.Length; i++)
		{
			FlowerParticles flowerParticles = objects[i];
			if (!flowerParticles.IsAlive)
			{
				flowerParticles.gameObject.SetActive(value: true);
				return flowerParticles;
			}
		}
		// Null when all 16 instances still have live particles; the entering unit then gets none.
		return null;
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		UnitController componentInParent = other.gameObject.GetComponentInParent<UnitController>();
		// Only units with AiControls get particles; each trigger entry of such a unit takes one
		// free instance.
		if (componentInParent != null && componentInParent.Controls as AiControls != null)
		{
			FlowerParticles available = GetAvailable();
			if (available != null)
			{
				available.SetTarget(componentInParent);
			}
		}
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		UnitController componentInParent = other.gameObject.GetComponentInParent<UnitController>();
		if (!(componentInParent != null))
		{
			return;
		}
		// Clears only the first instance following this unit.
		for (int i = 0; i < objects.Length; i++)
		{
			FlowerParticles flowerParticles = objects[i];
			if (flowerParticles.IsTarget(componentInParent))
			{
				flowerParticles.Clear(isForced: false);
				break;
			}
		}
	}

	private void OnLevelRestarted()
	{
		for (int i = 0; i < objects.Length; i++)
		{
			// A forced clear deactivates at once instead of waiting for the particles to fade.
			objects[i].Clear(isForced: true);
		}
	}

	private void OnPlayStateChanged(EPlayState state)
	{
		for (int i = 0; i < objects.Length; i++)
		{
			objects[i].SetPlayState(state);
		}
	}
}
