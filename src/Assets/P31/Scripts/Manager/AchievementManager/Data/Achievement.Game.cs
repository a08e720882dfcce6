/*
 * Counts finished games, won or lost games, from game state changes and level unloads. The added
 * flag lets only the first SetValue through until a level restart or a game scene unload clears
 * it, so several triggers in one game still add one.
 */
using UnityEngine;

namespace Data
{
	public class AchievementGame : AchievementIngame
	{
		/// <summary>
		/// All counts any end of a game, while Won and Lost count only the matching end.
		/// </summary>
		[SerializeField][Header("Type")] private EType _type = EType.All;

		// ----------------------------------------------------------------------------
		// Accessor
		// ----------------------------------------------------------------------------

		public EType						Type		{ get { return _type; } }

		// ----------------------------------------------------------------------------
		// Properties
		// ----------------------------------------------------------------------------

		private bool added = false;

		// ----------------------------------------------------------------------------
		// Parent Anonymous
		// ----------------------------------------------------------------------------

		protected override void GameLoaded()
		{
			base.GameLoaded();

			if (MonoSingleton<Game>.Instance != null)
				MonoSingleton<Game>.Instance.onGameStateChanged += OnGameStateChanged;
			if (MonoSingleton<LevelController>.Instance != null)
			{
				MonoSingleton<LevelController>.Instance.onLevelUnloaded += OnLevelUnloaded;
				MonoSingleton<LevelController>.Instance.onLevelRestarted += OnLevelRestarted;
			}
		}

		protected override void GameUnloaded()
		{
			base.GameUnloaded();

			added = false;

			if (MonoSingleton<Game>.Instance != null)
				MonoSingleton<Game>.Instance.onGameStateChanged -= OnGameStateChanged;

			if (MonoSingleton<LevelController>.Instance != null)
			{
				MonoSingleton<LevelController>.Instance.onLevelUnloaded -= OnLevelUnloaded;
				MonoSingleton<LevelController>.Instance.onLevelRestarted -= OnLevelRestarted;
			}
		}

		public override void SetValue(uint value)
		{
			// A game instance can add multiple time progression (Ex: Using powerups).
			// We only need to add the first time the achievement was set.
			if (!added)
				base.SetValue(value);

			// The flag is set even when the call was blocked, so later calls stay blocked until it
			// is cleared.
			added = true;
		}

		// ----------------------------------------------------------------------------
		// Callback
		// ----------------------------------------------------------------------------

		private void OnLevelRestarted()
		{
			added = false;
		}

		private void OnLevelUnloaded()
		{
			if (_type != EType.Won) // In case last throw is success and level change before game won triggered (Ex: Skip intro)
				SetValue(CurrentValue + 1);
		}

		private void OnGameStateChanged(Game.EState previous, Game.EState state)
		{
			// Running to Running counts for All and Lost. Leaving Running counts for All, or when
			// the new state's byte value equals _type's; with _type Lost (2), only a new state of
			// value 2 counts.
			if (state == Game.EState.Running)
			{
				if (previous == Game.EState.Running && _type != EType.Won)
					SetValue(CurrentValue + 1);
			}
			else
			{
				if (previous == Game.EState.Running && ((byte) state == (byte) _type || _type == EType.All))
					SetValue(CurrentValue + 1);
			}
		}

		// ----------------------------------------------------------------------------
		// Namespace
		// ----------------------------------------------------------------------------

		public enum EType : byte
		{
			All = 0,
			Won = 1,
			Lost = 2
		}
	}
}
