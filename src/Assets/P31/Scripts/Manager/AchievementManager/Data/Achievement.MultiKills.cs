/*
 * Counts throws that kill at least a configured number of units. On game load it subscribes to
 * throw ends and caches the threshold from the Configuration count chosen by _multiKillFactor.
 * Each qualifying throw adds one, however far it exceeds the threshold.
 */
namespace Data
{
	[System.Serializable]
	public class AchievementMultiKills : AchievementIngame
	{
		[UnityEngine.SerializeField][UnityEngine.Header("Multi kill")] private EMultiKillFactor _multiKillFactor = EMultiKillFactor.MultiKill;

		/// <summary>
		/// Threshold read by OnThrowEnded; it stays 1 until GameLoaded replaces it.
		/// </summary>
		private int multiKillValue = 1;

		public EMultiKillFactor MultiKillFactor { get { return _multiKillFactor; } }

		protected override void GameLoaded()
		{
			base.GameLoaded();

			// Register Events
			if (MonoSingleton<Game>.Instance != null)
			{
				GameSessionStatistics statistics = MonoSingleton<Game>.Instance.Statistics;
				if (statistics != null)
				{
					statistics.onThrowEnded += OnThrowEnded;
				}
			}

			// Cache data
			if (_multiKillFactor == EMultiKillFactor.MultiKill)
			{
				multiKillValue = DataStorage.Configuration.PointMultiKillCount;
			}
			else if (_multiKillFactor == EMultiKillFactor.MegaKill)
			{
				multiKillValue = DataStorage.Configuration.PointMonsterKillCount;
			}
			else if (_multiKillFactor == EMultiKillFactor.MonsterKill)
			{
				multiKillValue = DataStorage.Configuration.PointUltraKillCount;
			}
			else
			{
				// Fallback for a byte value outside the three named factors.
				multiKillValue = 1;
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
			}
		}

		private void OnThrowEnded(ThrowSession throwSession)
		{
			// Only mutli kills
			int killCount = throwSession.KillCount;
			// With a threshold of 3, a throw with 5 kills adds 1 and a throw with 2 kills adds
			// nothing.
			if (killCount >= multiKillValue)
				SetValue(CurrentValue + 1);
		}

		// ----------------------------------------------------------------------------
		// Namespace
		// ----------------------------------------------------------------------------

		public enum EMultiKillFactor : byte
		{
			MultiKill = 0,
			MegaKill = 1,
			MonsterKill = 2
		}
	}
}
