// Stand-in for the Heyzap ads SDK: calls are written to the log and recorded in HeyzapAds.Calls.
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
	public static class HeyzapAds
	{
		public static readonly List<string> Calls = new List<string>();

		public static void Start(string publisher_id, int options) { Record("Start " + publisher_id + " " + options); }
		public static void ShowMediationTestSuite() { Record("ShowMediationTestSuite"); }

		internal static void Record(string call)
		{
			Calls.Add(call);
			Debug.Log("Heyzap: " + call);
		}
	}

	public static class HZInterstitialAd
	{
		public static void Fetch() { HeyzapAds.Record("HZInterstitialAd.Fetch"); }
		/// <summary>
		/// Only recorded here; Heyzap shows an ad.
		/// </summary>
		public static void Show() { HeyzapAds.Record("HZInterstitialAd.Show"); }
	}
}
