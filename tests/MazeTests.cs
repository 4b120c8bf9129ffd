/*
 * Drives the maze scene through its mapGenerator: building the map for a level, painting floors
 * with swipes until the completion panel shows, repeating and advancing levels, rewarded points,
 * buying and selecting skins, and the interstitial gap. Grid cells are read by truncating the
 * player's x and z. PaintAll plans its moves with the generator's own SimulateNextPos and
 * PositionAlreadyDone and then performs them as real swipes, so each slide it predicts has to
 * match what the player actually does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class MazeTests : Game
{
    /// <summary>
    /// Set by Maze, or by a test that loads the scene itself, before any helper reads the map.
    /// </summary>
    mapGenerator mg;

    /// <summary>
    /// Pairs each direction with the drag that Play.Swipe makes for it; the index k is shared by
    /// Slide, Swipe and the planner, so the order must stay the same in all three, e.g. index 2 is
    /// Down with a drag of (0, 30).
    /// </summary>
    static readonly (Direction way, float dx, float dy)[] swipes = { (Direction.Right, 30, 0), (Direction.Left, -30, 0), (Direction.Down, 0, 30), (Direction.Up, 0, -30) };

    void Maze()
    {
        Scenes.Maze();
        mg = Find<mapGenerator>();
        // Assertions about the map, player and ads come only after these 300 frames.
        Play.Frames(300);
    }

    (int, int) PlayerCell() => ((int)mg.player.transform.position.x, (int)mg.player.transform.position.z);

    /// <summary>
    /// Counts colour floors whose material colour equals the player's, so it relies on painted
    /// floors taking the player's colour.
    /// </summary>
    int Painted() => Tagged("floorColor").Count(f => f.GetComponent<Renderer>().material.color.Equals(mg.player.GetComponent<Renderer>().material.color));

    /// <summary>
    /// Predicts a slide without moving anything: it steps while the next cell passes
    /// PositionAlreadyDone and returns the cells crossed in order, the last one being the stop. An
    /// empty list means there is no move that way.
    /// </summary>
    List<(int, int)> Slide((int x, int z) from, Direction way)
    {
        List<(int, int)> cells = new List<(int, int)>();
        POS p = new POS { x = from.x, z = from.z };
        while (mg.PositionAlreadyDone(mg.SimulateNextPos(p, way)))
        {
            p = mg.SimulateNextPos(p, way);
            cells.Add((p.x, p.z));
        }
        return cells;
    }

    void Swipe(int k)
    {
        Play.Swipe(swipes[k].dx, swipes[k].dy);
        // The planner reads PlayerCell right after this, so the slide has to be over within these
        // 16 frames.
        Play.Frames(16);
    }

    // Plays as a person would: swipes to the nearest stop from which a slide paints something new.
    void PaintAll()
    {
        // covered holds the cells the planner counts as painted, built from predictions rather
        // than from the floor colours.
        HashSet<(int, int)> covered = new HashSet<(int, int)> { PlayerCell() };
        // The cap of 300 moves ends the loop even if the completion panel never shows.
        for (int moves = 0; moves < 300 && !mg.panelCompleted.activeSelf; moves++)
        {
            // A breadth-first search over stop cells: plans maps each reached stop to the swipe
            // indexes that lead there, so the first plan found has the fewest swipes.
            Dictionary<(int, int), List<int>> plans = new Dictionary<(int, int), List<int>> { [PlayerCell()] = new List<int>() };
            Queue<(int, int)> queue = new Queue<(int, int)>(plans.Keys);
            List<int> plan = null;
            while (plan == null && queue.Count > 0)
            {
                (int, int) at = queue.Dequeue();
                for (int k = 0; k < 4 && plan == null; k++)
                {
                    List<(int, int)> cells = Slide(at, swipes[k].way);
                    // A slide that crosses any uncovered cell ends the search; one that only
                    // repaints leads to a stop that is queued once, with a plan one swipe longer.
                    // Example: if Down from (1,1) crosses only painted cells and stops at (1,4),
                    // (1,4) is queued with plan [2].
                    if (cells.Any(c => !covered.Contains(c)))
                        plan = plans[at].Append(k).ToList();
                    else if (cells.Count > 0 && !plans.ContainsKey(cells.Last()))
                    {
                        plans[cells.Last()] = plans[at].Append(k).ToList();
                        queue.Enqueue(cells.Last());
                    }
                }
            }
            // No plan means that no reachable slide paints anything new while the level is still
            // open.
            Assert.NotNull(plan);
            foreach (int k in plan)
            {
                // The prediction is made before the swipe because afterwards PlayerCell is already
                // the new stop.
                covered.UnionWith(Slide(PlayerCell(), swipes[k].way));
                Swipe(k);
            }
        }
    }

    [Fact]
    public void M1_FirstLevelMapFramedWithPlayerAndAds()
    {
        Maze();
        Assert.Equal(1, PlayerPrefs.GetInt("LVL"));
        Assert.Equal("Level 1", mg.levelLbl.text);
        // Level 1 is a 10 by 8 grid, 80 floors, with a block on every border cell checked below.
        Assert.Equal(80, Tagged("floor").Length);
        GameObject[] blocks = Tagged("block");
        for (int x = 0; x < 10; x++)
            for (int z = 0; z < 8; z++)
                if (x == 0 || z == 0 || x == 9 || z == 7)
                    Assert.Contains(blocks, b => b.transform.position.x == x && b.transform.position.z == z);
        // Colour floors plus the start cell, as a percentage of 80, must reach minimalSizeMap;
        // e.g. 39 colour floors give 40 * 100 / 80 = 50.
        Assert.True((Tagged("floorColor").Length + 1) * 100 / 80 >= mg.minimalSizeMap);
        Assert.Contains(mg.surfaceMat.color, mg.colors);
        Assert.Equal(mg.surfaceMat.color, mg.backImg.color);
        // The player starts at (1,1), just inside the border, and camera x 4.5 is halfway between
        // x 0 and x 9.
        Assert.Equal((1, 1), PlayerCell());
        Assert.Equal(Core.GetSkinColor(0), mg.player.GetComponent<Renderer>().material.color);
        Assert.All(Tagged("transpHelper"), h => Assert.True(h.GetComponent<Renderer>().isVisible));
        Assert.Equal(4.5f, Camera.main.transform.position.x);
        Assert.NotNull(BannerView.onScreen);
        Assert.True(RewardBasedVideoAd.Instance.IsLoaded());
    }

    [Fact]
    public void M1_ForcedLevelGetsItsLargerMap()
    {
        Scenes.Maze();
        mg = Find<mapGenerator>();
        // forcedLvl is set before the two frames run; it is saved as LVL and gives a 13 by 11 map.
        mg.forcedLvl = 30;
        Play.Frames(2);
        Assert.Equal(30, PlayerPrefs.GetInt("LVL"));
        Assert.Equal(13 * 11, Tagged("floor").Length);
    }

    [Fact]
    public void M2_SwipesPaintTheFloorsUntilTheLevelIsCompleted()
    {
        Maze();
        // Swipe index 2 is Down, which leaves (1,1) and paints at least one floor.
        Swipe(2);
        Assert.NotEqual((1, 1), PlayerCell());
        Assert.True(Painted() > 0);

        // path is the number of cells to paint: the colour floors plus the start cell.
        int path = Tagged("floorColor").Length + 1;
        PaintAll();
        Assert.True(mg.panelCompleted.activeSelf);
        Assert.Equal(Tagged("floorColor").Length, Painted());
        // Integer division throughout, so 1 / 2 adds nothing; a path of 41 gives 20 + 30 = 50
        // points.
        int points = path / 2 + 30 + 1 / 2;
        Assert.Equal("+" + points + " points earned", mg.pointsEarned.text);
        Assert.Equal(points, PlayerPrefs.GetInt("POINTS"));
        // After completion the controls no longer accept moves.
        Assert.False(mg.controles.canMove);
    }

    [Fact]
    public void M3_NextLevelBuildsItsMap()
    {
        // Saving LVL 7 before the scene loads makes 7 the first level, so GoToNextLevel leads to
        // level 8 and its 10 by 9 map.
        PlayerPrefs.SetInt("LVL", 7);
        Maze();
        Play.Call("mapGenerator", "GoToNextLevel");
        Play.Frames(2);
        Assert.Equal(8, PlayerPrefs.GetInt("LVL"));
        Assert.Equal("Level 8", mg.levelLbl.text);
        Assert.Equal(10 * 9, Tagged("floor").Length);
        Assert.Equal((1, 1), PlayerCell());
        Assert.True(mg.controles.canMove);
    }

    [Fact]
    public void M4_RepeatLevelStartsThePaintingAgain()
    {
        Maze();
        Swipe(2);
        Swipe(0);
        Assert.True(Painted() > 0);
        int floors = Tagged("floorColor").Length;

        // RepeatLevel keeps the number of colour floors, puts the player back at (1,1) and clears
        // all paint, and the level can still be completed.
        Play.Call("mapGenerator", "RepeatLevel");
        Play.Frames(1);
        Assert.Equal((1, 1), PlayerCell());
        Assert.Equal(floors, Tagged("floorColor").Length);
        Assert.Equal(0, Painted());
        PaintAll();
        Assert.True(mg.panelCompleted.activeSelf);
    }

    [Fact]
    public void M5_RewardedPointsSkipAndDouble()
    {
        Maze();
        // Reward 0 adds 250 points without a level played; reward 1 jumps to the completion panel
        // with nothing earned.
        Play.Call("mapGenerator", "RequestRewarded", "0");
        Assert.Equal(250, PlayerPrefs.GetInt("POINTS"));

        Play.Call("mapGenerator", "RequestRewarded", "1");
        Assert.True(mg.panelCompleted.activeSelf);
        Assert.Equal("+0 points earned", mg.pointsEarned.text);
        Assert.Equal(250, PlayerPrefs.GetInt("POINTS"));

        Play.Call("mapGenerator", "GoToNextLevel");
        Play.Frames(2);
        PaintAll();
        // earned is what the completed level added on top of the first 250.
        int earned = PlayerPrefs.GetInt("POINTS") - 250;
        // Reward 2 adds the level's points once more, so the label shows twice that amount while
        // the points panel and the skip button stay usable.
        Play.Call("mapGenerator", "RequestRewarded", "2");
        Assert.Equal(250 + 2 * earned, PlayerPrefs.GetInt("POINTS"));
        Assert.Equal("+" + 2 * earned + " points earned", mg.pointsEarned.text);
        Assert.True(mg.panelAddPoints.activeSelf && mg.RequestSkipButton.interactable);

        // The level's points are doubled once, even after another reward.
        Play.Call("mapGenerator", "RequestRewarded", "0");
        Play.Call("mapGenerator", "RequestRewarded", "2");
        // 500 comes from the two reward 0 calls; the second reward 2 adds nothing.
        Assert.Equal(500 + 2 * earned, PlayerPrefs.GetInt("POINTS"));
    }

    [Fact]
    public void Rewarded_FailedAdGivesPanelsBackAndPendingBlocks()
    {
        // When every ad load fails, the request adds nothing and turns the points panels and the
        // skip button back on.
        MobileAds.failLoads = true;
        Maze();
        Play.Call("mapGenerator", "RequestRewarded", "0");
        Assert.Equal(0, PlayerPrefs.GetInt("POINTS"));
        Assert.True(mg.panelAddPoints.activeSelf && mg.panelRewardedX2.activeSelf && mg.RequestSkipButton.interactable);

        // With REWARD_STATUS at -1 the request adds nothing and, even after 60 frames, leaves the
        // panel hidden and the button disabled.
        PlayerPrefs.SetInt("REWARD_STATUS", -1);
        Play.Call("mapGenerator", "RequestRewarded", "0");
        Play.Frames(60);
        Assert.Equal(0, PlayerPrefs.GetInt("POINTS"));
        Assert.False(mg.panelAddPoints.activeSelf || mg.RequestSkipButton.interactable);
    }

    [Fact]
    public void M6_SkinsAreBoughtWithPointsThenSelected()
    {
        Maze();
        // 299 points are one short of skin 3's price of 300, so the first ChangeSkin leaves it
        // locked.
        PlayerPrefs.SetInt("POINTS", 299);
        Play.Call("mapGenerator", "ShowOrHidePanelSkins");
        Assert.Equal("Points: 299", mg.skinsUserPoints.text);
        Transform skin3 = mg.allSkins[3].transform;
        Assert.True(mg.allSkins[0].transform.Find("selected").gameObject.activeSelf);
        Assert.True(skin3.Find("locked").gameObject.activeSelf && skin3.Find("buy").gameObject.activeSelf);

        Play.Call("mapGenerator", "ChangeSkin", "3");
        Assert.Equal(0, PlayerPrefs.GetInt("SKIN3"));
        // Exactly 300 buys it, spends every point and plays the buy sound without selecting it; a
        // further ChangeSkin on an owned skin selects it and recolours the player.
        PlayerPrefs.SetInt("POINTS", 300);
        Play.Call("mapGenerator", "ChangeSkin", "3");
        Assert.Equal(1, PlayerPrefs.GetInt("SKIN3"));
        Assert.Equal("Points: 0", mg.skinsUserPoints.text);
        Assert.False(skin3.Find("locked").gameObject.activeSelf);
        Assert.Equal(new[] { "buy" }, Played(Camera.main.GetComponent<AudioSource>()));
        Assert.Equal(0, PlayerPrefs.GetInt("SKIN"));

        Play.Call("mapGenerator", "ChangeSkin", "3");
        Assert.Equal(3, PlayerPrefs.GetInt("SKIN"));
        Assert.True(skin3.Find("selected").gameObject.activeSelf);
        Assert.Equal(Core.GetSkinColor(3), mg.player.GetComponent<Renderer>().material.color);
    }

    [Theory]
    [InlineData(5, 300)]
    [InlineData(6, 600)]
    [InlineData(11, 1000)]
    [InlineData(12, 1500)]
    public void SkinPriceTiers(int index, int price)
    {
        Maze();
        // Each price is tried one point short, which must not buy, and exactly at the price, which
        // must buy and leave 0 points; skins 5 and 6, and 11 and 12, sit on either side of a price
        // step.
        PlayerPrefs.SetInt("POINTS", price - 1);
        Play.Call("mapGenerator", "ChangeSkin", index.ToString());
        Assert.Equal(0, PlayerPrefs.GetInt("SKIN" + index));
        PlayerPrefs.SetInt("POINTS", price);
        Play.Call("mapGenerator", "ChangeSkin", index.ToString());
        Assert.Equal(1, PlayerPrefs.GetInt("SKIN" + index));
        Assert.Equal(0, PlayerPrefs.GetInt("POINTS"));
    }

    [Fact]
    public void M7_InterstitialOnceAMinute()
    {
        Maze();
        PaintAll();
        // Completing the level shows one interstitial; a RepeatLevel straight after falls inside
        // the gap, while a PREVAD two minutes back lets the next one show.
        Assert.Equal(1, InterstitialAd.shownCount);
        Play.Call("mapGenerator", "RepeatLevel");
        Assert.Equal(1, InterstitialAd.shownCount);
        PlayerPrefs.SetString("PREVAD", DateTime.UtcNow.AddMinutes(-2).ToString());
        Play.Call("mapGenerator", "RepeatLevel");
        Assert.Equal(2, InterstitialAd.shownCount);
    }
}
