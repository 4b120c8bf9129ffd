/*
 * Wraps Google Mobile Ads interstitial, rewarded video and banner handling with PlayerPrefs
 * bookkeeping, and holds shared game settings and level-based grid sizing. InitializeAds must run
 * before any rewarded-video call, because it sets the rewardBasedVideo reference and hooks its
 * events. The show methods stamp the PREVAD key and AllowInterstitial reads it to space
 * interstitials apart. Reward handlers set REWARD_STATUS to 1 on a reward and 0 on failure.
 * InitPlayerPrefs seeds defaults for keys such as PREVAD on first run.
 */
using System;
using GoogleMobileAds.Api;
using System.Linq;
using UnityEngine;

public static class Core
{
    //  Ads Start	

    private static string appId = "YOUR_ADMOB_APP_ID";

    private static string interId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
    private static string rewardId = "YOUR_ADMOB_REWARDED_UNIT_ID";
    private static string bannerId = "YOUR_ADMOB_BANNER_UNIT_ID";

    private static InterstitialAd interstitial;
    private static RewardBasedVideoAd rewardBasedVideo;
    private static BannerView bannerView;

    public static void InitializeAds()
    {
        // Initialize the Google Mobile Ads SDK.
        MobileAds.Initialize(appId);

        // Get singleton reward based video ad reference.
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;

        // Starts each session with no pending reward, overriding any saved value.
        PlayerPrefs.SetInt("REWARD_STATUS", 0);
    }

