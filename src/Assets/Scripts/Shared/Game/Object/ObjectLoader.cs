/*
 * Base class for loaders that group spawned objects under per-layer child transforms and pass play
 * state and time scale to every IPausable component below them. A layer transform is created the
 * first time its id is requested and stays cached until Clear destroys it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectLoader : MonoBehaviour
{
	protected Dictionary<int, Transform> layerTransforms = new Dictionary<int, Transform>(8);

	[SerializeField, HideInInspector]
	private EPlayState _playState = EPlayState.Stop;

	[SerializeField, HideInInspector]
	private float _timeScale = 1.0f;

	protected EPlayState PlayState
	{
		get
		{
			return _playState;
		}
	}
	protected float TimeScale
	{
		get
		{
			return _timeScale;
		}
	}

	/// <summary>
	/// Example: layerId 3 creates a child named "Layer #3" at the loader's origin, and later calls
	/// return that cached transform.
	/// </summary>
	protected Transform GetTransform(int layerId)
	{
		Transform layerTransform = null;
		if (!layerTransforms.TryGetValue(layerId, out layerTransform))
		{
			GameObject go = new GameObject("Layer #" + layerId);
			layerTransform = go.transform;
			layerTransform.parent = transform;
			layerTransform.localPosition = Vector3.zero;
			layerTransform.localRotation = Quaternion.identity;

			layerTransforms.Add(layerId, layerTransform);
		}

		return layerTransform;
	}

	public virtual void SetPlayState(EPlayState state)
	{
		_playState = state;

		// GetComponentsInChildren is called without includeInactive, so only active components are
		// found, and each one receives ELocked.None.
		Component[] children = transform.GetComponentsInChildren(typeof(IPausable));
		for (int i = 0; i < children.Length; i++)
		{
			((IPausable)children[i]).SetPlayState(state, ELocked.None);
		}
	}
	public void SetTimeScale(float value)
	{
		_timeScale = value;

		Component[] children = transform.GetComponentsInChildren(typeof(IPausable));
		for (int i = 0; i < children.Length; i++)
		{
			((IPausable)children[i]).SetTimeScale(value);
		}
	}

	private void DestroyChildren(Transform parent)
	{
		for (int i = parent.childCount - 1; i >= 0; i--)
		{
			Destroy(parent.GetChild(i).gameObject);
		}
	}
	/// <summary>
	/// Only layer objects are destroyed; other children of the loader stay in place.
	/// </summary>
	public virtual void Clear()
	{
		foreach (var item in layerTransforms.Values)
		{
			if (item != null)
			{
				Destroy(item.gameObject);
			}
		}
		layerTransforms.Clear();
	}
}
