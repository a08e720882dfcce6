/*
 * Holds the serialized list of achievements and applies prefs loading, setup and reset to each one
 * in array order. It also offers lookup by id or by index, and an array ordered by SortingOrder.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
	[System.Serializable]
	public class Achievements
	{
		[SerializeField] private Achievement[] achievements = new Achievement[0];

		public int Count { get { return achievements.Length; } }

		// =============================================================================
		// Public
		// =============================================================================

		public void LoadPrefsData()
		{
			for (int j = 0; j < achievements.Length; j++)
				achievements[j].LoadPrefsData();
		}

		/// <summary>
		/// Calls each achievement's Setup, which for in-game kinds subscribes to scene loading
		/// events.
		/// </summary>
		public void Setup()
		{
			// Setup achievement persistent data
			for (int j = 0; j < achievements.Length; j++)
				achievements[j].Setup();
		}

		// -----------------------------------------------
		// Access
		// -----------------------------------------------

		public Achievement Get(int id)
		{
			// Linear search by Id; returns null when no achievement has that id, and the first
			// match if ids repeat.
			for (int i = 0; i < achievements.Length; i++)
			{
				Achievement achievement = achievements[i];
				if (achievement.Id == id)
					return achievement;
			}

			return null;
		}

		public Achievement GetAt(int index)
		{
			// Returns null for an index past the end.
			return index < achievements.Length ? achievements[index] : null;
		}

		public Achievement[] GetArray()
		{
			Achievement[] array = new Achievement[0];
			// The sort runs on the array built here from the stored achievements and orders it by
			// SortingOrder, ascending.
			ArrayUtility.AddRange(ref array, achievements);

			ArrayUtility.Sort(array, delegate(Achievement a0, Achievement a1) {
				return a0.SortingOrder.CompareTo(a1.SortingOrder);
			});

			return array;
		}

		public void Reset()
		{
			for (int i = 0; i < achievements.Length; i++)
				achievements[i].Reset();
		}
	}
}
