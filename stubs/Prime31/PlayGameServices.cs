// Stand-in for Prime31's Play Game Services: signs in the one local player the Player configures
// (LocalPlayerId/LocalPlayerName); with none configured, authentication fails. Unlocked achievements are recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class GPGPlayerInfo
	{
		public string playerId;
		public string name;
	}

	public static class GPGManager
	{
		public static event Action<string> authenticationSucceededEvent;
		public static event Action<string> authenticationFailedEvent;
		public static event Action userSignedOutEvent;
		public static event Action<string, string> incrementAchievementFailedEvent;
		public static event Action<string, bool> incrementAchievementSucceededEvent;

		internal static void RaiseAuthentication(bool success, string message)
		{
			if (success) authenticationSucceededEvent?.Invoke(message);
			else authenticationFailedEvent?.Invoke(message);
		}

		internal static void RaiseSignedOut() { userSignedOutEvent?.Invoke(); }
	}

	public static class PlayGameServices
	{
		public static string LocalPlayerId;
		public static string LocalPlayerName;
		public static readonly List<string> UnlockedAchievements = new List<string>();
		public static int AchievementsShown;

		static bool signedIn;

		public static void authenticate() { SignIn(); }
		public static void attemptSilentAuthentication() { SignIn(); }
		public static bool isSignedIn() { return signedIn; }

		public static GPGPlayerInfo getLocalPlayerInfo()
		{
			return signedIn ? new GPGPlayerInfo { playerId = LocalPlayerId, name = LocalPlayerName } : null;
		}

		public static void signOut()
		{
			signedIn = false;
			Debug.Log("PlayGameServices: signed out");
			GPGManager.RaiseSignedOut();
		}

		/// <summary>
		/// showsCompletionNotification is ignored and no toast appears; each id is only stored
		/// once.
		/// </summary>
		public static void unlockAchievement(string achId, bool showsCompletionNotification = true)
		{
			if (!UnlockedAchievements.Contains(achId)) UnlockedAchievements.Add(achId);
			Debug.Log("PlayGameServices: unlocked achievement " + achId);
		}

		public static void showAchievements()
		{
			// No achievements screen opens in this stub; the call is only counted.
			AchievementsShown++;
			Debug.Log("PlayGameServices: show achievements");
		}

		static void SignIn()
		{
			signedIn = !string.IsNullOrEmpty(LocalPlayerId);
			Debug.Log("PlayGameServices: " + (signedIn ? "signed in " + LocalPlayerId : "no local player"));
			// Raised at once, unlike the plugin's sign-in, which answers later.
			GPGManager.RaiseAuthentication(signedIn, signedIn ? LocalPlayerId : "No local player");
		}
	}
}
