// Stand-in for Cross Platform Native Plugins (VoxelBusters) NPBinding: local notifications and game services (sign-in, scores, leaderboard UI) kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VoxelBusters.NativePlugins
{
    public static class NPBinding
    {
        public static GameServices GameServices { get; private set; } = new GameServices();
        public static NotificationService NotificationService { get; private set; } = new NotificationService();
        public static NPUtility Utility { get; private set; } = new NPUtility();

        internal static void Reset()
        {
            GameServices = new GameServices();
            NotificationService = new NotificationService();
            Utility = new NPUtility();
        }
    }

    public class GameServices
    {
        public LocalUser LocalUser { get; } = new LocalUser();

        // what was asked (read by the host and tests): scores per leaderboard id, leaderboard UIs shown (null = all boards)
        public readonly Dictionary<string, List<long>> ReportedScores = new Dictionary<string, List<long>>();
        public readonly List<string> ShownLeaderboards = new List<string>();

        /// <summary>
        /// Always true here; the plug-in reports whether the device's game service can be used.
        /// </summary>
        public bool IsAvailable() => true;

        public void ShowLeaderboardUIWithGlobalID(string globalID, eLeaderboardTimeScope timeScope, Action<string> onClosed)
        {
            string error = CheckLeaderboard(globalID, globalID == null);
            if (error == null) ShownLeaderboards.Add(globalID);
            onClosed?.Invoke(error);
        }

        public void ReportScoreWithGlobalID(string globalID, long score, Action<bool, string> onCompletion)
        {
            string error = CheckLeaderboard(globalID, false);
            if (error == null)
            {
                if (!ReportedScores.TryGetValue(globalID, out var scores)) ReportedScores[globalID] = scores = new List<long>();
                scores.Add(score);
            }
            onCompletion?.Invoke(error == null, error);
        }

        private string CheckLeaderboard(string globalID, bool isAll)
        {
            if (!LocalUser.IsAuthenticated) return "local user is not authenticated";
            var boards = NPSettings.GameServicesSettings.LeaderboardMetadataCollection;
            if (!isAll && (boards == null || boards.All(b => b.GlobalID != globalID))) return "unknown leaderboard: " + globalID;
            return null;
        }
    }

    public class LocalUser
    {
        public bool IsAuthenticated { get; private set; }

        public void Authenticate(Action<bool, string> onCompletion)
        {
            // Sign-in always succeeds at once, with no platform dialog and no failure path.
            IsAuthenticated = true;
            onCompletion?.Invoke(true, null);
        }

        public void SignOut(Action<bool, string> onCompletion)
        {
            IsAuthenticated = false;
            onCompletion?.Invoke(true, null);
        }

        public override string ToString() => $"[LocalUser IsAuthenticated={IsAuthenticated}]";
    }

    public class NotificationService
    {
        // what was asked (read by the host and tests)
        public readonly List<CrossPlatformNotification> ScheduledNotifications = new List<CrossPlatformNotification>();

        /// <summary>
        /// Both registrations do nothing here, so no permission prompt is shown.
        /// </summary>
        public void RegisterNotificationTypes(NotificationType types) { }

        public void RegisterForRemoteNotifications() { }

        public void ScheduleLocalNotification(CrossPlatformNotification notification) => ScheduledNotifications.Add(notification);

        // removes the notifications already delivered (fire date passed)
        public void ClearNotifications() => ScheduledNotifications.RemoveAll(n => n.FireDate <= DateTime.Now);

        public void CancelAllLocalNotification() => ScheduledNotifications.Clear();
    }

    public class NPUtility
    {
        /// <summary>
        /// Does nothing; the plug-in sets the number on the app icon.
        /// </summary>
        public void SetApplicationIconBadgeNumber(int badgeNumber) { }
    }

    [Flags]
    public enum NotificationType
    {
        Badge = 1,
        Sound = 2,
        Alert = 4
    }

    public enum eNotificationRepeatInterval
    {
        NONE
    }

    public enum eLeaderboardTimeScope
    {
        WEEK
    }

    public class Score
    {
    }
}

namespace VoxelBusters.Utility
{
    public static class StringExtensions
    {
        public static string GetPrintableString(this string text) => text ?? "NULL";
    }
}
