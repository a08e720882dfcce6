/*
 * Runs a button that logs into the game service or, once the player is signed in, opens
 * achievements. Awake logs in again a player who was logged in before, shows the current service's
 * icon, and subscribes to click, authentication and language events. Each of those events ends in
 * SetButtonText, which picks the login or the achievements label. A failed authentication shows a
 * localized error only while the settings or achievements form is visible.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIGameServicesContent : MonoBehaviour {
	[Header("Button")]
	[SerializeField]
	private UIButtonBehaviour contentInteraction;

	[SerializeField]
	[Header("Content")]
	private GameServiceUI googlePlayGamesUI;

	[SerializeField]
	private GameServiceUI gameCenterUI;

	[SerializeField]
	[Header("UI elements")]
	private Text gameServiceText;

	[PALocalization]
	[SerializeField]
	[Header("Messages")]
	private string authenticationErrorKey;

	private GameServiceUI currentUI;

	private void Awake() {
		gameCenterUI.icon.enabled = false;
		googlePlayGamesUI.icon.enabled = false;
		currentUI = googlePlayGamesUI;
		bool isLoggedInToGameService = Prefs.GetIsLoggedInToGameService();
		if (isLoggedInToGameService && !GameServices.IsPlayerAuthenticated) {
			GameServices.Login();
		}
		SetButtonText();
		currentUI.icon.enabled = true;
		contentInteraction.onClicked += OnClicked;
		GameServices.onAuthenticated += OnAuthenticatedChanged;
		Localization.AddListener(OnLanguageUpdated);
	}

	private void OnDestroy() {
		GameServices.onAuthenticated -= OnAuthenticatedChanged;
		Localization.RemoveListener(OnLanguageUpdated);
	}

	private void SetButtonText() {
		if (gameServiceText == null) {
			return;
		}
		string key = (!GameServices.IsPlayerAuthenticated) ? currentUI.loginText : currentUI.achievementsText;
		string text;
		// A missing translation falls back to showing the key itself.
		if (!Localization.TryGet(key, out text)) {
			text = key;
		}
		gameServiceText.text = text;
	}

	private void OnClicked(object[] objs) {
		if (!GameServices.IsPlayerAuthenticated) {
			GameServices.Login();
		}
		else {
			GameServices.ShowAchievements();
		}
	}

	private void OnAuthenticatedChanged(bool success, string message) {
		if (success) {
			// On success, achievements are fetched; the label switches to the achievements text in
			// the call below.
			GameServices.GetAchievements();
		}
		else {
			UIFormSettings form = MonoSingleton<UIManager>.Instance.GetForm<UIFormSettings>();
			UIFormAchievements achievementsForm = MonoSingleton<UIManager>.Instance.GetForm<UIFormAchievements>();
			// The error is suppressed unless one of these forms is on screen, so authentication
			// failures in the background stay silent.
			if (!form.IsVisible && !achievementsForm.IsVisible) {
				return;
			}
			string text;
			if (!Localization.TryGet(authenticationErrorKey, out text)) {
				text = authenticationErrorKey;
			}
			UIFormPleaseWait pleaseWaitForm = MonoSingleton<UIManager>.Instance.GetForm<UIFormPleaseWait>();
			if (pleaseWaitForm != null) {
				pleaseWaitForm.Show(text, true, false);
			}
		}
		SetButtonText();
	}

	private void OnLanguageUpdated() {
		SetButtonText();
	}

	[Serializable]
	private class GameServiceUI {
		public Image icon;

		[PALocalization]
		public string loginText;

		[PALocalization]
		public string achievementsText;
	}
}
