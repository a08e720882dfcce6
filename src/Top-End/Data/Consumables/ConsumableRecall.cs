/*
 * Consumable that, when applied, makes the first player's weapon return, provided that player is
 * driven by PlayerControls.
 */
namespace Data
{
	[System.Serializable]
	public class ConsumableRecall : Consumable
	{
		public override void Apply()
		{
			base.Apply();

			UnitController player = MonoSingleton<Game>.Instance.GetPlayer(0);
			PlayerControls playerControls = player.Controls as PlayerControls;
			if (playerControls != null)
			{
				playerControls.Weapon.ReturnToSender();
			}
		}
	}
}
