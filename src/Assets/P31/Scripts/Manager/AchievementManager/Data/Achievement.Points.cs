/*
 * Tracks points scored in games. With All, each change of the session points adds the rise since
 * the last value seen. With Multiplier, the points of a finished multiplier are held and added
 * when the throw ends.
 */
using UnityEngine;

namespace Data
{
	[System.Serializable]
	public class AchievementPoints : AchievementIngame
	{
		[SerializeField][Header("Type")] private EType _type = EType.All;

		/// <summary>
		/// For All, the last session points seen; for Multiplier, the points still waiting to be
		/// added. GameLoaded sets it back to 0.
		/// </summary>
		private int previousValue;

		protected override void GameLoaded()
		{
			base.GameLoaded();

			previousValue = 0;

			if (MonoSingleton<Game>.Instance == null)
				return;

			GameSessionStatistics statistics = MonoSingleton<Game>.Instance.Statistics;
			if (statistics != null)
			{
				statistics.onThrowEnded += OnThrowEnded;
				statistics.Points.onValueChanged += OnValueChanged;
				statistics.Points.onMultiplierChanged += OnMultiplierValueChanged;
			}
		}

		protected override void GameUnloaded()
		{
			base.GameUnloaded();

			if (MonoSingleton<Game>.Instance == null)
				return;

			GameSessionStatistics statistics = MonoSingleton<Game>.Instance.Statistics;
			if (statistics != null)
			{
				statistics.onThrowEnded -= OnThrowEnded;
				statistics.Points.onValueChanged -= OnValueChanged;
				statistics.Points.onMultiplierChanged -= OnMultiplierValueChanged;
			}
		}

		private void OnThrowEnded(ThrowSession session)
		{
			if (_type == EType.Multiplier)
			{
				SetValue(CurrentValue + (uint) previousValue);

				// Cleared so the same multiplier points are not added again at the next throw end.
				previousValue = 0;
			}
		}

		private void OnValueChanged(int value)
		{
			if (_type != EType.Multiplier)
			{
				// Points going 0, 150, 400 add 150 and then 250.
				SetValue(CurrentValue + (uint) (value - previousValue));

				previousValue = value;
			}
		}

		private void OnMultiplierValueChanged(int points, int killCount, bool isDone)
		{
			if (_type == EType.Multiplier && isDone)
				previousValue = points;
		}

		// ----------------------------------------------------------------------------
		// Namespace
		// ----------------------------------------------------------------------------

		public enum EType : byte
		{
			All = 0,
			Multiplier = 1
		}
	}
}
