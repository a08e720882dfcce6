/*
 * Consumable that adds a point scale to the current game's statistics. The factor is 1 +
 * globalScaleValue * Scale field * 0.01, so a globalScaleValue of 1 and a Scale of 20 give 1.2.
 */
using UnityEngine;

namespace Data
{
	[System.Serializable]
	public class ConsumablePointModifier : Consumable
	{
		#region Fields
		[PANote("Fields: Scale")]
		[SerializeField, Header("Scale value in percentages")]
		private float globalScaleValue = 1f;
		#endregion

		#region Methods
		public override void Apply()
		{
			base.Apply();

			GameSessionStatistics gameStatistics = MonoSingleton<Game>.Instance.Statistics;
			if (gameStatistics == null)
			{
				return;
			}

			// Count stats
			gameStatistics.Points.AddScalePoints(1f + (globalScaleValue * GetFieldValue("Scale", GetSkillLevel()) * 0.01f));
		}
		#endregion
	}
}
