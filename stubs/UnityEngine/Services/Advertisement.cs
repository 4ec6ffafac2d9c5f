// Stand-in for Unity Ads: initialises, but an ad is never ready and Show reports Failed.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        public static bool isSupported => true;
        public static bool isShowing => false;
        public static string version => "stand-in";

        public static void Initialize(string gameId, bool testMode = false)
        {
            isInitialized = true;
        }

        public static bool IsReady(string placementId = null)
        {
            return false;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            showOptions.resultCallback?.Invoke(ShowResult.Failed);
        }
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
