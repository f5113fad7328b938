/*
 * Schedules, clears and cancels Android notifications by calling static methods of a Java class
 * through Unity's AndroidJavaClass bridge. Each call creates a fresh class handle, and string ids
 * are converted to integers for the Java side.
 */
using System;
using UnityEngine;

public class NotificationServiceAndroid : INotificationService
{
	private const string fullClassName = "net.agasper.unitynotification.UnityNotificationManager";

	public void ScheduleLocalNotification(string id, DateTime fireDate, string title, string alertBody)
	{
		AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);

		if (notificationManager != null)
		{
			// The Java call takes a delay from now rather than a date, so a fireDate in the past
			// yields a negative delay.
			TimeSpan timeDiff = fireDate.Subtract(DateTime.Now);
			// Convert.ToInt32 throws FormatException if the id is not numeric.
			int intID = Convert.ToInt32(id);

			// The cast applies before the multiply, so fractional seconds are dropped: 3.7 seconds
			// becomes 3 and then 3000 ms.
			notificationManager.CallStatic(	"SetNotification",
											intID,
											(long)timeDiff.TotalSeconds * 1000,
											title,      //message title
											alertBody,  //long mesage
											alertBody,  //marquee message
											1,          //notification icon
											1,          //play sound on notification
											1,          //display alert when there is marquee
											string.Empty,         //sound url
											"notify_icon_small",
											0x010101,
											Application.identifier);
		}
	}

	public void ClearLocalNotifications()
	{
		AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);
		if (notificationManager != null)
		{
			notificationManager.CallStatic("ClearShowingNotifications");
		}
	}

	public void RemoveLocalNotification(string id)
	{
		AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);
		if (notificationManager != null)
		{
			// Cancels a scheduled notification by the same integer id that was used to schedule
			// it.
			notificationManager.CallStatic("CancelPendingNotification", Convert.ToInt32(id));
		}
	}
}
