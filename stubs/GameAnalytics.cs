// Stand-in for the GameAnalytics SDK: events are only printed.
using System;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Start, Complete }

    public static class GameAnalytics
    {
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Console.WriteLine("[gameanalytics] progression " + progressionStatus + " " + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            Console.WriteLine("[gameanalytics] progression " + progressionStatus + " " + progression01 + " " + progression02);
        }

        public static void NewDesignEvent(string eventName) { Console.WriteLine("[gameanalytics] design " + eventName); }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Console.WriteLine("[gameanalytics] design " + eventName + " " + eventValue);
        }
    }
}
