/*
 * Schedules three reminder notifications while the app is paused and clears them when it resumes.
 * Start picks the Android service on Android and a logging service elsewhere, fetches the
 * localized title and three bodies once, and clears anything left pending. Reminders fire at 18:00
 * local time, spaced four days apart below save value "PurchasedLevel" 80 and seven days apart
 * otherwise.
 */
using System;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
	private const string NotificationTitleStringID = "NOTIFY_TITLE";
	private const string NotificationBody1StringID = "NOTIFY_BODY1";
	private const string NotificationBody2StringID = "NOTIFY_BODY2";
	private const string NotificationBody3StringID = "NOTIFY_BODY3";

	private const string NotificationId1 = "1";
	private const string NotificationId2 = "2";
	private const string NotificationId3 = "3";

	private INotificationService notificationService;

	private string title;
	private string body1;
	private string body2;
	private string body3;

	private void Start()
	{
		notificationService = Application.platform == RuntimePlatform.Android ? new NotificationServiceAndroid() : new NotificationServiceEditor();

		// These strings are read only once here, so a later language change does not alter
		// scheduled notification text.
		title = LocalizationManager.Instance.GetLocalizedString(NotificationTitleStringID);
		body1 = LocalizationManager.Instance.GetLocalizedString(NotificationBody1StringID);
		body2 = LocalizationManager.Instance.GetLocalizedString(NotificationBody2StringID);
		body3 = LocalizationManager.Instance.GetLocalizedString(NotificationBody3StringID);

		// Clearing at start removes reminders left from an earlier session, since the app is
		// running again.
		ClearNotifications();
	}

	private void ClearNotifications()
	{
		notificationService.ClearLocalNotifications();
		notificationService.RemoveLocalNotification(NotificationId1);
		notificationService.RemoveLocalNotification(NotificationId2);
		notificationService.RemoveLocalNotification(NotificationId3);
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			// The base time is today at 18:00 local time, and all three dates are offsets from it.
			DateTime firstDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 18, 0, 0);

			DateTime secondDate;
			DateTime thirdDate;
			// Each date builds on the previous one: pausing on day D gives D+4, D+8 and D+12 below
			// 80, or D+7, D+14 and D+21 from 80 on.
			if (GameSaveManager.Instance.GetInt("PurchasedLevel", 0) < 80)
            {
				firstDate = firstDate.AddDays(4);
				secondDate = firstDate.AddDays(4);
				thirdDate = secondDate.AddDays(4);
			}
			else
            {
				firstDate = firstDate.AddDays(7);
				secondDate = firstDate.AddDays(7);
				thirdDate = secondDate.AddDays(7);
			}

			notificationService.ScheduleLocalNotification(NotificationId1, firstDate, title, body1);
			notificationService.ScheduleLocalNotification(NotificationId2, secondDate, title, body2);
			notificationService.ScheduleLocalNotification(NotificationId3, thirdDate, title, body3);
		}
		else
		{
			ClearNotifications();
		}
	}
}
