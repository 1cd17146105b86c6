// Stand-ins for the Unity engine's social platform and analytics services. No player is signed in,
// so every report answers false; the UIs and events only print what they were asked.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
    public static class Social
    {
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Console.WriteLine("[social] report score " + score + " on " + board);
            callback(false);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Console.WriteLine("[social] report progress " + achievementID + " " + progress);
            callback(false);
        }

        public static void ShowLeaderboardUI() { Console.WriteLine("[social] show leaderboard"); }
        public static void ShowAchievementsUI() { Console.WriteLine("[social] show achievements"); }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("[analytics] " + customEventName + " " + string.Join(", ", eventData));
        }
    }
}
