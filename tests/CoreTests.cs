/*
 * Checks the saved-preference defaults, the no-ads path through both games, the interstitial time
 * gap, the level-based map size and the range of skin colours, each test starting from the empty
 * state that the Game base class sets up.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class CoreTests : Game
{
    [Fact]
    public void C1_InitPlayerPrefsSetsDefaultsOnceAndKeepsWhatIsSaved()
    {
        // Values saved before the first InitPlayerPrefs must survive it, while missing keys such
        // as SKIN0 and REWARD_TYPE get the default 1.
        PlayerPrefs.SetInt("POINTS", 40);
        PlayerPrefs.SetInt("SOUND_ON", 0);
        Core.InitPlayerPrefs();
        Assert.Equal(40, PlayerPrefs.GetInt("POINTS"));
        Assert.Equal(0, PlayerPrefs.GetInt("SOUND_ON"));
        Assert.Equal(1, PlayerPrefs.GetInt("SKIN0"));
        Assert.Equal(1, PlayerPrefs.GetInt("REWARD_TYPE"));
        Assert.True(Core.AllowInterstitial());

        string installed = PlayerPrefs.GetString("INSTALLDATE");
        // A second call keeps SKIN0 at 0 and the first install date, so defaults are written only
        // for keys that are missing.
        PlayerPrefs.SetInt("SKIN0", 0);
        Core.InitPlayerPrefs();
        Assert.Equal(0, PlayerPrefs.GetInt("SKIN0"));
        Assert.Equal(installed, PlayerPrefs.GetString("INSTALLDATE"));
    }

    [Fact]
    public void NoAdsSaved_NeitherGameShowsAnAdAndRewardsComeWithoutOne()
    {
        // With NO_ADS saved, tower reward 1 still adds 75 coins and maze reward 0 still adds 250
        // points, yet no banner, interstitial or loaded rewarded video appears.
        PlayerPrefs.SetInt("NO_ADS", 1);
        PlayerPrefs.SetInt("TUTORIALDONE", 1);
        Scenes.Tower();
        Play.Frames(2);
        Play.Call("interfaceController", "StartGame");
        Play.Call("gameController", "GameOver");
        Play.Call("interfaceController", "RequestRewarded", "1");
        Assert.Equal(75, PlayerPrefs.GetInt("COINS"));
        Assert.Null(BannerView.onScreen);

        Engine.Reset();
        PlayerPrefs.SetInt("NO_ADS", 1);
        Scenes.Maze();
        Play.Frames(300);
        Play.Call("mapGenerator", "RepeatLevel");
        Play.Call("mapGenerator", "RequestRewarded", "0");
        Assert.Equal(250, PlayerPrefs.GetInt("POINTS"));
        Assert.Null(BannerView.onScreen);
        Assert.Equal(0, InterstitialAd.shownCount);
        Assert.False(RewardBasedVideoAd.Instance.IsLoaded());
    }

    [Fact]
    public void AllowInterstitial_NeedsTheGapAndAllowsAMissingOrUnreadableDate()
    {
        Assert.True(Core.AllowInterstitial());
        // An unparseable PREVAD allows the ad just as a missing one does; after
        // FakeViewInterstitial the ad is refused.
        PlayerPrefs.SetString("PREVAD", "not a date");
        Assert.True(Core.AllowInterstitial());
        Core.FakeViewInterstitial();
        Assert.False(Core.AllowInterstitial());
        // A view two minutes old passes the default gap but fails a gap argument of 5.
        PlayerPrefs.SetString("PREVAD", DateTime.UtcNow.AddMinutes(-2).ToString());
        Assert.True(Core.AllowInterstitial());
        Assert.False(Core.AllowInterstitial(5));
    }

    [Theory]
    [InlineData(1, 10, 8)]
    [InlineData(25, 12, 11)]
    [InlineData(100, 16, 15)]
    public void MapSizeGrowsWithTheLevelUpToLevelSixty(int level, int x, int z)
    {
        // Level 1 gives a 10 by 8 map, level 25 gives 12 by 11 and level 100 gives 16 by 15.
        PlayerPrefs.SetInt("LVL", level);
        Assert.Equal((x, z), (Core.GetXsize(), Core.GetZsize()));
    }

    [Fact]
    public void SkinColorOutsideTheRangeIsSkinZero()
    {
        // Indexes -1 and 15 fall outside the range and give skin 0's colour, while 14 is still its
        // own skin.
        Assert.Equal(Core.GetSkinColor(0), Core.GetSkinColor(-1));
        Assert.Equal(Core.GetSkinColor(0), Core.GetSkinColor(15));
        Assert.NotEqual(Core.GetSkinColor(0), Core.GetSkinColor(14));
    }
}
