// Stand-in for the Unity Ads 1.x package: no ad network; an ad that is shown reports Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public bool pause { get; set; }
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool allowPrecache { get; set; }
        public static bool isInitialized { get; private set; }
        public static bool isSupported { get { return true; } }

        /// <summary>How many ads were shown, for the host's report.</summary>
        public static int shownCount { get; private set; }

        public static void Initialize(string appId, bool testMode = false) { isInitialized = true; }

        public static void Show(string zoneId = null, ShowOptions options = null)
        {
            shownCount++;
            Console.WriteLine("[Ad shown]");
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
