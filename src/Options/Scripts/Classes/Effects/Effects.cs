/*
 * Singleton registry that maps each effect type to a configured prefab and object pool. Preload
 * builds the pool for a type once: synchronously with the configured preload count, or
 * asynchronously with a count the caller gives. Get then takes instances from that pool. Lookups
 * scan the elements in order, so for a duplicated type the first entry wins.
 */
using System.Collections;
using UnityEngine;

public class Effects : MonoSingleton<Effects>
{
	[System.Serializable]
	private struct Element
	{
		public EEffectType type;

		[PAAsset]
		public int deathAssetId;

		public int preloadCount;

		public float unitDeathDelay;

		public int poolId;
	}

	[SerializeField]
	[Header("Effects")]
	private Element[] elements = new Element[0];

	public IEnumerator Preload(EEffectType type)
	{
		if (TryGetElement(type, out var element))
		{
			int poolId = GetPoolId(type);
			if (!Pool.Has(poolId))
			{
				Object assetObj = AssetLoader.Get(DataStorage.Assets.Get(element.deathAssetId));
				GameObject obj = assetObj as GameObject;
				MonoPoolable component = obj.GetComponent<MonoPoolable>();
				// Assigns the element's pool id to the prefab component before the pool is built
				// from it; Get and Has query the same id.
				component.SetHashCode(poolId);
				Pool.Create(component, element.preloadCount);
				yield return null;
			}
		}
	}

	public IEnumerator Preload(EEffectType type, int count)
	{
		if (TryGetElement(type, out var element))
		{
			int poolId = GetPoolId(type);
			if (!Pool.Has(poolId))
			{
				Data.Asset asset = DataStorage.Assets.Get(element.deathAssetId);
				AsyncAssetRequest request = AssetLoader.GetAsync(asset);
				// Polls the asynchronous load once per frame until it is done.
				while (!request.IsDone())
				{
					yield return null;
				}
				GameObject obj = request.Object as GameObject;
				MonoPoolable component = obj.GetComponent<MonoPoolable>();
				component.SetHashCode(poolId);
				Pool.Create(component, count);
				yield return null;
			}
		}
	}

	public Effect Get(EEffectType type)
	{
		return Pool.Get(GetPoolId(type)) as Effect;
	}

	public bool Has(EEffectType type)
	{
		return Pool.Has(GetPoolId(type));
	}

	public float GetDelayTime(EEffectType type)
	{
		if (TryGetElement(type, out var element))
		{
			return element.unitDeathDelay;
		}
		return 0f;
	}

	private int GetPoolId(EEffectType type)
	{
		for (int i = 0; i < elements.Length; i++)
		{
			Element element = elements[i];
			if (element.type == type)
			{
				return element.poolId;
			}
		}
		// Returned when no element has this type.
		return -1;
	}

	private bool TryGetElement(EEffectType type, out Element element)
	{
		for (int i = 0; i < elements.Length; i++)
		{
			Element candidate = elements[i];
			if (candidate.type == type)
			{
				element = candidate;
				return true;
			}
		}
		element = default(Element);
		return false;
	}
}
