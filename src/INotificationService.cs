using System;

/// <summary>
/// A platform's local notification service
/// </summary>
public interface INotificationService
{
	void ScheduleLocalNotification(string id, DateTime fireDate, string title, string alertBody);
	void ClearLocalNotifications();
	void RemoveLocalNotification(string id);
}
