// Stands in for Unity Ads (UnityEngine.Advertisements), a service that can't be had here:
// an ad is ready and a shown ad ends Finished, unless a test sets isReady or result.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isReady = true;
        public static ShowResult result = ShowResult.Finished;

        public static bool IsReady(string placementId)
        {
            return isReady;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Ad shown: " + placementId + " (" + result + ")");
            options.resultCallback(result);
        }
    }
}
