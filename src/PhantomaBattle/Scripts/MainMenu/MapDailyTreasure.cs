/*
 * Runs the daily chest. Once the stored activation time has passed and a configured level is
 * unlocked, Update starts DoSetChest. DoSetChest waits for the loading screen and main form to
 * clear, places the chest at a random position in an unlocked world and, on first appearance,
 * shows a pirate narrator line. A click stores the new activation time in prefs and in the
 * notification manager, reports onStateChanged(false) and runs DoTomorrow. DoTomorrow hides the
 * chest, grants a reward through the gift form, shows the "tomorrow" line and registers
 * notifications.
 */
using System;
using System.Collections;
using UnityEngine;

public class MapDailyTreasure : MonoBehaviour {

	private const string prefKey = "DailyTreasureTime";

	/// <summary>
	/// Static, so it is shared by all instances and survives scene reloads; only a chest click
	/// resets it, which lets the next chest show the narrator again.
	/// </summary>
	private static bool hasAppeared = false;

	[SerializeField, Header("Use")]
	private bool use = true;
	[SerializeField, Header("Chest")]
	private MapChest chest;
	[SerializeField, Header("Positions")]
	private Transform rootPositions;

	[SerializeField, Header("Tomorrow")]
	private float notificationPromptDelay = 1.5f;

	[SerializeField, Header("Text")]
	[PALocalization]
	private string pirateFirstTime = string.Empty;
	[SerializeField]
	private string[] pirateTextKeys = new string[3];
	[SerializeField]
	private float pirateSearchHideTime = 10f;
	[SerializeField, PALocalization]
	private string pirateTomorrowKey = string.Empty;
	[SerializeField]
	private float pirateTomorrowHideTime = 10f;

	private MapChestPosition[] positions = new MapChestPosition[0];

	private DateTime lastActivationTime;
	
	private int lastIndex = -1;

	/// <summary>
	/// Set by SetChest; while true, Update starts no further placement.
	/// </summary>
	private bool isSettingChest;

	public Action<bool> onStateChanged;

	private void Awake() {
		positions = rootPositions.GetComponentsInChildren<MapChestPosition>();
		// Sorted by world ascending so GetLastIndex can scan from the end for the last reachable
		// position.
		Array.Sort(positions, (mcp0, mcp1) => mcp0.World.CompareTo(mcp1.World));

		lastActivationTime = Prefs.GetDateTime(prefKey);
		if(MonoSingleton<LocalNotificationManager>.Instance != null) {
			MonoSingleton<LocalNotificationManager>.Instance.DailyNotification.SetLastActivationTime(lastActivationTime);
		}
		
		chest.gameObject.SetActive(false);
		chest.onClick += OnClicked;
	}

	private void OnDestroy() {
		if(chest != null) {
			chest.onClick -= OnClicked;
		}

		onStateChanged = null;
	}

	private void Update() {
		if(!use || isSettingChest) {
			return;
		}

		// Fires when DateTimeHelper.IsAfter reports lastActivationTime is past the configured
		// DailyChestMinutes offset, and only once the configured daily unlock level is unlocked.
		if(DateTimeHelper.IsAfter(lastActivationTime, 0, DataStorage.Configuration.DailyChestMinutes, 0)) {
			Data.World world = DataStorage.Worlds.Get(DataStorage.Configuration.DailyUnlockWorldId);
			if(world == null) {
				return;
			}

			Data.LevelInfo levelInfo = world.Get(DataStorage.Configuration.DailyUnlockLevelId);
			if(levelInfo == null || !levelInfo.IsUnlocked) {
				return;
			}

			SetChest();
		}
	}

	/// <summary>
	/// Explicit treasure summoning
	/// </summary>
	public void SetChest(int index = -1) {
		isSettingChest = true;
		StartCoroutine(DoSetChest(index));
	}

	private IEnumerator DoSetChest(int index) {

		// if appearing at start, then let the loading of the play control the timing
		while(LoadingScreenPlay.Instance != null && LoadingScreenPlay.Instance.gameObject.activeSelf) {
			yield return null;
		}
		
		UIFormMain uiMain = MonoSingleton<UIManager>.Instance.GetForm<UIFormMain>();
		// Also waits while the narrator form is rendered after others, so the chest does not
		// appear over the main form or a running narrator.
		while(uiMain.IsVisible || MonoSingleton<UIManager>.Instance.IsRenderedAfter<UIFormNarrator>()) {
			yield return null;
		}

		if(index == -1) {
			// The upper bound is exclusive: with position worlds [0,0,1,2] and last world 1,
			// GetLastIndex is 2 and only index 0 or 1 is picked.
			index = UnityEngine.Random.Range(0, GetLastIndex());
		}

		lastIndex = index;
		MapChestPosition mcp = positions[index];
		chest.transform.position = mcp.transform.position;
		chest.interactable = true;
		chest.gameObject.SetActive(true);
		chest.Show();

		if(!hasAppeared) {
			string text = string.Empty;
			// pirateTextKeys is indexed by the chosen position's world id.
			string textKey = pirateTextKeys[mcp.World];
			ENarrator narratorType = ENarrator.Quest;
			
			// Small pirate narrator variant
			if(!Prefs.GetMapDailyHasShownFirstTime()) {
				Prefs.SetMapDailyHasShownFirstTime(true);

				Data.LevelInfo li = DataStorage.Worlds.GetLastUnlocked();
				if(li.WorldId <= 0) {
					narratorType = ENarrator.DailyTreasure;
                    textKey = pirateFirstTime;
				}
			}
			
			// Falls back to the position world's raw key string.
			if(!Localization.TryGet(textKey, out text)) {
				text = pirateTextKeys[mcp.World];
			}

			// Show pirate message
			UIFormNarrator ui = MonoSingleton<UIManager>.Instance.GetForm<UIFormNarrator>();
			ui.Show(narratorType, text, true, pirateSearchHideTime);

			hasAppeared = true;
		}

		if(onStateChanged != null) {
			onStateChanged(true);
		}
	}

