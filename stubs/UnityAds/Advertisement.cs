// Stand-in for the Unity Ads plug-in (not available): no ad network is reached, so every ad reports Failed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isSupported
        {
            get { return true; }
        }

        public static void Initialize(string appId, bool testMode)
        {
        }

        public static void Show(string zoneId, ShowOptions options)
        {
            Debug.Log("Ads: ad not shown (no ad network)");
            if (options != null && options.resultCallback != null)
                options.resultCallback(ShowResult.Failed);
        }
    }
}
