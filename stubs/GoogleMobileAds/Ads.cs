// Stand-in for Google Mobile Ads, not the ad service: only what Core.cs calls. A load succeeds at once
// unless the host has made loads fail; showing an ad answers at once. Nothing is shown or fetched.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>Host only: while true, every load fails.</summary>
        public static bool failLoads;

        public static void Initialize(string appId) { }

        /// <summary>Host only: a first start, with a fresh rewarded video and no ad on screen.</summary>
        public static void Reset()
        {
            failLoads = false;
            RewardBasedVideoAd.Instance = new RewardBasedVideoAd();
            InterstitialAd.shownCount = 0;
            BannerView.onScreen = null;
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class Reward : EventArgs { }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class InterstitialAd
    {
        /// <summary>Host only: how many interstitials were shown.</summary>
        public static int shownCount;
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            loaded = !MobileAds.failLoads;
            if (loaded)
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            shownCount++;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() { loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; internal set; } = new RewardBasedVideoAd();
        bool loaded;

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = !MobileAds.failLoads;
            if (!loaded)
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
        }

        public bool IsLoaded() => loaded;

        // The video is watched to its end: rewarded, then closed.
        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class BannerView
    {
        /// <summary>Host only: the banner on the screen, or null.</summary>
        public static BannerView onScreen;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request)
        {
            if (!MobileAds.failLoads)
                onScreen = this;
        }

        public void Destroy()
        {
            if (onScreen == this)
                onScreen = null;
        }
    }
}
