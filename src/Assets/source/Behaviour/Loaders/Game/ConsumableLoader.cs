/*
 * Keeps the list of consumables for the current level and runs their setup, post-setup, restart
 * and clear steps. Setup replaces the list with what DataStorage reports as available, and
 * SetupAdditional adds more by id. Each consumable's own Setup coroutine is awaited before the
 * next one starts. IsLoading stays true for the whole pass. PostSetup should run only after the
 * list is built, and Restart and Clear also reset the shared PowerClouds instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Data;

public class ConsumableLoader : ObjectLoader 
{
	private Consumable[] _consumables = new Consumable[0];
	public Consumable[] Consumables {
		get { return _consumables; }
	}
	public bool IsLoading {
		get; private set; 
	}
		
	public IEnumerator Setup()
	{
		IsLoading = true;
		// Replaces any earlier list outright, so call Clear first when reloading or the old
		// consumables are dropped without their Clear being run.
		_consumables = DataStorage.Consumables.GetAvailable(false);
		for (int i = 0; i < _consumables.Length; i++)
		{
			Consumable c = _consumables[i];
			yield return StartCoroutine(c.Setup(this));
		}
		yield return null;
		IsLoading = false;
	}
	
	public IEnumerator SetupAdditional(params int [] additional)
	{
		IsLoading = true;
		for (int x = 0; x < additional.Length; x++)
		{
			int consumableId = additional[x];
			// Ids already in the list are skipped, and this covers duplicates in the same call
			// too: for ids (4, 4), the first 4 is added, so Exists finds it on the second pass.
			if (Exists(consumableId))
			{
				continue;
			}
			Consumable c = DataStorage.Consumables.Get(consumableId);
			// Ids that DataStorage cannot resolve are skipped without a warning.
			if (c == null)
			{
				continue;
			}
			ArrayUtility.Add(ref _consumables, c);
			yield return StartCoroutine(c.Setup(this));
		}
		yield return null;
		IsLoading = false;
	}
	
	public IEnumerator PostSetup()
	{
		for (int i = 0; i < _consumables.Length; i++)
		{
			yield return StartCoroutine(_consumables[i].PostSetup(this));
		}
	}
	
	public bool Exists(int consumableId)
	{
		// Linear scan by Id, so the cost grows with the list length.
		for (int i = 0; i < _consumables.Length; i++)
		{
			if (_consumables[i].Id == consumableId)
			{
				return true;
			}
		}
		return false;
	}

	public void Restart()
	{
		for (int i = 0; i < _consumables.Length; i++)
		{
			_consumables[i].Restart();
		}
		PowerClouds.Instance.Reset();
	}
	
	public override void Clear()
	{
		base.Clear();
		for (int x = 0; x < _consumables.Length; x++)
		{
			_consumables[x].Clear();
		}
		// The array is replaced with an empty one rather than null, so Exists, Restart and
		// PostSetup stay valid right after Clear.
		_consumables = new Consumable[0];
		PowerClouds.Instance.Reset();
	}
}
