/*
 * Wraps the Prime31 Facebook plugin in one static API for login, identity, profile images and
 * invite or game-request dialogs. The static constructor starts the plugin and hooks its events
 * once, on the first use of the class in play mode. From then on each plugin event is forwarded to
 * the matching public Action field, if one is set. GetMyID and GetProfileImage instead take a
 * callback per call and turn the plugin's result into a success flag, a value and a message.
 */
using System;
using UnityEngine;
using FFJson;
using Prime31;
using System.Collections.Generic;

public static class Facebook
{
	#region Public Keypoints
	
	/// <summary>
	/// Defaults used only by the parameterless ShowAppInviteDialog overload.
	/// </summary>
	private const string appLinkUrl = "https://fb.me/APP_LINK_ID";
	private const string imageUrl = "https://images.example/invite_preview.jpg";
	
	public delegate void OnGetMyID(Boolean success, Int64 userId, String message);
	public delegate void OnGetMyImage(Boolean success, Texture2D texture, String message);
	
	#endregion
	
	#region Callbacks
	/// <summary>
	/// Arguments are success, the plugin error code (0 on success) and a message.
	/// </summary>
	public static Action<Boolean, Int32, String> onLogin;
	public static Action<Boolean, Int32, String> onReauthorization;

	public static Action<Dictionary<string, object>> onGameDialogSucceded;
	public static Action<Int32, String> onGameDialogFailed;

	public static Action<String> onShareDialogSucceeded;
	public static Action<Int32, String> onShareDialogFailed;

	#endregion
	
	#region Initialization
	/// <summary>
	/// A static constructor runs only once, so if the class is first touched outside play mode the
	/// early return means these handlers are not hooked until the domain reloads.
	/// </summary>
	static Facebook()
	{
		// We don't need this to happen on the editor or during the build pipeline
		if(!Application.isPlaying)
			return;

		FacebookCombo.init();

		// Add our events to Prime31's.
		FacebookManager.sessionOpenedEvent += OnLoginSucceeded;
		FacebookManager.loginFailedEvent += OnLoginFailed;
		// Session-open and login-failed events each feed both the login and the reauthorization
		// handlers, so a listener on both Actions gets two calls for one event.
		FacebookManager.sessionOpenedEvent += OnReauthorizationSucceeded;
		FacebookManager.loginFailedEvent += OnReauthorizationFailed;
		FacebookManager.gameDialogSucceededEvent += OnGameDialogSucceded;
		FacebookManager.gameDialogFailedEvent += OnGameDialogFailed;
		FacebookManager.shareDialogSucceededEvent += OnShareDialogSucceded;
		FacebookManager.shareDialogFailedEvent += OnShareDialogFailed;
	}
	#endregion
	
	#region Public Functions
	
	// Logins into facebook
	public static void Login()	{
		// Requests only the email and user_friends read permissions.
		FacebookCombo.loginWithReadPermissions(new string[] { "email", "user_friends" });
	}
	
	// Logouts from facebook
	public static void Logout() {
		FacebookCombo.logout();
	}
	
	// Is Facebook currently running on a particular device
	public static Boolean IsSupported() {
		// The Windows editor counts as supported alongside Android and iOS; every other platform
		// returns false.
		return Application.platform == RuntimePlatform.Android ||
				Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.WindowsEditor;
	}
	
	// Is Facebook currently available? Not attached to internet connection
	public static Boolean IsSessionValid() {
		return FacebookCombo.isSessionValid();
	}
	
	// Gets facebook access token
	public static String GetAccessToken() {
		return FacebookCombo.getAccessToken();
	}
	
	// Gets our own ID through Facebook
	public static void GetMyID(OnGetMyID method) {
		// Check if null
		if(method == null) {
			Debug.LogWarning("Method field is mandatory for this call");
			return;
		}
		
		// Get Me
		Prime31.Facebook.instance.getMe((error, result) => {
			// Either an error or a null result counts as failure; the plugin's error text is
			// passed on when present, otherwise a fixed message.
			if(error != null || result == null) {
				method(false, 0, error != null ? error : "Missing result");
				return;
			}
			
			// Parse to an Int64
			Int64 value;
			// The plugin returns the id as a string; a value that does not parse as Int64 reports
			// failure with an id of 0.
			if(Int64.TryParse(result.id, out value)) {
				method(true, value, "Success!");
				return;
			}
			
			// Failed to Parse
			method(false, 0, "Failed to parse id");
		});
	}
	
	// Gets our own profile image
	public static void GetProfileImage(Int64 id, OnGetMyImage method) {
		// Check if null
		if(method == null) {
			Debug.LogWarning("Method field is mandatory for this call");
			return;
		}
		
		// Fetch the profile image
		Prime31.Facebook.instance.fetchProfileImageForUserId(id.ToString(), texture => {
			
			// Did we get a texture?
			if(texture != null) {
				method(true, texture, "Success!");
				return;
			}
			
			// Failed to get a texture
			method(false, null, "Image was null");
		});
	}
	
	public static void ShowAppInviteDialog()
	{
		FacebookCombo.showAppInviteDialog(appLinkUrl, imageUrl);
	}

	/// <summary>
	/// Overload for callers with their own link; the preview image defaults to an empty string.
	/// </summary>
	public static void ShowAppInviteDialog(string appLinkUrl, string previewImageUrl = "")
	{
		FacebookCombo.showAppInviteDialog(appLinkUrl, previewImageUrl);
	}

	public static void ShowGameDialog(string title, string message, List<string> recipients)
	{
		FacebookGameRequestContent content = new FacebookGameRequestContent();
		content.title = title;
		content.message = message;
		// The caller's list is stored by reference, so changes to it before the dialog reads it
		// will show up.
		content.recipients = recipients;

		FacebookCombo.showGameRequestDialog(content);
	}

	public static string GetAppLaunchUrl()
	{
		return FacebookCombo.getAppLaunchUrl();
	}
	#endregion
	
	#region Event Handling

	private static void OnLoginSucceeded ()
	{
		if(onLogin != null)
			onLogin(true, 0, "Success!");
	}

	private static void OnLoginFailed (P31Error obj)
	{
		if(onLogin != null)
			onLogin(false, obj.code, obj.message);
	}

	private static void OnReauthorizationSucceeded()
	{
		if(onReauthorization != null)
			onReauthorization(true, 0, "Success!");
	}
	
	private static void OnReauthorizationFailed(P31Error obj)
	{
		if(onReauthorization != null)
			onReauthorization(false, obj.code, obj.message);
	}

	private static void OnShareDialogFailed (P31Error obj)
	{
		if(onShareDialogFailed != null)
			onShareDialogFailed(obj.code, obj.message);
	}

	private static void OnShareDialogSucceded (string obj)
	{
		if(onShareDialogSucceeded != null)
			onShareDialogSucceeded(obj);
	}

	private static void OnGameDialogFailed (P31Error obj)
	{
		if(onGameDialogFailed != null)
			onGameDialogFailed(obj.code, obj.message);
	}

	/// <summary>
	/// Only this success handler also writes a debug log line.
	/// </summary>
	private static void OnGameDialogSucceded (Dictionary<string, object> obj)
	{
		Debug.Log("On Game dialog succeded in facebook");
		if(onGameDialogSucceded != null)
			onGameDialogSucceded(obj);
	}
	#endregion
}
