/*
 * Serialized array of all consumables, with lookups by id or index and filtered or random
 * selections. LoadPrefsData passes the call on to every item.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Data
{
	[System.Serializable]
	public class ConsumableList
	{
		#region Fields
		[SerializeField]
		private Consumable[] _consumables = new Consumable[0];
		#endregion

		#region Accessors
		public Consumable[] Consumables
		{
			get
			{
				return _consumables;
			}
		}

		public int Count
		{
			get
			{
				return _consumables.Length;
			}
		}
		#endregion

		public void LoadPrefsData()
		{
			for (int i = 0; i < _consumables.Length; i++)
			{
				_consumables[i].LoadPrefsData();
			}
		}

		public Consumable Get(int id)
		{
			for (int i = 0; i < _consumables.Length; i++)
			{
				Consumable consumable = _consumables[i];
				// The first match wins; an unknown id returns null.
				if (consumable.Id == id)
				{
					return consumable;
				}
			}
			return null;
		}

		public Consumable GetAt(int index)
		{
			if (index < 0 || index >= _consumables.Length)
			{
				return null;
			}
			return _consumables[index];
		}

		/// <summary>
		/// Draws without repeats from GetAvailable, which here includes locked items. It returns
		/// fewer than count when too few are available, and an empty array for a count of 0.
		/// </summary>
		public Consumable[] GetRandom(int count)
		{
			List<Consumable> temp = new List<Consumable>(GetAvailable());
			List<Consumable> randomItems = new List<Consumable>(count);

			while (temp.Count > 0 && randomItems.Count < count)
			{
				int rand = Random.Range(0, temp.Count);
				randomItems.Add(temp[rand]);
				temp.RemoveAt(rand);
			}

			return randomItems.ToArray();
		}

		public Consumable[] GetAvailable(bool includeLocked = true)
		{
			List<Consumable> list = new List<Consumable>();
			for (int i = 0; i < _consumables.Length; i++)
			{
				Consumable item = _consumables[i];
				if (item.IsEnabled)
				{
					// IsUnlocked runs first even when locked items are included, so it may save an
					// unlock as a side effect.
					if (item.IsUnlocked() || includeLocked)
					{
						list.Add(item);
					}
				}
			}
			return list.ToArray();
		}
	}
}
