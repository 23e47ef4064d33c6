using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The device's local reminders: each one scheduled is kept with its due time, title and message until it is
/// cancelled.
/// </summary>
public static class LocalNotificationManager {
	public class Notification {
		public DateTime Due;
		public string Title;
		public string Message;
	}

	private static readonly List<Notification> _scheduled = new List<Notification>();

	public static List<Notification> Scheduled {
		get { return _scheduled; }
	}

	public static void Init() {
		_scheduled.Clear();
	}

	/// <summary>
	/// Remote pushes need no set-up on this device; the local reminders are kept as they are.
	/// </summary>
	public static void PushwooshStart() {
	}

	public static void SendOnShotNotification(int delaySeconds, string title, string message) {
		Notification notification = new Notification();
		notification.Due = DateTime.Now.AddSeconds(delaySeconds);
		notification.Title = title;
		notification.Message = message;
		_scheduled.Add(notification);
		Debug.Log(string.Format("[Reminder scheduled] {0:yyyy-MM-dd HH:mm} {1}: {2}", notification.Due, title, message));
	}

	public static void CancelAllNotifications() {
		if (_scheduled.Count > 0) {
			Debug.Log(string.Format("[Reminders cancelled] {0}", _scheduled.Count));
		}
		_scheduled.Clear();
	}
}
