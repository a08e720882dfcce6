// Stand-in for Prime31's Flurry plugin: every call is written to the log and recorded in FlurryAnalytics.Events.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
	public static class FlurryAnalytics
	{
		public static readonly List<string> Events = new List<string>();

		/// <summary>
		/// enableCrashReporting is ignored and nothing reaches Flurry; the plugin would start a
		/// real session with this key.
		/// </summary>
		public static void startSession(string apiKey, bool enableCrashReporting) { Record("startSession " + apiKey); }
		public static void onEndSession() { Record("endSession"); }
		public static void setUserID(string userId) { Record("setUserID " + userId); }
		public static void logEvent(string eventName, bool isTimed = false) { Record("logEvent " + eventName + (isTimed ? " (timed)" : "")); }

		public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed = false)
		{
			Record("logEvent " + eventName + (isTimed ? " (timed) " : " ") + Format(parameters));
		}

		public static void endTimedEvent(string eventName) { Record("endTimedEvent " + eventName); }
		public static void endTimedEvent(string eventName, Dictionary<string, string> parameters) { Record("endTimedEvent " + eventName + " " + Format(parameters)); }

		static string Format(Dictionary<string, string> parameters)
		{
			return parameters == null ? "{}" : "{" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
		}

		static void Record(string line)
		{
			Events.Add(line);
			Debug.Log("Flurry: " + line);
		}
	}
}
