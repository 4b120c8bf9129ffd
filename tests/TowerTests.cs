/*
 * Drives the tower scene through its gameController and interfaceController: the menu settings,
 * starting a game, pulling blocks, the computer's turn, camera gestures, the bomb, the losing
 * rule, rewarded coins, options and sound, UI effects and the store. Tower loads the scene and
 * runs two frames before looking up the controllers. StartGame saves the tutorial as done unless
 * told otherwise, which keeps the tutorial panel out of most tests. Blocks are looked up by floor
 * index and place among those not falling, so a pulled block no longer answers to its old place.
 */
using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class TowerTests : Game
{
    gameController gc;
    interfaceController ui;

    void Tower()
    {
        Scenes.Tower();
        Play.Frames(2);
        gc = Find<gameController>();
        ui = Find<interfaceController>();
    }

    void StartGame(bool tutorialDone = true)
    {
        if (tutorialDone)
            PlayerPrefs.SetInt("TUTORIALDONE", 1);
        Play.Call("interfaceController", "StartGame");
    }

    /// <summary>
    /// Single throws unless exactly one standing block sits at that floor and place, so a test
    /// stops early when a place is empty or doubled.
    /// </summary>
    blockController Block(int floor, int place) =>
        Tagged("block").Select(b => b.GetComponent<blockController>()).Single(b => b.floorIndex == floor && b.floorPos == place && !b.falling);

    string[] Sfx() => Played(gc.GetComponent<AudioSource>());

    // Four pulls alone, one new floor, then a standing block sinks into the floor.
    void PlayAloneAndLose()
    {
        Tower();
        // The toggle turns on play alone while the menu still shows one player.
        Play.Toggle();
        StartGame();
        for (int floor = 0; floor < 4; floor++)
        {
            // Place 2 of floors 0 to 3 is pulled with a drag of 400, with 25 frames after each
            // pull.
            Play.Pull(floor, 2, 400);
            Play.Frames(25);
        }
        // Lowering a standing bottom block by 0.2 pushes it into the floor, which ends the game
        // within two frames.
        Block(0, 1).transform.position += new Vector3(0, -0.2f, 0);
        Play.Frames(2);
    }

    [Fact]
    public void T1_MenuShowsConfigAndTower()
    {
        Tower();
        Assert.True(ui.panelConfig.activeSelf);
        Assert.False(ui.panelJuego.activeSelf);
        // The default 12 floors hold three blocks each, 36 in all.
        Assert.Equal(36, Tagged("block").Length);
        Assert.Equal(new[] { "12", "1", "1", "0" }, new[] { ui.floorsLbl.text, ui.configPlayers.text, ui.designIndexLbl.text, ui.coinsLbl.text });
        Assert.Equal(GameStatus.Finished, gc.gameStatus);
    }

    [Fact]
    public void T2_ModeSwitchesFloorAndRebuilds()
    {
        Tower();
        GameObject oldBlock = Tagged("block")[0];
        // setMode 1 swaps the active floor object and rebuilds the tower; the old block compares
        // equal to null once Unity has destroyed it.
        Play.Call("interfaceController", "setMode", "1");
        Assert.Equal(gameMode.Classic, Core.Config.mode);
        Assert.False(gc.floorsModes[0].activeSelf);
        Assert.True(gc.floorsModes[1].activeSelf);
        Assert.True(oldBlock == null);
        Assert.Equal(36, Tagged("block").Length);
    }

    [Fact]
    public void T3_FloorsStepWithinTenToTwentySix()
    {
        Tower();
        PlayerPrefs.SetInt("Sound_SFX", 1);
        // Each step changes initFloors by one and rebuilds at three blocks per floor, e.g. 13
        // floors give 39. Twenty steps up stop at 26 and twenty down stop at 10, and with SFX on
        // the denied sound plays at a limit.
        Play.Call("interfaceController", "setFloors", "1");
        Assert.Equal("13", ui.floorsLbl.text);
        Assert.Equal(39, Tagged("block").Length);

        for (int i = 0; i < 20; i++)
            Play.Call("interfaceController", "setFloors", "1");
        Assert.Equal(26, Core.Config.initFloors);
        Assert.Equal("denied", Sfx().Last());
        for (int i = 0; i < 20; i++)
            Play.Call("interfaceController", "setFloors", "-1");
        Assert.Equal(10, Core.Config.initFloors);
        Assert.Equal(30, Tagged("block").Length);
        Assert.Equal("denied", Sfx().Last());
    }

    [Fact]
    public void T4_PlayersAndPlayAlone()
    {
        Tower();
        // Players stay between 1 and 6; the play-alone panel shows only for one player, leaving
        // two players clears playAlone, and toggling with 6 players throws.
        Play.Call("interfaceController", "setPlayer", "-1");
        Assert.Equal(1, Core.Config.players);
        Assert.True(ui.playAlonePanel.activeSelf);
        Play.Toggle();
        Assert.True(Core.Config.playAlone);

        Play.Call("interfaceController", "setPlayer", "1");
        Assert.Equal("2", ui.configPlayers.text);
        Assert.False(ui.playAlonePanel.activeSelf);
        Assert.False(Core.Config.playAlone);
        for (int i = 0; i < 6; i++)
            Play.Call("interfaceController", "setPlayer", "1");
        Assert.Equal(6, Core.Config.players);
        Assert.Throws<InvalidOperationException>(() => Play.Toggle());
    }

    [Fact]
    public void T5_UnownedDesignLocksStartUntilBought()
    {
        Tower();
        // Design 2 is not owned, so start is disabled and the buy panel shows; 499 coins buy
        // nothing, while 500 are spent in full and save ownership under SKIN1, the zero-based
        // index.
        Play.Call("interfaceController", "setDesign", "1");
        Assert.Equal("2", ui.designIndexLbl.text);
        Assert.False(ui.startGameButton.interactable);
        Assert.True(ui.panelBuyDesign.activeSelf);

        PlayerPrefs.SetInt("COINS", 499);
        Play.Call("interfaceController", "BuyDesign");
        Assert.Equal(499, PlayerPrefs.GetInt("COINS"));
        Assert.False(ui.startGameButton.interactable);

        PlayerPrefs.SetInt("COINS", 500);
        Play.Call("interfaceController", "BuyDesign");
        Assert.Equal(0, PlayerPrefs.GetInt("COINS"));
        Assert.Equal(1, PlayerPrefs.GetInt("SKIN1"));
        Assert.True(ui.startGameButton.interactable);
        Assert.False(ui.panelBuyDesign.activeSelf);
    }

    [Fact]
    public void T6_StartGameAgainstComputerWithFirstRunTutorial()
    {
        Tower();
        // Without the tutorial done, starting adds the computer as a second player, shows the
        // banner and the tutorial, and Time.time does not move for ten frames.
        StartGame(tutorialDone: false);
        Assert.True(ui.panelJuego.activeSelf);
        Assert.NotNull(BannerView.onScreen);
        Assert.Equal(GameStatus.Playing, gc.gameStatus);
        Assert.Equal(2, Core.Config.players);
        Assert.Equal("Player 1", gc.tc.turnLbl.text);
        Assert.True(ui.panelTutorial.activeSelf);
        float paused = Time.time;
        Play.Frames(10);
        Assert.Equal(paused, Time.time);

        // Closing the tutorial saves TUTORIALDONE and lets time run again.
        Play.Call("interfaceController", "ShowPanelTutorial");
        Assert.False(ui.panelTutorial.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("TUTORIALDONE"));
        Assert.True(Time.time > paused);
    }

    [Fact]
    public void T7_PlayerPullEndsTurnWithNewBlockOnTop()
    {
        Tower();
        StartGame();
        // A drag of 400 on floor 3 place 2 takes the block: it falls, 2 coins are saved with a +2
        // label, and the turn passes to player 2.
        Play.Pull(3, 2, 400);
        Assert.Contains(Tagged("block"), b => b.GetComponent<blockController>().falling);
        Assert.Equal(2, PlayerPrefs.GetInt("COINS"));
        Assert.Equal("+2", ui.addCoin.GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(2, gc.player);
        Assert.Equal("Player 2", gc.tc.turnLbl.text);

        // After 20 frames the taken block stands on a new floor 12 at y 7.2, and there are 36
        // blocks again.
        Play.Frames(20);
        Assert.Equal(36, Tagged("block").Length);
        Assert.Equal(7.2f, Block(12, 1).transform.position.y, 3);
    }

    [Fact]
    public void PullRules_TopFloorsShortPullsAndComputerTurnDoNotPass()
    {
        Tower();
        StartGame();
        // Floor 10 is among the top floors that cannot be pulled, so the block is not picked up
        // and the turn stays with player 1.
        blockController top = Block(10, 2);
        Play.Pull(10, 2, 400);
        Assert.False(top.pickedUp);
        Assert.Equal(1, gc.player);

        Color before = top.transform.Find("F1_1").GetComponent<Renderer>().material.color;
        blockController low = Block(2, 1);
        // A drag of 100 is too short: nothing is taken or selected, the turn stays and the block's
        // F1_1 colour is unchanged.
        Play.Pull(2, 1, 100);
        Assert.False(low.pickedUp);
        Assert.False(low.falling);
        Assert.True(gc.selectedBlock == null);
        Assert.Equal(1, gc.player);
        Assert.Equal(before, low.transform.Find("F1_1").GetComponent<Renderer>().material.color);

        // A drag of 300 is enough; after it, on the computer's turn, the player's pull of floor 4
        // is refused.
        Play.Pull(2, 1, 300);
        Assert.True(low.falling);
        Assert.Equal(2, gc.player);
        Play.Pull(4, 2, 400);
        Assert.False(Block(4, 2).pickedUp);
    }

    [Fact]
    public void T8_ComputerPullsALegalBlockAndPassesTheTurnBack()
    {
        Tower();
        StartGame();
        // After the player's pull, 60 frames bring the turn back to player 1 with the computer's
        // block also placed, leaving two blocks on floor 12 and the coins unchanged.
        Play.Pull(3, 2, 400);
        Play.Frames(60);
        Assert.Equal(1, gc.player);
        Assert.Equal("Player 1", gc.tc.turnLbl.text);
        Assert.Equal(2, PlayerPrefs.GetInt("COINS"));
        Assert.Equal(36, Tagged("block").Length);
        Assert.Equal(2, Tagged("block").Count(b => b.GetComponent<blockController>().floorIndex == 12));
    }

    [Fact]
    public void TurnCPU_TakesAnEdgeOnlyBesideTheMiddleAndNeverALoneBlock()
    {
        Tower();
        StartGame();
        Play.Pull(3, 2, 400);
        Play.Frames(20);
        // Every movable floor keeps only its middle block, but floor 0 keeps places 1 and 2.
        foreach (GameObject b in Tagged("block").Where(gc.blockAllowed).ToList())
        {
            blockController c = b.GetComponent<blockController>();
            if (c.floorIndex == 0 ? c.floorPos == 3 : c.floorPos != 2)
                gc.DestroyMe(b);
        }
        Play.Frames(20);
        // Single checks that the computer took exactly one block, and it is the edge beside the
        // middle on floor 0.
        blockController taken = Tagged("block").Select(b => b.GetComponent<blockController>()).Single(c => c.pickedUp);
        Assert.Equal((0, 1), (taken.floorIndex, taken.floorPos));

        // Every movable floor now holds a lone block, so the computer finds none and passes.
        Play.Frames(60);
        // The player can still take floor 1's lone middle block, which hands the turn to the
        // computer.
        Play.Pull(1, 2, 400);
        Assert.Equal(2, gc.player);
        Play.Frames(60);
        Assert.Equal(1, gc.player);
    }

    [Fact]
    public void T9_PinchZoomsSlidesOrbitAndMoveTheCamera()
    {
        Tower();
        StartGame();
        Play.Frames(1);
        // fieldOfView stays between 50 and 75: a pinch of 40 gives 55, a pinch of 400 stops at 50,
        // and two pinches of -150 stop at 75.
        Play.Pinch(40);
        Assert.Equal(55, Camera.main.fieldOfView, 3);
        Play.Pinch(400);
        Assert.Equal(50, Camera.main.fieldOfView, 3);
        Play.Pinch(-150);
        Play.Pinch(-150);
        Assert.Equal(75, Camera.main.fieldOfView, 3);

        Vector3 at = Camera.main.transform.position;
        // A horizontal swipe orbits the camera, moving x while keeping the height.
        Play.Swipe(30, 0);
        Vector3 orbited = Camera.main.transform.position;
        Assert.NotEqual(at.x, orbited.x, 2);
        Assert.Equal(at.y, orbited.y, 3);

        // A vertical swipe lowers the camera by more than 1; the slider then sets the height to 20
        // * sin(PI / 12) at 1 and 7.2 above that at 0.
        Play.Swipe(0, 20);
        Assert.True(Camera.main.transform.position.y < orbited.y - 1);
        Play.Slider(1);
        Assert.Equal(20 * (float)Math.Sin(Math.PI / 12), Camera.main.transform.position.y, 2);
        Play.Slider(0);
        Assert.Equal(7.2f + 20 * (float)Math.Sin(Math.PI / 12), Camera.main.transform.position.y, 2);
    }

    [Fact]
    public void T10_BoomTicksThenPushesTheBlocks()
    {
        Tower();
        PlayerPrefs.SetInt("Sound_SFX", 1);
        StartGame();
        // Waits up to 10000 frames for the first tick sound.
        int frames = 0;
        while (!Sfx().Contains("tick") && frames++ < 10000)
            Play.Frames(1);
        // Three seconds at gameSpeed 3.5 are 180 frames.
        Play.Frames(170);
        // 170 frames after the tick the bomb has not sounded, and 20 frames later it has, so it
        // falls between them; once it has, at least one block moves.
        Assert.DoesNotContain("bomb", Sfx());
        Play.Frames(20);
        Assert.Contains("bomb", Sfx());
        Assert.Contains(Tagged("block"), b => b.GetComponent<Rigidbody>().velocity.magnitude > 0);
    }

    [Fact]
    public void T11_WarningWhileTheTowerMovesTooFast()
    {
        Tower();
        StartGame();
        Play.Frames(1);
        Assert.False(gc.unstableAdvice.activeSelf);
        Rigidbody rb = Block(11, 2).GetComponent<Rigidbody>();
        // A speed of 4 on a top block shows the warning within one frame, and stopping the block
        // hides it again.
        rb.velocity = new Vector3(4, 0, 0);
        Play.Frames(1);
        Assert.True(gc.unstableAdvice.activeSelf);
        rb.velocity = new Vector3(0, 0, 0);
        Play.Frames(1);
        Assert.False(gc.unstableAdvice.activeSelf);
    }

    [Fact]
    public void T12_StandingBlockOnTheFloorEndsTheGame()
    {
        PlayAloneAndLose();
        // Four blocks at 2 coins and one built floor at 8 give the labels; 8 coins are saved at
        // once and 8 more after 40 frames, making 16, with one interstitial shown.
        Assert.Equal(GameStatus.Finished, gc.gameStatus);
        Assert.True(ui.panelFinish.activeSelf);
        Assert.Equal("You moved 4 blocks = 8", ui.finishBlocks.text);
        Assert.Equal("Yoy built 1 floors = 8", ui.finishFloors.text);
        Assert.Equal(1, InterstitialAd.shownCount);
        Assert.Equal(8, PlayerPrefs.GetInt("COINS"));
        Play.Frames(40);
        Assert.Equal(16, PlayerPrefs.GetInt("COINS"));
    }

    [Fact]
    public void FloorIgnoresFallingBlocks()
    {
        Tower();
        StartGame();
        blockController falling = Block(0, 1);
        // A block marked falling is ignored by the floor check, so the same drop of 0.2 that loses
        // the game in PlayAloneAndLose leaves it playing.
        falling.falling = true;
        falling.transform.position += new Vector3(0, -0.2f, 0);
        Play.Frames(2);
        Assert.Equal(GameStatus.Playing, gc.gameStatus);
    }

    [Fact]
    public void T13_RewardedDoublesOrAddsCoins()
    {
        PlayAloneAndLose();
        // From 16 coins, reward 0 doubles them to 32 and hides the double button; reward 1 then
        // adds 75 for 107 and leaves the coin panel usable.
        Play.Frames(40);
        Play.Call("interfaceController", "RequestRewarded", "0");
        Assert.Equal(32, PlayerPrefs.GetInt("COINS"));
        Assert.False(ui.doubleText.gameObject.activeSelf);
        Play.Call("interfaceController", "RequestRewarded", "1");
        Assert.Equal(107, PlayerPrefs.GetInt("COINS"));
        Assert.True(ui.panelRewardCoins.interactable);
    }

    [Fact]
    public void Rewarded_FailedAdGivesButtonsBackAndPendingBlocks()
    {
        // Failed loads add nothing but re-enable both reward buttons; with REWARD_STATUS at -1 a
        // request adds nothing and leaves the coin panel disabled.
        MobileAds.failLoads = true;
        Tower();
        Play.Call("interfaceController", "RequestRewarded", "1");
        Assert.Equal(0, PlayerPrefs.GetInt("COINS"));
        Assert.True(ui.panelRewardCoins.interactable && ui.doubleText.interactable);

        PlayerPrefs.SetInt("REWARD_STATUS", -1);
        Play.Call("interfaceController", "RequestRewarded", "1");
        Assert.Equal(0, PlayerPrefs.GetInt("COINS"));
        Assert.False(ui.panelRewardCoins.interactable);
    }

    [Fact]
    public void T14_OptionsPauseAndSoundToggles()
    {
        Tower();
        StartGame();
        // Opening options sets timeScale to 0; audioClick plays nothing until VolumeControl
        // toggles Sound_SFX, and after two Sound_Music toggles the music is muted with its image
        // at alpha 0.25.
        Play.Call("interfaceController", "ShowPanelOptions");
        Assert.True(ui.panelOptions.activeSelf);
        Assert.Equal(0, Time.timeScale);

        Play.Call("gameController", "audioClick");
        Assert.DoesNotContain("click", Sfx());
        Play.Call("interfaceController", "VolumeControl", "Sound_SFX");
        Play.Call("gameController", "audioClick");
        Assert.Equal("click", Sfx().Last());
        Assert.False(ui.SFX_Source.mute);
        Play.Call("interfaceController", "VolumeControl", "Sound_Music");
        Play.Call("interfaceController", "VolumeControl", "Sound_Music");
        Assert.True(ui.Music_Source.mute);
        Assert.Equal(0.25f, ui.MusicImage.color.a);

        // After Engine.Frame(100) and one more frame, song1 and then song2 have played.
        Engine.Frame(100);
        Play.Frames(1);
        Assert.Equal(new[] { "song1", "song2" }, Played(gc.songsPlayer));
    }

    [Fact]
    public void T15_PulseSplashAndFadingText()
    {
        Tower();
        Transform pulse = Scenes.canvas.Find("panelConfig").Find("startPulse");
        GameObject splash = Scenes.canvas.Find("splash").gameObject;
        float largest = 0;
        // Over 100 frames the start pulse reaches at least 1.09 and ends smaller than its peak,
        // and the splash object is destroyed.
        for (int i = 0; i < 100; i++)
        {
            Play.Frames(1);
            largest = Math.Max(largest, pulse.localScale.x);
        }
        Assert.True(largest >= 1.09f);
        Assert.True(pulse.localScale.x < largest);
        Assert.True(splash == null);

        StartGame();
        // With a first argument of 2 the text starts almost transparent, is fully shown after 40
        // frames and gone after 120 more; with 0 it is fully shown after one frame.
        ui.addCoin.ShowIt("+2", 2f, 4f, 2f);
        UnityEngine.UI.Text text = ui.addCoin.GetComponent<UnityEngine.UI.Text>();
        Assert.True(text.color.a < 0.1f);
        Play.Frames(40);
        Assert.Equal(1, text.color.a);
        Play.Frames(120);
        Assert.Equal(0, text.color.a);

        ui.addCoin.ShowIt("+2", 0f, 4f, 2f);
        Play.Frames(1);
        Assert.Equal(1, text.color.a);
    }

    [Fact]
    public void T16_StoreAnswersUnpaidAndOnlyADeliveredPurchaseRemovesAds()
    {
        // Console output is captured to read the store's log lines and is restored in finally, so
        // a failed assertion cannot leave it redirected for later tests.
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            Tower();
            // Buying removeads fails and saves no NO_ADS; restoring is not supported until the
            // platform is set to IPhonePlayer.
            Play.Call("Purchaser", "BuyProduct", "removeads");
            Assert.Contains("OnPurchaseFailed: FAIL. Product: 'removeads'", log.ToString());
            Assert.False(PlayerPrefs.HasKey("NO_ADS"));

            Play.Call("Purchaser", "RestorePurchases");
            Assert.Contains("Not supported on this platform", log.ToString());
            Application.platform = RuntimePlatform.IPhonePlayer;
            Play.Call("Purchaser", "RestorePurchases");
            Assert.Contains("RestorePurchases continuing: True", log.ToString());

            Purchaser purchaser = Find<Purchaser>();
            Assert.False(purchaser.ProductAlreadyPurchased("removeads"));
            // Only delivering the product completes the purchase, saves NO_ADS as 1 and marks it
            // as purchased.
            Assert.Equal(PurchaseProcessingResult.Complete, UnityPurchasing.Deliver("removeads"));
            Assert.Equal(1, PlayerPrefs.GetInt("NO_ADS"));
            Assert.True(purchaser.ProductAlreadyPurchased("removeads"));
        }
        finally
        {
            Console.SetOut(console);
        }
    }
}
