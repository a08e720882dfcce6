/*
 * Consumable that drops traps into lanes. Setup creates a pool of trap objects once per asset id.
 * Apply takes traps from that pool and places them at a fixed x: first on the lanes of visible
 * live enemies, in order of ascending x, then on free lanes counting up from the first. The total
 * is the Count field, capped at the lane count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
	[System.Serializable]
	public class ConsumableTraps : Consumable
	{
		#region Fields
		[PANote("Fields: Count (Max: LaneCount)")]
		[SerializeField, Header("Asset Id")]
		private int _assetId = 75;
		#endregion

		#region Accessors
		public int AssetId
		{
			get { return _assetId; }
		}
		#endregion

		#region Methods
		public override IEnumerator Setup(ConsumableLoader loader)
		{
			// The pool is keyed by the drop ability's id for this asset, so a pool already made
			// for the same asset is reused.
			if (Pool.Has(AbilityControlDrop.GetPoolId(_assetId)))
			{
				yield break;
			}

			// Load Asset
			var asset = DataStorage.Assets.Get(_assetId);
			var assetObj = AssetLoader.Get(asset);
			var obj = (GameObject)Object.Instantiate(assetObj);
			obj.name = assetObj.name;
			obj.transform.parent = MonoSingleton<LevelController>.Instance.transform;

			// Setup pool
			var poolable = obj.GetComponent<MonoPoolable>();
			if (poolable == null)
			{
				poolable = obj.AddComponent<MonoPoolable>();
			}

			poolable.SetHashCode(AbilityControlDrop.GetPoolId(_assetId));
			// The pool holds twelve traps; the loaded object itself is hidden after it is pooled.
			Pool.Create(poolable, 12);
			obj.SetActive(false);
		}

		public override void Apply()
		{
			base.Apply();

			Data.Level level = MonoSingleton<LevelController>.Instance.CurrentLevel;

			float x = DataStorage.Configuration.TrapXPosition;
			float yLaneDistance = level.LaneYDistance;
			int id = AbilityControlDrop.GetPoolId(_assetId);

			// Example: Count 3 on 4 lanes with one strikable unit in lane 2 places one trap at
			// that unit's y, then one each in lanes 0 and 1.
			int maxTraps = (int)GetFieldValue("Count", GetSkillLevel());
			if (maxTraps > level.LaneCount)
			{
				maxTraps = level.LaneCount;
			}

			UnitController[] strikableUnits = GetStrikableUnits();
			int strikeableUnitsCount = Mathf.Min(strikableUnits.Length, maxTraps);
			bool[] lanesUsed = new bool[level.LaneCount];

			for (int i = 0; i < strikeableUnitsCount; i++)
			{
				var unitController = strikableUnits[i];
				var traps = Pool.Get(id);
				if (traps != null)
				{
					traps.IsPersistent = true;
					var poolableTrap = traps as MonoPoolable;

					float y = unitController.transform.position.y;
					// Turns the unit's y into a lane number by rounding its distance from the
					// first lane, measured in lane spacings.
					int index = Mathf.RoundToInt((y - level.LaneYStartPosition) / level.LaneYDistance);
					lanesUsed[index] = true;

					if (poolableTrap != null)
					{
						poolableTrap.transform.position = new Vector2(x, y);
					}
				}
			}

			// Whatever is left after the unit traps goes to lanes that no trap has taken yet.
			maxTraps -= strikeableUnitsCount;

			for (int i = 0; maxTraps > 0 && i < lanesUsed.Length; i++)
			{
				// Skip used lanes
				if(lanesUsed[i])
				{
					continue;
				}

				var traps = Pool.Get(id);
				if (traps != null)
				{
					traps.IsPersistent = true;
					var poolableTrap = traps as MonoPoolable;

					// Setup trap
					float y = level.LaneYStartPosition + (i * yLaneDistance);
					if (poolableTrap != null)
					{
						poolableTrap.transform.position = new Vector2(x, y);
					}
				}
				// Counts down even when the pool returns nothing, so the loop never places more
				// than the remaining total.
				maxTraps--;
			}
		}

		/// <summary>
		/// Collects pooled units that are AI-driven, alive, on screen and not already under a
		/// power, sorted by ascending x.
		/// </summary>
		private UnitController[] GetStrikableUnits()
		{
			UnitController[] units = Pool.GetAllUsed<UnitController>();
			List<UnitController> list = new List<UnitController>(units.Length);

			for (int i = 0; i < units.Length; i++)
			{
				UnitController unit = units[i];
				AiControls aiControl = unit.Controls as AiControls;

				if (aiControl != null &&
					aiControl.State == AiControls.EState.Alive &&
					unit.Animator.IsOnScreen &&
					!aiControl.IsAffectedByPower)
				{
					list.Add(unit);
				}
			}

			list.Sort(delegate (UnitController uc0, UnitController uc1)
			{
				Vector3 pos = uc0.transform.position;

				return pos.x.CompareTo(uc1.transform.position.x);
			});

			return list.ToArray();
		}
		#endregion
	}
}
