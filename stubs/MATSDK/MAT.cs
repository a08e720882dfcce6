// Stand-in for the MobileAppTracking (TUNE) SDK: calls and measured events are written to the log and recorded in
// MATBinding.Calls.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MATSDK
{
	public class MATItem
	{
		public string name;
		public MATItem(string name) { this.name = name; }
	}

	public class MATEvent
	{
		public string name;
		public MATItem[] eventItems;
		public string receipt;
		public string receiptSignature;
		public MATEvent(string name) { this.name = name; }
	}

	public static class MATBinding
	{
		public static readonly List<string> Calls = new List<string>();

		/// <summary>
		/// The conversion key is ignored and only the advertiser id is recorded, whereas the real
		/// SDK passes both ids to its native tracker.
		/// </summary>
		public static void Init(string advertiserId, string conversionKey) { Record("Init " + advertiserId); }
		public static void AutomateIapEventMeasurement(bool automate) { Record("AutomateIapEventMeasurement " + automate); }
		public static void MeasureSession() { Record("MeasureSession"); }
		public static void SetDeepLink(string deepLinkUrl) { Record("SetDeepLink " + deepLinkUrl); }
		public static void SetFacebookUserId(string facebookUserId) { Record("SetFacebookUserId " + facebookUserId); }

		public static void MeasureEvent(MATEvent tuneEvent)
		{
			string items = tuneEvent.eventItems == null ? "" : string.Join(",", tuneEvent.eventItems.Select(i => i.name));
			Record("MeasureEvent " + tuneEvent.name + " [" + items + "]");
		}

		static void Record(string call)
		{
			Calls.Add(call);
			Debug.Log("MAT: " + call);
		}
	}
}
