// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad network; an ad shown "plays" at once
// to its end (Finished), and a banner is loaded as soon as it is asked to load.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool initialized;

        public static void Initialize(string gameId, bool testMode)
        {
            initialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return initialized;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Ad shown: " + placementId);
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(ShowResult.Finished);
            }
        }

        public static class Banner
        {
            public static bool isLoaded { get; private set; }

            public static void Load(string placementId)
            {
                isLoaded = true;
            }

            // Nothing is drawn here, so showing and hiding change nothing.
            public static void Show(string placementId)
            {
            }

            public static void Hide()
            {
            }
        }
    }
}
