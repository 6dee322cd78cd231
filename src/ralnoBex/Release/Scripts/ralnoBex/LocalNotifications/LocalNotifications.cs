/*
 * A lazily created singleton that forwards init, clear and schedule calls to the Java
 * notifications plugin, fetching the plugin's instance on every call. Scheduling converts the date
 * to Unix epoch milliseconds.
 */
using UnityEngine;
using System;

namespace ralnoBex {
	// Local notifications through the Java plugin; a notification scheduled with a key replaces the earlier one with that key.
	public class LocalNotifications {
		//--------------------------------

		static LocalNotifications _instance;
		public static LocalNotifications Instance {
			get {
				if (_instance == null) {
					_instance = new LocalNotifications();
				}
				return _instance;
			}
		}

		static void CallNative(string method, params object[] args) {
			using (AndroidJavaClass jo = new AndroidJavaClass("com.ralnobex.notifications.uxLocalNotifications")) {
				jo.CallStatic<AndroidJavaObject>("getInstance").Call(method, args);
			}
		}

		//--------------------------------

		public void Init() {
			CallNative("init");
		}

		public void Clear() {
			CallNative("clear");
		}

		public void ScheduleNotification(string key, string text, int badge, DateTime notificationDate) {
			// Milliseconds since the Unix epoch in UTC. ToUniversalTime shifts Local and
			// Unspecified values to UTC first; it leaves Utc values as they are.
			long utcMillis = (long)(notificationDate.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
			CallNative("schedule", key, text, badge, utcMillis);
		}

		//--------------------------------
	}

} // namespace ralnoBex
