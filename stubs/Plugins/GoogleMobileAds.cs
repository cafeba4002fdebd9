// Stand-in for the mobile ads SDK (GoogleMobileAds.Api): an interstitial that loads a frame later, logs when shown and is closed a frame after.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class InterstitialAd
    {
        public static int ShownCount;
        public event EventHandler<EventArgs> AdLoaded;
        public event EventHandler<EventArgs> AdClosed;
        readonly string adUnitId;
        bool loaded, destroyed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        // Finishes a frame later: IsLoaded turns true and AdLoaded is raised.
        public void LoadAd(AdRequest request)
        {
            PluginRunner.NextFrame(() =>
            {
                if (destroyed) return;
                loaded = true;
                if (AdLoaded != null) AdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded && !destroyed; }
        public void Destroy() { destroyed = true; }

        public void Show()
        {
            if (!IsLoaded()) return;
            loaded = false;
            ShownCount++;
            Debug.Log("InterstitialAd: ad shown (" + adUnitId + ")");
            PluginRunner.NextFrame(() =>
            {
                if (AdClosed != null) AdClosed(this, EventArgs.Empty);
            });
        }
    }
}
