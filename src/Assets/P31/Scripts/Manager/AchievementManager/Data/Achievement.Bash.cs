/*
 * Counts bashes toward a tiered achievement, listening to the session statistics only while a game
 * or editor scene is loaded.
 */
using UnityEngine;

namespace Data
{
	[System.Serializable]
	public class AchievementBash : AchievementIngame
	{
		/// <summary>
		/// With Any, every bash adds one; otherwise only bashes whose unit id equals _unitId count.
		/// </summary>
		[SerializeField][Header("Unit")] private EType _unitType = EType.Any;
		[SerializeField] private int _unitId = -1;

		public EType UnitType { get { return _unitType; } }
		public int UnitId { get { return _unitId; } }

		protected override void GameLoaded()
		{
			base.GameLoaded();

			if (MonoSingleton<Game>.Instance != null && MonoSingleton<Game>.Instance.Statistics != null)
				MonoSingleton<Game>.Instance.Statistics.onUnitBashed += OnUnitBashed;
		}

		protected override void GameUnloaded()
		{
			base.GameUnloaded();

			if (MonoSingleton<Game>.Instance != null && MonoSingleton<Game>.Instance.Statistics != null)
				MonoSingleton<Game>.Instance.Statistics.onUnitBashed -= OnUnitBashed;
		}

		private void OnUnitBashed(Vector2 position, int unitId)
		{
			if (_unitType == EType.Any || _unitId == unitId)
				SetValue(CurrentValue + 1);
		}

		// ----------------------------------------------------------------------------
		// Namespace
		// ----------------------------------------------------------------------------

		public enum EType : byte
		{
			Any = 0,
			Specific = 1
		}
	}
}
