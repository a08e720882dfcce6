/*
 * Keeps one persistent manager that wires the stored achievements to its own handlers and relays
 * their events outward, then mirrors collected tiers to platform game services. Start subscribes
 * to each achievement and calls its Setup, but only when use is on. OnDestroy runs only on the
 * surviving instance; it resets every achievement and drops its service subscriptions. Collecting
 * a tier reports that tier at once if the player is signed in. A successful sign-in, or a
 * successful Facebook achievements fetch, re-reports every tier already collected.
 */
using System.Collections;
using UnityEngine;

using Data;

public class AchievementManager : MonoSingleton<AchievementManager>
{
	/// <summary>
	/// When false, Start wires up no achievement, so the relayed events never fire and collected
	/// tiers are not reported from here; OnDestroy still resets them all.
	/// </summary>
	[SerializeField][Header("Usage")] private bool use = false;

	/// <summary>
	/// Raised when a registered achievement's progress or level changes; onAchievementCompleted
	/// fires when progress reaches the current tier target, before the tier is collected.
	/// </summary>
	public System.Action<Achievement> onValueChanged;
	public System.Action<Achievement> onAchievementCompleted;

	// =============================================================================
	// MonoBehaviour
	// =============================================================================

	protected override void Awake()
	{
		base.Awake();

		// A second copy destroys itself and returns before subscribing, so the service handlers
		// are added only once.
		if (MonoSingleton<AchievementManager>.Instance != null && !MonoSingleton<AchievementManager>.Instance.Equals(this))
		{
			GameObject.Destroy(gameObject);
			return;
		}

		GameObject.DontDestroyOnLoad(gameObject);

		// These subscriptions are made in Awake, before Start, and are removed in OnDestroy.
		GameServices.onAuthenticated += OnGameServiceAuthenticated;
		MonoSingleton<FacebookLoginHandler>.Instance.onAchievementsRecieved += OnAchievementsReceived;
	}

	void Start()
	{
		if (use)
		{
			// Setup data
			Achievements achievements = DataStorage.Achievements;
			// Each achievement gets the manager's relay handlers, then Setup, which for in-game
			// kinds subscribes to scene changes.
			for (var i = 0; i < achievements.Count; i++)
			{
				Achievement achievement = achievements.GetAt(i);

				// Register properties
				achievement.onValueChanged += OnValueChanged;
				achievement.onCompleted += OnCompleted;
				achievement.onCollected += OnCollected;

				// Setup achievement persistent data
				achievement.Setup();
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Stop if instance is not AchievementManager
		if (!Equals(MonoSingleton<AchievementManager>.Instance))
			return;

		// Cast achievements
		Achievements achievements = DataStorage.Achievements;
		// Reset clears every handler on the achievement, including those added by other listeners,
		// and in-game kinds also drop their scene and gameplay hooks.
		for (var i = 0; i < achievements.Count; i++)
		{
			Achievement achievement = achievements.GetAt(i);

			// Unregister properties
			achievement.Reset();
		}

		GameServices.onAuthenticated -= OnGameServiceAuthenticated;

		// The login handler may already be gone during teardown, hence the null check before
		// unsubscribing.
		if (MonoSingleton<FacebookLoginHandler>.Instance != null)
			MonoSingleton<FacebookLoginHandler>.Instance.onAchievementsRecieved -= OnAchievementsReceived;
	}

	// =============================================================================
	// Public
	// =============================================================================

	public void BoughtEquipment(EEquipmentType type)
	{
		// Adds one to every equipment achievement whose Type matches; SetValue caps progress at
		// the current tier target and ignores completed achievements.
		AchievementEquipment[] achievements = GetAchievements<AchievementEquipment>();

		foreach (AchievementEquipment achievement in achievements)
		{
			if (achievement.Type == type)
				achievement.SetValue(achievement.CurrentValue + 1);
		}
	}

	// =============================================================================
	// Private
	// =============================================================================

	private T[] GetAchievements<T>() where T : Achievement
	{
		// The is test also accepts subclasses of T; with no match the result is an empty array,
		// not null.
		ArrayList achievementTs = new ArrayList();

		Achievements achievements = DataStorage.Achievements;
		for (var i = 0; i < achievements.Count; i++)
		{
			Achievement achievement = achievements.GetAt(i);
			if (achievement is T)
				achievementTs.Add(achievement);
		}

		return (T[]) achievementTs.ToArray(typeof(T));
	}

	private void OnValueChanged(Achievement achievement)
	{
		if (onValueChanged != null)
			onValueChanged(achievement);
	}

	private void OnCompleted(Achievement achievement)
	{
		if (onAchievementCompleted != null)
			onAchievementCompleted(achievement);
	}

	private void OnCollected(Achievement achievement)
	{
		// Collect has already raised CurrentLevel, so level 0 means nothing collected and level n
		// reports the id at index n-1; the first collect moves to level 1 and reports
		// GameServiceIds[0].
		if (achievement.CurrentLevel == 0)
			return;

		if (GameServices.IsPlayerAuthenticated)
		{
			string id = achievement.GameServiceIds[achievement.CurrentLevel - 1].GetPlatformId();

			GameServices.ReportAchievement(id, 100f, true);
		}
	}

	// -----------------------------------------------
	// Game Services
	// -----------------------------------------------

	private void OnGameServiceAuthenticated(bool success, string message)
	{
		if (success)
		{
			RefreshGameServiceAchievements();
		}
	}

	private void OnAchievementsReceived(bool success)
	{
		if (success)
			RefreshGameServiceAchievements();
	}

	private void RefreshGameServiceAchievements()
	{
		// Reports full progress for every collected tier of every achievement, indexes 0 to
		// CurrentLevel-1, so tiers collected while not signed in are still sent once the player
		// signs in.
		if (GameServices.IsPlayerAuthenticated)
		{
			if (DataStorage.Achievements != null)
			{
				for (var a = 0; a < DataStorage.Achievements.Count; a++)
				{
					Achievement achievement = DataStorage.Achievements.GetAt(a);

					for (int i = 0; i < achievement.CurrentLevel; i++)
					{
						string id = achievement.GameServiceIds[i].GetPlatformId();

						GameServices.ReportAchievement(id, 100f, false);
					}
				}
			}
		}
	}
}
