// Stand-in for Prime31's Etcetera (Android) local notifications, review dialog and mail composer: scheduled notifications are kept in
// EtceteraAndroid.Notifications until cancelled, and every call is recorded with its time in EtceteraAndroid.Calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title, subtitle;
		public string smallIcon, largeIcon;
		public int requestCode = -1;
		public bool isGroupSummary, vibrate;

		/// <summary>
		/// tickerText is ignored in this stub, while Prime31's configuration keeps it.
		/// </summary>
		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
		}
	}

	public static class EtceteraAndroid
	{
		public class Notification
		{
			public int id;
			public DateTime fireTime;
			public string title;
		}

		public static readonly List<Notification> Notifications = new List<Notification>();
		public static readonly List<string> Calls = new List<string>();
		static int nextId = 1000;

		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			int id = config.requestCode >= 0 ? config.requestCode : nextId++;
			Notifications.RemoveAll(n => n.id == id);
			var notification = new Notification { id = id, fireTime = DateTime.Now.AddSeconds(config.secondsFromNow), title = config.title };
			Notifications.Add(notification);
			Record("scheduleNotification " + id + " at " + notification.fireTime.ToString("s") + ": " + config.title + " / " + config.subtitle);
			return id;
		}

		public static void cancelNotification(int notificationId)
		{
			Notifications.RemoveAll(n => n.id == notificationId);
			Record("cancelNotification " + notificationId);
		}

		public static void cancelAllNotifications()
		{
			Notifications.Clear();
			Record("cancelAllNotifications");
		}

		public static void checkForNotifications() { Record("checkForNotifications"); }

		/// <summary>
		/// Neither the review dialog nor the mail composer is ever shown in this stub; both calls
		/// are only recorded and logged.
		/// </summary>
		public static void askForReviewNow(string title, string message, bool isAmazonAppStore = false) { Record("askForReviewNow " + title + " / " + message); }
		public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML, string attachmentFilePath = null) { Record("showEmailComposer " + toAddress + " / " + subject); }

		static void Record(string call)
		{
			Calls.Add(DateTime.Now.ToString("s") + " " + call);
			Debug.Log("Etcetera: " + call);
		}
	}
}
