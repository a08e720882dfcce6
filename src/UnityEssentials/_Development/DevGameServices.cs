/*
 * Debug panel for exercising the GameServices API. Each button starts a login, logout, info or
 * achievement request, and GameServices events report the results back. Awake wires both the
 * button handlers and the service callbacks. Every message, from buttons and callbacks alike, goes
 * through AddOutputText, which keeps a rolling log and redraws it newest first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DevGameServices : MonoBehaviour
{
	[Header("Buttons (User)")]
	[SerializeField] private UIButton buttonUserLogin;
	[SerializeField] private UIButton buttonUserLoginSilently;
	[SerializeField] private UIButton buttonUserLogout;
	[SerializeField] private UIButton buttonUserInfo;

	[Header("Buttons (Achievements)")]
	[SerializeField] private UIButton buttonAchievementsGet;
	[SerializeField] private UIButton buttonAchievementSet;
	[SerializeField] private UIButton buttonAchievementShow;
	[SerializeField] private UIButton buttonAchievementReset;

	[Header("Texts (Input / Output)")]
	[SerializeField] private InputField input;
	[SerializeField] private Text output;

	/// <summary>
	/// Log entries kept in arrival order, oldest at index 0; AddOutputText reverses this order for
	/// display.
	/// </summary>
	private List<string> outputs = new List<string>();

	/// <summary>
	/// Caps the number of log entries kept; AddOutputText drops the oldest beyond this.
	/// </summary>
	private int maximumOutput = 10;

	
	private void Awake()
	{
		GameServices.onAuthenticated += OnGameServicesAuthenticated;
		GameServices.onAchievementLoaded += OnGameServicesAchievementLoaded;
		GameServices.onAchievementReported += OnGameServicesAchievementReported;

		buttonUserLogin.onClicked += OnButtonUserLoginPressed;
		buttonUserLoginSilently.onClicked += OnButtonUserLoginSilentlyPressed;
		buttonUserLogout.onClicked += OnButtonUserLogoutPressed;
		buttonUserInfo.onClicked += OnButtonUserInfoPressed;

		buttonAchievementsGet.onClicked += OnButtonAchievementsGetClicked;
		buttonAchievementSet.onClicked += OnButtonAchievementSetClicked;
		buttonAchievementShow.onClicked += OnButtonAchievementShowClicked;
		buttonAchievementReset.onClicked += OnButtonAchievementResetClicked;
	}
	
	
	private void OnButtonUserLoginPressed(params object[] objs)
	{
		AddOutputText("Attempting to login...");
		GameServices.Login();
	}

	private void OnButtonUserLoginSilentlyPressed(params object[] objs)
	{
		AddOutputText("Attempting to login...");
		GameServices.LoginSilently();
	}

	private void OnButtonUserLogoutPressed(params object[] objs)
	{
		AddOutputText("Attempting to logout...");
		GameServices.Logout();
	}

	private void OnButtonUserInfoPressed(params object[] objs)
	{
		string str = "Authenticated: " + GameServices.IsPlayerAuthenticated;
		str += "\nPlayer Alias: " + GameServices.PlayerAlias;
		str += "\nPlayer Identifier: " + GameServices.PlayerIdentifier;
		str += "\nIs Player Underage: " + GameServices.IsPlayerUnderage;

		AddOutputText(str);
	}

	private void OnButtonAchievementsGetClicked(params object[] objs)
	{
		AddOutputText("Attempting to get achievements...");
		GameServices.GetAchievements();
	}

	private void OnButtonAchievementSetClicked(params object[] objs)
	{
		// Input must be identifier_percent, e.g. "win_50" reports id "win" at 50. An identifier
		// that contains an underscore splits into more than two parts and is rejected. The percent
		// is parsed with the current culture.
		string[] strs = input.text.Split('_');
		if(strs.Length == 2)
		{
			string id = strs[0];
		
			float percent = 0f;
			
			if(float.TryParse(strs[1], out percent))
			{
				// Nothing is logged on success here; the outcome arrives later through
				// OnGameServicesAchievementReported.
				GameServices.ReportAchievement(id, percent, true);
			}
			else
				AddOutputText("Incorrect format: identifier_percent (string_float)");
		}
		else
			AddOutputText("Incorrect format: identifier_percent (string_float)");
	}

	private void OnButtonAchievementShowClicked(params object[] objs)
	{
		AddOutputText("Attempting to show achievements...");
		GameServices.ShowAchievements();
	}

	private void OnButtonAchievementResetClicked(params object[] objs)
	{
		AddOutputText("Attempting to reset achievements...");
		GameServices.ResetAchievements();
	}

	private void OnGameServicesAuthenticated(bool success, string message)
	{
		// The player fields are appended only on success, so a failed login shows just the flag
		// and the message.
		string str = "Authenticated <" + success + ">: " + message;
		if(success)
		{
			str += "\nAuthenticated: " + GameServices.IsPlayerAuthenticated;
			str += "\nPlayer Alias: " + GameServices.PlayerAlias;
			str += "\nPlayer Identifier: " + GameServices.PlayerIdentifier;
			str += "\nIs Player Underage: " + GameServices.IsPlayerUnderage;
		}

		AddOutputText(str);
	}

	/// <summary>
	/// arr is read only when success is true. Each achievement adds one line with its identifier,
	/// percent complete, completed flag, last report date and hidden flag.
	/// </summary>
	private void OnGameServicesAchievementLoaded(bool success, string message, GSAchievement[] arr)
	{
		string str = "Get achievements <" + success + ">: " + message;
		if(success)
		{
			for(int i = 0; i < arr.Length; i++)
			{
				GSAchievement a = arr[i];
				str += "\n" + a.identifier + ": " + a.percentComplete + " " + a.completed + " " + 
					   a.lastReportedDate.ToString("MM\\/dd\\/yyyy HH:mm") + " " + a.isHidden;
			}
		}


		AddOutputText(str);
	}

	private void OnGameServicesAchievementReported(bool success, string message)
	{
		string str = "Reported <" + success + ">: " + message;
		
		AddOutputText(str);
	}

	/// <summary>
	/// Appends str, trims the list to maximumOutput entries, then rebuilds the whole text with the
	/// newest entry first and a blank line after each entry.
	/// </summary>
	private void AddOutputText(string str)
	{
		outputs.Add(str);
		if(outputs.Count > maximumOutput)
		{
			// Removes only the overflow from the front; with 11 entries and a cap of 10, just
			// index 0 goes.
			outputs.RemoveRange(0, outputs.Count - maximumOutput);
		}

		string result = string.Empty;
		for(int i = outputs.Count - 1; i >= 0; i--)
		{
			result += outputs[i] + "\n\n";
		}

		output.text = result;
	}
}
