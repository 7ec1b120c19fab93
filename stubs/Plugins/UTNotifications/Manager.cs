// Stand-in for the UTNotifications local-notification plugin: scheduled notifications are kept in a readable list
// (Manager.Instance.Scheduled); cancelling removes them.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
	public abstract class Manager
	{
		public class ScheduledNotification
		{
			public DateTime TriggerAt;
			public string Title;
			public string Text;
			public int Id;
			public IDictionary<string, string> UserData;
			public string Profile;
			public int BadgeNumber;
		}

		private class LocalManager : Manager { }

		private static Manager s_instance;

		public static Manager Instance { get { return s_instance ?? (s_instance = new LocalManager()); } }

		public readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();
		public int Badge { get; private set; }
		public bool Initialized { get; private set; }

		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
		{
			Initialized = true;
			return true;
		}

		public void SetBadge(int bandgeNumber) { Badge = bandgeNumber; }

		public void CancelAllNotifications() { Scheduled.Clear(); }

		public void CancelNotification(int id) { Scheduled.RemoveAll(n => n.Id == id); }

		/// <summary>
		/// Nothing is shown to the user when the time comes, and the notification only stays in
		/// Scheduled until it is cancelled.
		/// </summary>
		public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id, IDictionary<string, string> userData = null,
			string notificationProfile = null, int badgeNumber = -1)
		{
			CancelNotification(id);
			Scheduled.Add(new ScheduledNotification
			{
				TriggerAt = triggerDateTime, Title = title, Text = text, Id = id, UserData = userData, Profile = notificationProfile, BadgeNumber = badgeNumber
			});
		}
	}
}
