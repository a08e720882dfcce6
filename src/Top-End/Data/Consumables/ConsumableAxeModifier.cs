/*
 * Consumable that changes one stat of the first player with a modifier built from the Mod field at
 * the current skill level. Clear takes that same modifier off again.
 */
using Data;
using UnityEngine;

namespace Data
{
	[System.Serializable]
	public class ConsumableAxeModifier : Consumable
	{
		/// <summary>
		/// Kept from Apply so that Clear can remove this exact instance.
		/// </summary>
		private Modifier modifier;
		#region Fields
		[PANote("Fields: Mod")]
		[SerializeField, Header("Stat to modify")]
		private EUnitStat _statToModify = EUnitStat.AttackSpeed;


		/// <summary>
		/// This private field has no SerializeField, so Unity does not save it and it keeps its
		/// initial value.
		/// </summary>
		[Header("Modifier type")]
		private Modifier.ModType _modType = Modifier.ModType.Multiplication;
		#endregion

		#region Accessors
		public EUnitStat StatToModify
		{
			get { return _statToModify; }
		}

		public Modifier.ModType ModType
		{
			get { return _modType; }
		}
		#endregion

		#region Methods
		public override void Apply()
		{
			base.Apply();

			Game game = MonoSingleton<Game>.Instance;
			if (game == null)
			{
				return;
			}

			UnitController playerController = game.GetPlayer(0);

			Value playerStat = playerController.Stats.Get(_statToModify);
			if (playerStat != null)
			{
				// The Mod field is a percentage. A value of 25 at the current skill level gives 1
				// + 25 * 0.01 = 1.25; a missing field gives 1.01.
				modifier = new Modifier(_modType, 1f + (GetFieldValue("Mod", GetSkillLevel()) * 0.01f));
				playerStat.AddModifier(modifier);
			}
			else
			{
				Debug.LogWarning("Missing unit stats <" + _statToModify + ">");
			}
		}

		public override void Clear()
		{
			base.Clear();
			var game = MonoSingleton<Game>.Instance;
			if (game == null)
			{
				return;
			}

			var playerController = game.GetPlayer(0);
			var playerStat = playerController.Stats.Get(_statToModify);
			if (playerStat != null)
			{
				playerStat.RemoveModifier(modifier);
			}
		}
		#endregion
	}
}
