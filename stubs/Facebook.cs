// Stand-in for the Facebook SDK. Nothing initialises it, so IsInitialized stays false; an app event
// is only printed.
using System;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get { return false; } }

        public static void LogAppEvent(string logEvent) { Console.WriteLine("[facebook] " + logEvent); }
    }
}
