// Stand-in for Unity Ads: after Initialize an ad is ready, and Show plays it to the end (reports Finished).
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

        /// <summary>
        /// IsReady ignores placementId and Initialize ignores its arguments, so every placement is
        /// ready at once, whereas Unity Ads tracks readiness per placement.
        /// </summary>
        public static bool IsReady(string placementId = null)
        {
            return isInitialized;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            var result = isInitialized ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("Unity Ads: video " + (placementId ?? "default") + " " + result);
            showOptions.resultCallback?.Invoke(result);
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
