/*
 * Builds a level's environment from its prop layers and tears it down again. Setup clears the
 * previous props, keeps the layers that LayerUtility reports as available, and instantiates each
 * prop's prefab under its layer's transform. Each prop gets an EnvironmentItem that applies the
 * saved placement. All instantiation happens in one frame. Clear unloads every prop atlas in
 * DataStorage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Data;

public class EnvironmentLoader : ObjectLoader 
{
	/// <summary>
	/// Starts true, so LevelController's wait loop blocks until the first Setup has run.
	/// </summary>
	[SerializeField, HideInInspector] private bool 	_isLoading = true;
	public bool IsLoading {
		get { return _isLoading; }
	}

	public IEnumerator Setup(LayerInformation information, Layer<Prop>[] layers)
	{
		Clear();
		_isLoading = true;
		Layer<Prop>[] available = LayerUtility.GetAvailableLayers(layers, information);
		for (int i = 0; i < available.Length; i++)
		{
			Layer<Prop> layer = available[i];
			for (int x = 0; x < layer.Objects.Length; x++)
			{
				CreateAsset(layer.Id, layer.Objects[x]);
			}
		}
		// Cleared before the single yield, since all props were created at once above.
		_isLoading = false;
		yield return null;
	}

	private void CreateAsset(int layerId, Prop prop)
	{
		PropAtlas atlas = DataStorage.Props.GetAtlas(prop.AtlasId); 
		if (atlas == null)
		{
			Debug.LogWarning("Failed to find atlas with id <" + prop.AtlasId + ">");
			return;
		}
		// Atlases are loaded on first use and stay loaded until Clear.
		if (!atlas.IsLoaded)
		{
			atlas.Load();
		}
		PropAsset asset = atlas.Get(prop.PropId);
		// A prop whose atlas, asset or prefab cannot be found is logged and skipped, and the rest
		// of the layer still loads.
		if (asset == null)
		{
			Debug.LogWarning("Failed to find asset for prop with id <" + prop.AtlasId + ", " + prop.PropId + ">");
			return;
		}
		
		GameObject prefab = atlas.GetPrefab(asset.PrefabIndex);
		if (prefab == null)
		{
			Debug.LogWarning("Failed to find atlas prefab in atlas with index <" + asset.PrefabIndex + ">");
			return;
		}
		GameObject go = Instantiate(prefab) as GameObject;
		// Resetting the name removes the "(Clone)" suffix that Instantiate adds.
		go.name = prefab.name;
		
		Transform parent = GetTransform(layerId);
		// Props of a layer that has no transform fall back to the loader's own parent.
		go.transform.parent = parent != null ? parent : transform.parent;
		EnvironmentItem ei = go.AddComponent<EnvironmentItem>();
		ei.Set(prop, asset);
	}
	
	public override void Clear()
	{
		base.Clear();
		for (int i = 0; i < DataStorage.Props.Count; i++)
		{
			// Unloads every atlas by index, including ones this level never loaded.
			DataStorage.Props.GetAtlasAt(i).Unload();
		}
	}
}