	private IEnumerator DoTomorrow() {
		chest.Hide();

		// Show reward
		UIFormGift ui = MonoSingleton<UIManager>.Instance.GetForm<UIFormGift>();
		ui.SetVisibility(true, false);
		SetupChestReward(ui);
		while(ui.IsVisible) {
			yield return null;
		}

		MapCamera mapCamera = FindObjectOfType<MapCamera>();
		// Camera and UI input are off only around the narrator Show call and are re-enabled right
		// after it.
		mapCamera.SetInputEnabled(false);
		MonoSingleton<UIManager>.Instance.SetInputEnabled(false);

		// Show tomorrow pirate message
		string text = string.Empty;
		if(!Localization.TryGet(pirateTomorrowKey, out text)) {
			text = pirateTomorrowKey;
		}
		UIFormNarrator uiNpc = MonoSingleton<UIManager>.Instance.GetForm<UIFormNarrator>();
		uiNpc.Show(ENarrator.Default, text, true, pirateTomorrowHideTime);

		MonoSingleton<UIManager>.Instance.SetInputEnabled(true);
		mapCamera.SetInputEnabled(true);

		// Notifications are registered only after this delay and after the narrator has closed.
		yield return new WaitForSeconds(notificationPromptDelay);

		// Ask for notification requirements as soon as possible
		while(uiNpc.IsVisible) {
			yield return null;
		}

		if(MonoSingleton<LocalNotificationManager>.Instance != null) {
			MonoSingleton<LocalNotificationManager>.Instance.RegisterNotifications();
		}
	}

	private void SetupChestReward(UIFormGift ui) {
		Data.Consumable[] consumables = DataStorage.Consumables.GetAvailable(false);
		// With a drop chance of 0.25, roughly one chest in four gives a random available
		// consumable; otherwise, or when none are available, it gives soft currency.
		if(UnityEngine.Random.value <= DataStorage.Configuration.DailyConsumableDropChance && consumables.Length != 0) {
			Data.Consumable consumable = consumables[UnityEngine.Random.Range(0, consumables.Length)];

			string consumableName;
			if(!Localization.TryGet(consumable.Name, out consumableName)) {
				consumableName = consumable.Name;
			}

			ui.Setup(0, 0, 0, consumable.Id, DataStorage.Configuration.DailyConsumableAmount, consumableName);
		} else {
			ui.Setup(DataStorage.Configuration.DailySoftCurrency, 0, 0, -1, 0, string.Empty);
		}
	}

	public void ShowNarrator() {
		// While a placed chest is active it repeats the search hint for its world; otherwise it
		// shows the tomorrow message.
		if(chest.isActiveAndEnabled && isSettingChest) {
			MapChestPosition mcp = positions[lastIndex];

			string text = string.Empty;
			if(!Localization.TryGet(pirateTextKeys[mcp.World], out text)) {
				text = pirateTextKeys[mcp.World];
			}

			UIFormNarrator ui = MonoSingleton<UIManager>.Instance.GetForm<UIFormNarrator>();
			ui.Show(ENarrator.Default, text, true, pirateSearchHideTime);
		} else {
			string text = string.Empty;
			if(!Localization.TryGet(pirateTomorrowKey, out text)) {
				text = pirateTomorrowKey;
			}

			UIFormNarrator ui = MonoSingleton<UIManager>.Instance.GetForm<UIFormNarrator>();
			ui.Show(ENarrator.Default, text, true, pirateTomorrowHideTime);
		}
	}
	
	/// <summary>
	/// Highest position index whose world is at or below the last unlocked world; it returns 0 when
	/// none matches, and a missing level counts as world 0.
	/// </summary>
	private int GetLastIndex() {
		Data.LevelInfo li = DataStorage.Worlds.GetLastUnlocked();
		int lastWorld = (li != null ? li.WorldId : 0);
		for(int i = positions.Length - 1; i >= 0; i--) {
			if(positions[i].World <= lastWorld) {
				return i;
			}
		}
		return 0;
	}

	private void OnClicked(InteractiveMapElement element) {
		// Makes the chest non-interactable so further clicks raise nothing before the hide
		// finishes.
		chest.interactable = false;
		hasAppeared = false;

		lastActivationTime = DateTime.UtcNow;
		// Stored in UTC with Important priority; Awake reads it back into lastActivationTime.
		Prefs.SetDateTime(prefKey, lastActivationTime, CPlayerPrefs.EPriority.Important);
		if(MonoSingleton<LocalNotificationManager>.Instance != null) {
			MonoSingleton<LocalNotificationManager>.Instance.DailyNotification.SetLastActivationTime(lastActivationTime);
		}

		Analytics.LogDailyReward();

		if(onStateChanged != null) {
			onStateChanged(false);
		}

		StartCoroutine(DoTomorrow());
	}
}
