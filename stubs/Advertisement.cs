// Stand-in for the ad network, not a real ad service: each ad is only printed and recorded.
// A rewarded video plays to its end unless a test's own call sets how it ends.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ads
{
    public enum ShowResult { Finished, Skipped, Failed }

    public static class Advertisement
    {
        public static ShowResult nextResult = ShowResult.Finished;
        public static readonly List<string> shown = new List<string>();

        public static void Show(string placement, Action<ShowResult> ended)
        {
            shown.Add(placement);
            Debug.Log("ad: " + placement);
            ended?.Invoke(nextResult);
        }
    }
}