    // Returns an ad request.
    public static AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder()
            .Build();
    }

    public static void PreloadInterstitial()
    {
        // Destroys the previous instance first, so only one interstitial is held at a time.
        if (interstitial != null)
        {
            interstitial.Destroy();
        }

        interstitial = new InterstitialAd(interId);
        // Called when the ad is closed.
        interstitial.OnAdClosed += Interstitial_OnAdClosed;
        interstitial.LoadAd(CreateAdRequest());
    }

    private static void Interstitial_OnAdClosed(object sender, EventArgs e)
    {
        // Closing a preloaded ad loads the next one at once; ads created by ShowAdInterstitial
        // have no close handler and do not continue this chain.
        PreloadInterstitial();
    }

    public static void ShowPreloadedInterstitial()
    {
        // Needs PreloadInterstitial or ShowAdInterstitial to have run first, since interstitial is
        // null until then; an unfinished load shows nothing and leaves PREVAD unchanged.
        if (interstitial.IsLoaded())
        {
            PlayerPrefs.SetString("PREVAD",DateTime.UtcNow.ToString());
            interstitial.Show();
        }
    }

    //For INTERSTITIAL
    public static void ShowAdInterstitial()
    {
        if (interstitial != null)
        {
            interstitial.Destroy();
        }

        // Unlike PreloadInterstitial, this instance shows itself as soon as it loads.
        interstitial = new InterstitialAd(interId);
        // Called when an ad request has successfully loaded.
        interstitial.OnAdLoaded += HandleOnAdLoadedInter;
        interstitial.LoadAd(CreateAdRequest());
        // PREVAD is stamped at request time, so the cooldown starts even if loading fails.
        PlayerPrefs.SetString("PREVAD", DateTime.UtcNow.ToString());
    }

    public static void FakeViewInterstitial()
    {
        PlayerPrefs.SetString("PREVAD", DateTime.UtcNow.ToString());
    }

    private static void HandleOnAdLoadedInter(object sender, EventArgs args)
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
    }

    /// <summary>
    /// Returns true once at least minDif minutes have passed since PREVAD, with a default of one
    /// minute. For example, PREVAD 30 seconds ago gives 0.5, below 1, so it returns false; passing
    /// 0.25 would return true.
    /// </summary>
    public static bool AllowInterstitial(float forceMinutesDif = 0)
    {
        try
        {


            float minDif = forceMinutesDif > 0 ? forceMinutesDif : 1;
            // PREVAD is written with DateTime.ToString and read with Convert.ToDateTime, both
            // under the current culture; subtraction ignores DateTime kind.
            DateTime lastD = System.Convert.ToDateTime(PlayerPrefs.GetString("PREVAD"));
            if ((DateTime.UtcNow - lastD).TotalMinutes >= minDif)
            {
                return true;
            }
            else
            {

                return false;
            }
        }
        catch (Exception)
        {
            // An unparsable PREVAD value lets the ad through rather than blocking it.
            return true;
        }


    }

    //For REWARDED VIDEO
    public static void PreloadRewardedVideo()
    {
        // Create an empty ad request.

        rewardBasedVideo.LoadAd(Core.CreateAdRequest(), rewardId);
    }

    public static void ShowRewarded()
    {

        // With no video loaded, the request ends here and the status reports no reward.
        if (rewardBasedVideo.IsLoaded())
        {
            // Show ad.
            rewardBasedVideo.Show();
        }
        else
        {
            PlayerPrefs.SetInt("REWARD_STATUS", 0);
        }
    }

    private static void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // The close handler leaves 1 untouched, so a granted reward survives the ad closing.
        PlayerPrefs.SetInt("REWARD_STATUS", 1);
    }

    //preload de nuevo
    private static void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        if (PlayerPrefs.GetInt("REWARD_STATUS") == -1)// En caso de que cierre mientras todavía no se le daba una recompensa (Porque el vídeo no se había cargado)
        {
            PlayerPrefs.SetInt("REWARD_STATUS", 0);
        }
        PreloadRewardedVideo();
    }

    private static void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // A failed load reports no reward; no reload is attempted here.
        PlayerPrefs.SetInt("REWARD_STATUS", 0);
    }

    //For BANNER
    public static void ShowAdBanner()
    {
        // Removes any existing banner first, so banners never stack.
        HideBanner();
        bannerView = new BannerView(bannerId, AdSize.SmartBanner, AdPosition.Bottom);
        bannerView.LoadAd(CreateAdRequest());
    }


    public static void HideBanner()
    {
        if (bannerView != null)
        {
            bannerView.Destroy();

        }

    }

    /// <summary>
    /// Writes defaults only for missing keys, so running it every launch keeps saved values. PREVAD
    /// starts five minutes in the past, so on first run an interstitial check with a gap of five
    /// minutes or less passes.
    /// </summary>
    public static void InitPlayerPrefs()
    {
        if (!PlayerPrefs.HasKey("INSTALLDATE"))
        {
            PlayerPrefs.SetString("INSTALLDATE", DateTime.UtcNow.ToString());

        }

        if (!PlayerPrefs.HasKey("SOUND_ON"))
        {
            PlayerPrefs.SetInt("SOUND_ON", 1);
        }
        if (!PlayerPrefs.HasKey("PREVAD"))
        {
            PlayerPrefs.SetString("PREVAD", DateTime.UtcNow.AddMinutes(-5).ToString());
        }
        if (!PlayerPrefs.HasKey("REWARD_STATUS"))
        {
            PlayerPrefs.SetInt("REWARD_STATUS", 0);
        }
        if (!PlayerPrefs.HasKey("REWARD_TYPE"))
        {
            PlayerPrefs.SetInt("REWARD_TYPE", 1);
        }
        
        if (!PlayerPrefs.HasKey("SKIN"))
        {
            PlayerPrefs.SetInt("SKIN", 0);
        }
        if (!PlayerPrefs.HasKey("SKIN0"))
        {
            PlayerPrefs.SetInt("SKIN0", 1);
        }
        if (!PlayerPrefs.HasKey("POINTS"))
        {
            PlayerPrefs.SetInt("POINTS", 0);
        }
    }
    /// <summary>
    /// One shared settings instance carrying gameConfig's constructor defaults.
    /// </summary>
    public static gameConfig Config = new gameConfig();
    /// <summary>
    /// Width grows by one every ten levels up to level 60, using integer division. LVL 25 gives 10
    /// + 25/10 = 12, LVL 60 or above gives 16, and an unset LVL reads as 0 and gives 10.
    /// </summary>
    public static int GetXsize()
    {
        return InitialX() + Mathf.Min(60, PlayerPrefs.GetInt("LVL")) / InitialX();
    }
    /// <summary>
    /// Depth grows by one every eight levels up to 60: LVL 20 gives 8 + 20/8 = 10, and LVL 60 or
    /// above gives 8 + 7 = 15.
    /// </summary>
    public static int GetZsize()
    {
        return InitialZ() + Mathf.Min(60, PlayerPrefs.GetInt("LVL")) / InitialZ();
    }

    public static int InitialX()
    {
        return 10;
    }

    public static int InitialZ()
    {
        return 8;
    }
    
    /// <summary>
    /// Indices share colors: 7 and 11 match, as do 1, 12 and 14, and 10 and 13. Any index outside 0
    /// to 14 gets the same color as 0.
    /// </summary>
    public static Color GetSkinColor(int skinIndex)
    {
        if(skinIndex == 0)
        {
            return new Color(0.2028302f, 0.5354475f, 1f, 1f);
        }else
        if(skinIndex == 1)
        {
            return new Color(1f, 0.2121383f, 0.2039216f, 1f); 
        }else
        if(skinIndex == 2)
        {
            return new Color(0f, 0.6886792f, 0.04695979f, 1f);
        }else
        if(skinIndex == 3)
        {
            return new Color(1f, 0.8855017f, 0f, 1f);
        }else
        if(skinIndex == 4)
        {
            return new Color(0.6193925f, 0.2877358f, 1f, 1f);
        }else
        if(skinIndex == 5)
        {
            return new Color(1f, 0.5990566f, 0.8176889f, 1f);
        }else
        if(skinIndex == 6)
        {
            return new Color(0.4198113f, 0.6981238f, 1f, 1f);
        }else
        if(skinIndex == 7)
        {
            return new Color(1f, 1f, 1f, 1f);
        }else
        if(skinIndex == 8)
        {
            return new Color(1f, 0.8192954f, 0.6745283f, 1f);
        }else
        if(skinIndex == 9)
        {
            return new Color(0.7927723f, 1f, 0.2f, 1f);
        }else
        if(skinIndex == 10)
        {
            return new Color(0.9811321f, 0.5f, 0.15f, 1f);
        }else
        if(skinIndex == 11)
        {
            return new Color(1f, 1f, 1f, 1f);
        }else
        if(skinIndex == 12)
        {
            return new Color(1f, 0.2121383f, 0.2039216f, 1f);
        }
        else
        if(skinIndex == 13)
        {
            return new Color(0.9811321f, 0.5f, 0.15f, 1f);
        }
        else
        if(skinIndex == 14)
        {
            return new Color(1f, 0.2121383f, 0.2039216f, 1f);
        }
        else
        return new Color(0.2028302f, 0.5354475f, 1f, 1f);

    }
}
