// Stand-in for the Chartboost ads SDK wrapper: shows nothing; remembers the interstitials asked for (so the ad gates can be checked).
using System.Collections.Generic;
using UnityEngine;

public static class CBWrapper
{
    public static readonly List<string> RequestedInterstitials = new List<string>();

    public static void ShowInterstitial(string location)
    {
        RequestedInterstitials.Add(location);
        Debug.Log("CBWrapper: no ads in this build; interstitial '" + location + "' not shown");
    }
}
