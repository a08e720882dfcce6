// Stand-in for Prime31's Facebook plugin: signs in the one local user the Player configures (LocalUserId/Name/
// AccessToken); with none configured, login fails. Dialogs are recorded in FacebookCombo.Calls and succeed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class P31Error
	{
		public string message;
		public int code;
	}

	public class FacebookMeResult
	{
		public string id;
	}

	public class FacebookGameRequestContent
	{
		public string title;
		public string message;
		public List<string> recipients;
	}

	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<Dictionary<string, object>> gameDialogSucceededEvent;
		public static event Action<P31Error> gameDialogFailedEvent;
		public static event Action<string> shareDialogSucceededEvent;
		public static event Action<P31Error> shareDialogFailedEvent;

		internal static void RaiseLogin(P31Error error)
		{
			if (error == null) sessionOpenedEvent?.Invoke();
			else loginFailedEvent?.Invoke(error);
		}

		internal static void RaiseGameDialog(Dictionary<string, object> result) { gameDialogSucceededEvent?.Invoke(result); }
	}

	public static class FacebookCombo
	{
		public static string LocalUserId;
		public static string LocalUserName;
		public static string LocalAccessToken;
		public static string AppLaunchUrl = string.Empty;
		public static readonly List<string> Calls = new List<string>();

		internal static bool sessionValid;
		static int requests;

		public static void init() { Record("init"); }

		public static void loginWithReadPermissions(string[] permissions)
		{
			Record("loginWithReadPermissions " + string.Join(",", permissions));
			sessionValid = !string.IsNullOrEmpty(LocalUserId);
			// The login result is raised before this call returns, unlike the plugin, which
			// answers only after the native login flow finishes.
			FacebookManager.RaiseLogin(sessionValid ? null : new P31Error { code = 1, message = "No local Facebook user" });
		}

		public static void logout()
		{
			Record("logout");
			sessionValid = false;
		}

		public static bool isSessionValid() { return sessionValid; }
		public static string getAccessToken() { return sessionValid ? LocalAccessToken ?? string.Empty : string.Empty; }
		public static string getAppLaunchUrl() { return AppLaunchUrl; }

		public static void showAppInviteDialog(string appLinkUrl, string previewImageUrl = null)
		{
			Record("showAppInviteDialog " + appLinkUrl + " " + previewImageUrl);
		}

		public static void showGameRequestDialog(FacebookGameRequestContent content)
		{
			List<string> to = content.recipients ?? new List<string>();
			Record("showGameRequestDialog " + content.title + "|" + content.message + "|" + string.Join(",", to));
			FacebookManager.RaiseGameDialog(new Dictionary<string, object> { { "request", (++requests).ToString() }, { "to", new List<string>(to) } });
		}

		static void Record(string call)
		{
			Calls.Add(call);
			Debug.Log("Facebook: " + call);
		}
	}

	public class Facebook
	{
		static readonly Facebook _instance = new Facebook();
		public static Facebook instance { get { return _instance; } }

		public void getMe(Action<string, FacebookMeResult> completionHandler)
		{
			// The handler runs at once with no Graph request, and only the id is filled in.
			if (!FacebookCombo.sessionValid) completionHandler("No valid session", null);
			else completionHandler(null, new FacebookMeResult { id = FacebookCombo.LocalUserId });
		}

		public void fetchProfileImageForUserId(string userId, Action<Texture2D> completionHandler)
		{
			// userId is ignored: every user gets the same blank 50x50 texture, handed over at once
			// instead of downloaded.
			completionHandler(new Texture2D(50, 50, TextureFormat.RGB24, false, false));
		}
	}
}
