/*
 * Serializable inspector data for one consumable reward: an id, an inclusive amount range and a 0
 * to 1 probability. GetAmount rolls a random amount within that range.
 */
using System;

using UnityEngine;

namespace Data
{
	[Serializable]
	public class DailyConsumable
	{
		[SerializeField]
		private int _id;

		[SerializeField]
		private int _minimum = 1;

		[SerializeField]
		private int _maximum = 1;

		[Range(0, 1f)]
		[SerializeField]
		private float _probability = 0.5f;

		public int Id
		{
			get
			{
				return _id;
			}
		}

		public int Minimum
		{
			get
			{
				return _minimum;
			}
		}

		public int Maximum
		{
			get
			{
				return _maximum;
			}
		}

		public float Probability
		{
			get
			{
				return _probability;
			}
		}

		public int GetAmount()
		{
			// Unity's integer Random.Range excludes its upper bound, so the +1 makes Maximum
			// reachable; with 2 and 4 this yields 2, 3 or 4.
			return UnityEngine.Random.Range(_minimum, _maximum + 1);
		}
	}
}
