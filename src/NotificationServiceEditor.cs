/*
 * Implements the notification service by only writing each call and its arguments to the Unity
 * log, so the scheduling flow can be followed without a device.
 */
using System;
using UnityEngine;

public class NotificationServiceEditor : INotificationService
{
	public void ScheduleLocalNotification(string id, DateTime fireDate, string title, string alertBody)
	{
		Debug.Log("ScheduleLocalNotification, id: " + id + ", fireDate: " + fireDate + ", title: " + title + ", alertBody: " + alertBody);
	}

	public void ClearLocalNotifications()
	{
		Debug.Log("ClearLocalNotifications");
	}

	public void RemoveLocalNotification(string id)
	{
		Debug.Log("RemoveLocalNotification, id: " + id);
	}
}
