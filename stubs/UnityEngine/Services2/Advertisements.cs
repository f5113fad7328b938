// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service here that never has an ad ready.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    /// <summary>No ad is ever ready; Show calls back Failed at once.</summary>
    public static class Advertisement
    {
        public static bool IsReady(string placementId) => false;
        public static void Show(string placementId, ShowOptions showOptions) => showOptions?.resultCallback?.Invoke(ShowResult.Failed);
    }
}
