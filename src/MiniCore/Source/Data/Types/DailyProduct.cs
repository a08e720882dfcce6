/*
 * Serializable data for one daily reward, holding soft currency and energy ranges plus a list of
 * possible consumables, with a hidden flag that is only stored and exposed here. Each Get method
 * rolls its value independently with Unity's random generator. GetConsumable picks at most one
 * consumable from those that pass a per-entry roll.
 */
using System;
using System.Collections;

using UnityEngine;

namespace Data
{
	[Serializable]
	public class DailyProduct
	{
		[SerializeField]
		private bool _isHidden;

		[Header("Soft currency")]
		[SerializeField]
		private int _minimumSoftCurrency = 5;

		[SerializeField]
		private int _maximumSoftCurrency = 5;

		[Header("Energy")]
		[SerializeField]
		private int _minimumEnergy = 1;

		[SerializeField]
		private int _maximumEnergy = 1;

		[Header("Consumables")]
		[SerializeField]
		private DailyConsumable[] _consumables = new DailyConsumable[0];

		public bool IsHidden
		{
			get
			{
				return _isHidden;
			}
		}

		public int MinimumSoftCurrency
		{
			get
			{
				return _minimumSoftCurrency;
			}
		}

		public int MaximumSoftCurrency
		{
			get
			{
				return _maximumSoftCurrency;
			}
		}

		public int MinimumEnergy
		{
			get
			{
				return _minimumEnergy;
			}
		}

		public int MaximumEnergy
		{
			get
			{
				return _maximumEnergy;
			}
		}

		public DailyConsumable[] Consumables
		{
			get
			{
				return _consumables;
			}
		}

		public int GetSoftCurrency()
		{
			// The integer Random.Range excludes the maximum here, unlike GetEnergy; with equal
			// bounds, such as the defaults 5 and 5, it returns that value.
			int result = UnityEngine.Random.Range(_minimumSoftCurrency, _maximumSoftCurrency);
			// The roll is rounded to the nearest multiple of 5, with remainders 0 to 2 going down
			// and 3 to 4 going up: 12 becomes 10, and 13 becomes 15.
			int mod = result % 5;

			if (mod < 3)
			{
				result -= mod;
			}
			else
			{
				result += 5 - mod;
			}

			return result;
		}

		public int GetEnergy()
		{
			// The +1 makes the maximum inclusive, as in DailyConsumable.GetAmount.
			return UnityEngine.Random.Range(_minimumEnergy, _maximumEnergy + 1);
		}

		public DailyConsumable GetConsumable()
		{
			ArrayList consumables = new ArrayList();

			for (int i = 0; i < _consumables.Length; i++)
			{
				DailyConsumable consumable = _consumables[i];

				// A fresh roll in [0, 1) is drawn for each entry, and the entry becomes a
				// candidate when its Probability is at or below that roll.
				if (consumable.Probability <= UnityEngine.Random.value)
				{
					consumables.Add(consumable);
				}
			}

			// Returns null when the array is empty or no entry passed; otherwise every candidate
			// is equally likely.
			return consumables.Count > 0 ? (DailyConsumable)consumables[UnityEngine.Random.Range(0, consumables.Count)] : null;
		}
	}
}
