using System;
using Prime31;
using UnityEngine;

/// <summary>
/// Rate-my-app and feedback mail over Prime31 Etcetera (Android). Keeps when the player was last asked and
/// whether asking is disabled in the prefs.
/// </summary>
public static class EtceteraHelper
{
	public enum EReviewRespons : byte
	{
		Rate = 0,
		Later,
		Never
	}

	private const string KeyDisabled = "RateMyApp_Disabled";
	private const string KeyLastAsked = "RateMyApp_LastAsked";

	public static event Action<EReviewRespons> onAskForReviewRespond;

	public static bool AskForReviewAllowed
	{
		get { return !CPlayerPrefs.GetBoolean(KeyDisabled, false); }
	}

	public static DateTime AskForReviewLastTime
	{
		get { return Prefs.GetDateTime(KeyLastAsked); }
	}

	public static void ShowRateMyApp(string title, string message)
	{
		// The game's own form already asked; the player chose to rate, so the store page opens and we stop asking.
		EtceteraAndroid.askForReviewNow(title, message);
		SetAsked(true);
		Respond(EReviewRespons.Rate);
	}

	public static void AskLater()
	{
		SetAsked(false);
		Respond(EReviewRespons.Later);
	}

	public static void DisableRateMyApp()
	{
		SetAsked(true);
		Respond(EReviewRespons.Never);
	}

	public static bool IsEmailAvailable()
	{
		return Application.platform == RuntimePlatform.Android;
	}

	public static void SendEmail(string to, string subject, string body)
	{
		EtceteraAndroid.showEmailComposer(to, subject, body, false);
	}

	private static void SetAsked(bool disable)
	{
		Prefs.SetDateTime(KeyLastAsked, DateTime.UtcNow, CPlayerPrefs.EPriority.Normal);
		if (disable)
			CPlayerPrefs.SetBoolean(KeyDisabled, true, CPlayerPrefs.EPriority.Normal);
	}

	private static void Respond(EReviewRespons respons)
	{
		if (onAskForReviewRespond != null)
			onAskForReviewRespond(respons);
	}
}
