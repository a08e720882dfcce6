/*
 * Base data for a consumable item: serialized texts and price, texts and prices for each upgrade
 * level, and named numeric fields indexed by upgrade level. Its skill level, inventory count and
 * unlock flag are kept in Prefs under the item id, and changes are reported through two callbacks.
 * Subclasses override Apply, Clear, Restart and the Setup/PostSetup coroutines; the base versions
 * only raise onStateChanged or yield one frame. Unlocking compares the last unlocked level from
 * DataStorage.Worlds with the world and level ids set here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
	[System.Serializable]
	public class Consumable : AData
	{
		[Serializable]
		public class Level
		{
			[PALocalization, SerializeField, Header("Description")]
			protected string _title = string.Empty;

			[SerializeField, PALocalization]
			protected string _description = string.Empty;

			[SerializeField, Header("Pricing")]
			protected Price _price = new Price();

			public string Title
			{
				get { return _title; }
			}

			public string Description
			{
				get { return _description; }
			}

			public Price Price
			{
				get { return _price; }
			}
		}

		[Serializable]
		public class Field
		{
			[SerializeField]
			private string _key = string.Empty;

			[SerializeField]
			private float[] _values = new float[0];

			public string Key
			{
				get { return _key; }
			}

			public float[] Values
			{
				get { return _values; }
			}

			/// <summary>
			/// Values are indexed by upgrade level; an index past the end yields 1, which matches
			/// the fallback in GetFieldValue.
			/// </summary>
			public float GetValue(int index)
			{
				if (index < _values.Length)
				{
					return _values[index];
				}

				return 1f;
			}
		}

		/// <summary>
		/// Raised with the stored count from SetItems, which AddItems and UseItem also go through.
		/// </summary>
		public System.Action<int> onInventoryCountChanged;
		/// <summary>
		/// Raised with true by Apply and with false by Clear and Restart, and by subclasses when an
		/// effect ends.
		/// </summary>
		public System.Action<bool> onStateChanged;

		[SerializeField, Header("Enabled")]
		protected bool _isEnabled = true;

		[SerializeField, Header("Lock")]
		protected bool _isUnlocked = true;

		/// <summary>
		/// World and level ids that unlock the item. Both are -1 by default, so any last unlocked
		/// level with a world id of 0 or more meets the test.
		/// </summary>
		[SerializeField]
		protected int _unlockedAtWorldId = -1;

		[SerializeField]
		protected int _unlockedAtLevelId = -1;

		[PALocalization, SerializeField, Header("Description")]
		protected string _name = string.Empty;

		[SerializeField, PALocalization]
		protected string _description = string.Empty;

		[SerializeField, Header("Price")]
		protected Price _price = new Price();

		[SerializeField, Header("Upgrades")]
		protected Level[] _descriptions = new Level[0];

		[SerializeField, Header("Field Values")]
		protected Field[] _fields = new Field[0];

		[SerializeField, Header("Analytics")]
		protected string _analyticsName = string.Empty;

		#region Accessors
		public bool IsEnabled
		{
			get { return _isEnabled; }
		}

		public int UnlockedAtWorldId
		{
			get { return _unlockedAtWorldId; }
		}

		public int UnlockedAtLevelId
		{
			get { return _unlockedAtLevelId; }
		}

		public string Name
		{
			get { return _name; }
		}

		public string Description
		{
			get { return _description; }
		}

		public Price Price
		{
			get { return _price; }
		}

		public Level[] Descriptions
		{
			get { return _descriptions; }
		}

		public Field[] Fields
		{
			get { return _fields; }
		}

		public string AnalyticsName
		{
			get { return _analyticsName; }
		}
		#endregion

		public virtual void Apply()
		{
			if (onStateChanged != null)
			{
				onStateChanged(true);
			}
		}


		public virtual IEnumerator Setup(ConsumableLoader loader)
		{
			yield return null;
		}

		public virtual IEnumerator PostSetup(ConsumableLoader loader)
		{
			yield return null;
		}

		public virtual void Clear()
		{
			if (onStateChanged != null)
			{
				onStateChanged(false);
			}
		}

		public virtual void Restart()
		{
			if (onStateChanged != null)
			{
				onStateChanged(false);
			}
		}

		public virtual void LoadPrefsData()
		{
			// Check for unlock
			LevelInfo lastLevelUnlocked = DataStorage.Worlds.GetLastUnlocked();
			// Unlocked when the last unlocked level is in a later world, or in the same world at
			// this level id or beyond. Example: with ids 2 and 5, world 2 level 5 or world 3 level
			// 0 unlocks the item, but world 2 level 4 does not.
			if (lastLevelUnlocked.WorldId > _unlockedAtWorldId || (lastLevelUnlocked.WorldId == _unlockedAtWorldId && lastLevelUnlocked.Id >= _unlockedAtLevelId))
			{
				_isUnlocked = true;
				Prefs.SetConsumableUnlocked(_id);
			}

			// Reads the stored flag, using the value just computed as the default.
			_isUnlocked = Prefs.GetConsumableUnlocked(_id, _isUnlocked);
		}

		/// <summary>
		/// Once the flag is true it returns at once. Otherwise it repeats the progress test from
		/// LoadPrefsData and saves an unlock as soon as the test is met, so calling it can write to
		/// Prefs.
		/// </summary>
		public bool IsUnlocked()
		{
			// If constant unlocked state
			if (_isUnlocked)
			{
				return true;
			}

			// Check for unlock
			LevelInfo lastLevelUnlocked = DataStorage.Worlds.GetLastUnlocked();
			if (lastLevelUnlocked.WorldId > _unlockedAtWorldId || (lastLevelUnlocked.WorldId == _unlockedAtWorldId && lastLevelUnlocked.Id >= _unlockedAtLevelId))
			{
				_isUnlocked = true;
				Prefs.SetConsumableUnlocked(_id);
			}

			return _isUnlocked;
		}

		/// <summary>
		/// Each of the three upgrade getters returns empty text, or a new Price, when the index is
		/// past the last Level entry.
		/// </summary>
		public string GetUpgradeTitle(int index)
		{
			if (index < _descriptions.Length)
			{
				return _descriptions[index].Title;
			}

			return string.Empty;
		}

		public string GetUpgradeDescription(int index)
		{
			if (index < _descriptions.Length)
			{
				return _descriptions[index].Description;
			}

			return string.Empty;
		}

		public Price GetUpgradePrice(int index)
		{
			if (index < _descriptions.Length)
			{
				return _descriptions[index].Price;
			}

			return new Price();
		}


		/// <summary>
		/// Searches the fields in order by exact key, so the first matching field wins. A missing
		/// key returns 1, the same as a missing index.
		/// </summary>
		public float GetFieldValue(string key, int index)
		{
			for (int i = 0; i < _fields.Length; i++)
			{
				var field = _fields[i];
				if (field.Key.Equals(key))
				{
					return field.GetValue(index);
				}
			}

			return 1.0f;
		}


		#region Storage
		public int GetSkillLevel()
		{
			return Prefs.GetSkillPoint(_id);
		}

		public void SetSkillLevel(int level)
		{
			Prefs.SetSkillPoint(_id, level);
		}

		public int GetItems()
		{
			return Prefs.GetInventoryItem(_id);
		}

		/// <summary>
		/// Returns false and changes nothing when the count is 0; otherwise it stores one less and
		/// reports the new count.
		/// </summary>
		public bool UseItem()
		{
			int count = GetItems();
			if (count == 0)
			{
				return false;
			}

			// Decrease
			count--;
			SetItems(count);

			if (onInventoryCountChanged != null)
			{
				onInventoryCountChanged(count);
			}

			return true;
		}

		public void AddItems(int count)
		{
			// Adds onto the stored count; a negative count lowers it, with no floor.
			SetItems(GetItems() + count);
		}

		public void SetItems(int count)
		{
			Prefs.SetInventoryItems(_id, count);

			if (onInventoryCountChanged != null)
			{
				onInventoryCountChanged(count);
			}
		}
		#endregion
	}
}
