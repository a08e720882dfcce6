/*
 * Consumable that gives every player's weapon a timed element, with the time taken from the Time
 * field at the current skill level. Players without PlayerControls or without a weapon are
 * skipped.
 */
using UnityEngine;

namespace Data
{
	[System.Serializable]
	public class ConsumableWeaponElement : Consumable
	{
		#region Fields
		[PANote("Fields: Time")]
		[SerializeField, Header("Weapon Element")]
		private EElementType _element;
		#endregion

		#region Accessors
		public EElementType Element
		{
			get { return _element; }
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

			for (int i = 0; i < game.PlayerCount; i++)
			{
				UnitController player = game.GetPlayer(i);
				PlayerControls playerControls = player.Controls as PlayerControls;
				if (playerControls != null && playerControls.Weapon != null)
				{
					playerControls.Weapon.AddTimedElement(_element, GetFieldValue("Time", GetSkillLevel()));
				}
			}
		}
		#endregion
	}
}
