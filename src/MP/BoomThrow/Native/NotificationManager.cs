/*
 * Schedules local reminder notifications when the app goes to the background or quits, and clears
 * them when it comes back, using day intervals from a CommonSetting asset; it also shows a
 * rate-the-app alert. InitNotificationManager must run first: until it sets _isInit, every public
 * and lifecycle method returns without doing anything.
 */
using PiecePuzzle.Sdb;
using UnityEngine;
using VoxelBusters.NativePlugins;
using RenneVio.Patterns;
using RenneVio.Sdb;

namespace MP.BoomThrow.Native
{
    public class NotificationManager : Singleton<NotificationManager>
    {
        private CommonSetting _commonSetting;
        private bool _isInit;
        public void InitNotificationManager()
        {
            // May be null, in which case SetLocalNotifications schedules nothing.
            _commonSetting = SdbManager.GetSdbOrNull<CommonSetting>();
            NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Alert | NotificationType.Badge |
                                                                    NotificationType.Sound);
            
            // Set before CancelAll, which returns early while _isInit is false.
            _isInit = true;
            CancelAll();
            NPBinding.NotificationService.RegisterForRemoteNotifications();
        }

        /// <summary>
        /// Builds a one-off reminder with the localized app name and push text, firing
        /// _fireAfterSec seconds from now in local time with a badge count of 1.
        /// </summary>
        private CrossPlatformNotification CreateNotification(long _fireAfterSec,
            eNotificationRepeatInterval _repeatInterval)
        {
            CrossPlatformNotification.iOSSpecificProperties iOSProperties =
                new CrossPlatformNotification.iOSSpecificProperties();
            iOSProperties.HasAction = true;
            iOSProperties.AlertAction = "Play!";
            iOSProperties.BadgeCount = 1;

            CrossPlatformNotification.AndroidSpecificProperties androidProperties =
                new CrossPlatformNotification.AndroidSpecificProperties();
            androidProperties.ContentTitle = I2.Loc.ScriptLocalization.appName;
            androidProperties.TickerText = I2.Loc.ScriptLocalization.appName;
            androidProperties.LargeIcon = "AppIcon.png";
            androidProperties.BadgeCount = 1;

            CrossPlatformNotification notification = new CrossPlatformNotification
            {
                AlertBody = I2.Loc.ScriptLocalization.push1,
                FireDate = System.DateTime.Now.AddSeconds(_fireAfterSec),
                RepeatInterval = _repeatInterval,
                iOSProperties = iOSProperties,
                AndroidProperties = androidProperties
            };

            return notification;
        }

        public void SetLocalNotifications()
        {
            if (!_isInit)
            {
                return;
            }
            
            if (_commonSetting == null)
            {
                return;
            }

            // Schedules one notification per listed day count, none of them repeating.
            foreach (var intervalDay in _commonSetting.localPushDayIntervals)
            {
                // Converts days to seconds in long arithmetic; 3 days gives 3 × 86400 = 259200.
                long fireAfterSec = intervalDay * 60L * 60L * 24L;
                var notification = CreateNotification(fireAfterSec, eNotificationRepeatInterval.NONE);
                NPBinding.NotificationService.ScheduleLocalNotification(notification);
            }
        }

        /// <summary>
        /// Going to the background schedules the reminders, and returning cancels them and clears
        /// the badge, so reminders fire only while the app is not in use.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (!_isInit)
            {
                return;
            }
            if (pause)
            {
                SetLocalNotifications();
            }
            else
            {
                CancelAll();
            }
            
        }

        /// <summary>
        /// Cancels first so reminders scheduled on a preceding pause are not added twice.
        /// </summary>
        private void OnApplicationQuit()
        {
            if (!_isInit)
            {
                return;
            }
            CancelAll();
            SetLocalNotifications();
        }

        public void CancelAll()
        {
            if (!_isInit)
            {
                return;
            }
            NPBinding.Utility.SetApplicationIconBadgeNumber(0);
            NPBinding.NotificationService.ClearNotifications();
            NPBinding.NotificationService.CancelAllLocalNotification();
            
        }

        /// <summary>
        /// The positive button opens the store review page: the iOS page on iPhone, otherwise the
        /// Google Play page built from the same store identifier; the neutral button only closes
        /// the alert.
        /// </summary>
        public void ShowRateApp()
        {
            if (!_isInit)
            {
                return;
            }
            new PaperPlaneTools.Alert(I2.Loc.ScriptLocalization.reviewTitle, I2.Loc.ScriptLocalization.reviewDesc)
                .SetPositiveButton(I2.Loc.ScriptLocalization.reviewRate, () =>
                {
                    var url = $"https://play.google.com/store/apps/details?id={NPSettings.Application.StoreIdentifier}";
                    switch (Application.platform)
                    {
                        case RuntimePlatform.IPhonePlayer:
                            url = $"itms-apps://itunes.apple.com/app/id{NPSettings.Application.StoreIdentifier}?action=write-review";
                            break;
                    }
                    Application.OpenURL(url);
                })
                .SetNeutralButton(I2.Loc.ScriptLocalization.reviewClose, null)
                .Show();
        }
    }
}
