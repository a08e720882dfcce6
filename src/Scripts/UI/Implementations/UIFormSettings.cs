/*
 * Settings panel: sliders set music and effect volume through AudioPlayer, and a toggle stores the
 * notification preference in Prefs. Two buttons step the localization language, and back closes
 * the form. Awake wires every listener, and OnDestroy removes the same set.
 */
using UnityEngine;

public class UIFormSettings : UIForm
{
	// Sliders
	[SerializeField][Header("Sliders")]
	UISlider sliderMusic = null;

	[SerializeField]
	UISlider sliderSfx = null;

	[SerializeField]
	EAudioClip sfxDragEndedClip = default(EAudioClip);

	// Notifications
	[SerializeField][Header("Notification toggles")]
	private UnityEngine.UI.Toggle notificationToggle = null;

	// Language
	[SerializeField][Header("Language")]
	UIButtonBehaviour previousLanguageButton = null;

	[SerializeField]
	UIButtonBehaviour nextLanguageButton = null;

	// Button
	[Header("Button")]
	[SerializeField]
	UIButton buttonBack = null;

	// Construct
	protected override void Awake()
	{
		base.Awake();

		// Sliders
		sliderMusic.normalizedValue = Prefs.GetVolume(EAudioType.Music);
		sliderSfx.normalizedValue = Prefs.GetVolume(EAudioType.SFX);

		// Listeners are added after the stored values are applied, so those assignments trigger no
		// handler.
		sliderMusic.onValueChanged.AddListener(OnMusicValueChanged);
		sliderSfx.onValueChanged.AddListener(OnSfxValueChanged);

		// The SFX slider plays sfxDragEndedClip once each time a drag ends, not on every value
		// change.
		sliderSfx.onDragEnded += OnSfxDragEnded;

		// Notifications
		notificationToggle.isOn = Prefs.GetNotificationsEnabled();

		notificationToggle.onValueChanged.AddListener(OnNotificationToggleChanged);

		// Previous and next language button
		previousLanguageButton.onClicked += OnPreviousLanguageButtonClicked;
		nextLanguageButton.onClicked += OnNextLanguageButtonClicked;

		// Back
		buttonBack.onClicked += OnBackButtonClicked;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Sliders
		sliderMusic.onValueChanged.RemoveListener(OnMusicValueChanged);
		sliderSfx.onValueChanged.RemoveListener(OnSfxValueChanged);

		sliderSfx.onDragEnded -= OnSfxDragEnded;

		// Notifications
		notificationToggle.onValueChanged.RemoveListener(OnNotificationToggleChanged);

		// Previous and next language button
		previousLanguageButton.onClicked -= OnPreviousLanguageButtonClicked;
		nextLanguageButton.onClicked -= OnNextLanguageButtonClicked;

		// Back
		buttonBack.onClicked -= OnBackButtonClicked;
	}

	void OnMusicValueChanged(float value)
	{
		// Volume changes are dropped while no AudioPlayer instance exists.
		if(AudioPlayer.Instance != null)
		{
			AudioPlayer.Instance.SetMusicVolume(value);
		}
	}

	void OnSfxValueChanged(float value)
	{
		if(AudioPlayer.Instance != null)
		{
			AudioPlayer.Instance.SetSfxVolume(value);
		}
	}

	void OnSfxDragEnded()
	{
		if(UIAudioController.Instance != null)
		{
			UIAudioController.Instance.PlaySfx(sfxDragEndedClip);
		}
	}

	void OnNotificationToggleChanged(bool value)
	{
		// The toggle value is written to Prefs at once.
		Prefs.SetNotificationsEnabled(value);
	}

	// Language 
	void OnPreviousLanguageButtonClicked(params object[] objs)
	{
		// Each click steps Localization one language back; the next button steps it forward.
		Localization.SetPreviousLanguage();
	}

	void OnNextLanguageButtonClicked(params object[] objs)
	{
		Localization.SetNextLanguage();
	}

	// Back/close
	void OnBackButtonClicked(params object[] objs)
	{
		// Back goes through Close rather than SetVisibility, so any Close override applies.
		Close();
	}
}
