/*
 * Plays the game through its scenes as a player would: the Engine frame loop advances simulated
 * time at 60 frames a second, and Player presses, moves and lifts a finger over the grid. The
 * tests then check the scene, texts, sprites and stored prefs. Each test starts from an Engine
 * reset with the scenes registered, and Console output is captured, so the sound, ad and browser
 * lines written during play can be asserted in order. The round's targets and the loaded
 * interstitial are read from private fields by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The jobs of shared/JOBS.md, played through the scenes as the game joins them
public class GameTests
{
    /// <summary>
    /// Holds everything written to Console after the constructor redirects it.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // Console is redirected first so nothing written during setup escapes the capture; Reset
        // clears objects, frames, any pending scene, prefs and ad flags before Register, so no
        // test sees what an earlier one left.
        Console.SetOut(output);
        Engine.Reset();
        Scenes.Register();
    }

    // The loading screen, then the Play button
    static GameController StartRound(bool firstPlay = false)
    {
        // Unless firstPlay is set, FIRST_PLAY is stored as 1 before loading, which keeps the guide
        // hidden. With firstPlay the stored value, if any, decides.
        if (!firstPlay)
            Common.SetInt(Common.FIRST_PLAY, 1);
        Engine.Load(Scenes.First);
        // 5.1 s is 306 frames, just past the loading screen's five seconds.
        Engine.Run(5.1f);
        return NewRound(() => SceneManager.LoadScene("GameScene"));
    }

    static GameController NewRound(Action click)
    {
        click();
        // Engine.Frame loads a pending scene only at the end of a frame, after its Start and
        // Update passes. The second frame therefore gives the new scene's behaviours their Start,
        // after which GameController.Inst is the new round's controller.
        Engine.Frame();
        Engine.Frame();
        return GameController.Inst;
    }

    /// <summary>
    /// GetField returns null for an unknown or non-instance name, so a wrong field name fails here
    /// with a NullReferenceException.
    /// </summary>
    static T Private<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

    static List<RINDEX> Targets() => Private<List<RINDEX>>(GameController.Inst, "searchLst");

    /// <summary>
    /// Drags from the target's first cell to its last. Hold aims a quarter cell past the last
    /// centre in the drag direction, then Drag releases.
    /// </summary>
    static void Find(RINDEX t) => Player.Drag(t.iLst[0].i, t.iLst[0].j, t.iLst.Last().i, t.iLst.Last().j);

    /// <summary>
    /// Sorted so the check ignores target order; level 1, for example, gives 3,3,3,3,3,3,4,4.
    /// </summary>
    static int[] Lengths() => Targets().Select(t => t.iLst.Count).OrderBy(n => n).ToArray();

    /// <summary>
    /// RemoveEmptyEntries drops the empty piece after the final newline, so a test with no output
    /// sees an empty array.
    /// </summary>
    string[] Lines() => output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);

    [Fact]
    public void LoadingScreenOpensStartSceneAfterFiveSeconds()
    {
        Engine.Load(Scenes.First);
        // 4.9 s is 294 frames, 0.2 s more makes 306, so the switch lands between 294 and 306
        // frames.
        Engine.Run(4.9f);
        Assert.Equal(Scenes.First, Engine.scene);
        Engine.Run(0.2f);
        Assert.Equal("StartScene", Engine.scene);
    }

    [Fact]
    public void RoundLaysGridTargetsTimerAndRequestsAd()
    {
        GameController game = StartRound();
        GameObject[,] grid = Player.Grid();
        // Every cell's name matches its sprite's name, and the rStr check below relies on this.
        Assert.All(grid.Cast<GameObject>(), c => Assert.Equal(c.name, c.GetComponent<SpriteRenderer>().sprite.name));
        List<RINDEX> targets = Targets();
        Assert.Equal(8, targets.Count);
        Assert.Equal(8, targets.Select(t => t.rStr).Distinct().Count());
        foreach (RINDEX t in targets)
        {
            // The first step must be one of the eight unit moves, and every later cell repeats it,
            // so each target runs straight along a row, column or diagonal.
            int di = t.iLst[1].i - t.iLst[0].i, dj = t.iLst[1].j - t.iLst[0].j;
            Assert.True(Math.Abs(di) <= 1 && Math.Abs(dj) <= 1 && (di != 0 || dj != 0));
            for (int k = 0; k < t.iLst.Count; k++)
            {
                Assert.Equal(t.iLst[0].i + k * di, t.iLst[k].i);
                Assert.Equal(t.iLst[0].j + k * dj, t.iLst[k].j);
            }
            Assert.Equal(t.rStr, string.Join("_", t.iLst.Select(x => grid[x.i, x.j].name)));
        }
        Assert.Equal(24, Player.Sprites(Common.SHAPE_ORDER / 2).Length);
        // 4:30 is 270 seconds; only two frames have passed since the round began.
        Assert.Equal("4:30", game.txtTimer.text);
        Assert.True(Private<InterstitialAd>(Ads.Inst, "interstial").IsLoaded());
    }

    [Fact]
    public void FirstPlayShowsGuideAndWaitsForGotIt()
    {
        GameController game = StartRound(firstPlay: true);
        Assert.True(game.canvasGuide.activeSelf);
        // Three seconds with the guide open leave the timer untouched; it starts only after Got
        // It.
        Engine.Run(3f);
        Assert.Equal("4:30", game.txtTimer.text);
        game.GotItOnClick();
        Assert.False(game.canvasGuide.activeSelf);
        Engine.Run(1f);
        Assert.Equal("4:29", game.txtTimer.text);

        // A retry in the same run does not bring the guide back.
        game = NewRound(game.RetryOnClick);
        Assert.False(game.canvasGuide.activeSelf);
        Engine.Run(1f);
        Assert.Equal("4:29", game.txtTimer.text);
    }

    [Fact]
    public void DragAlongEachOfTheEightDirectionsShowsItsShapes()
    {
        GameController game = StartRound();
        GameObject[,] grid = Player.Grid();
        // From (6,6), three steps in any direction reach rows and columns 3 to 9, all inside the
        // 12 by 12 grid.
        foreach ((int di, int dj) in new[] { (0, 1), (0, -1), (1, 0), (-1, 0), (1, 1), (-1, -1), (1, -1), (-1, 1) })
        {
            Player.Hold(6, 6, 6 + 3 * di, 6 + 3 * dj);
            // While the finger is held, the line has two points, its start and its current end.
            Assert.Equal(2, game.GetComponent<LineRenderer>().positionCount);
            Sprite[] expected = Enumerable.Range(0, 4).Select(k => grid[6 + k * di, 6 + k * dj].GetComponent<SpriteRenderer>().sprite).ToArray();
            // The active slide shapes show the four cells' sprites in drag order.
            Assert.Equal(expected, game.slideShapeLst.Where(s => s.activeSelf).Select(s => s.GetComponent<Image>().sprite));
            Engine.Release();
        }
    }

    [Fact]
    public void PressOutsideGridOrCrookedDragSelectsNothing()
    {
        GameController game = StartRound();
        Engine.Press(new Vector2(5f, 5f));
        Engine.Move(new Vector2(300f, 5f));
        Assert.Equal(0, game.GetComponent<LineRenderer>().positionCount);
        Engine.Release();
        // (2,2) to (3,5) is one row down and three columns across, so it is neither a line nor a
        // diagonal.
        Player.Hold(2, 2, 3, 5);
        Assert.DoesNotContain(game.slideShapeLst, s => s.activeSelf);
        Engine.Release();
        // Neither gesture writes a sound line.
        Assert.Empty(Lines());
    }

    [Fact]
    public void ReleaseOnTargetMarksItFoundOnce()
    {
        StartRound();
        RINDEX target = Targets()[0];
        Find(target);
        Assert.Equal(target.iLst.Count, Player.Sprites(Common.SHAPE_ORDER / 2).Count(s => s.GetComponent<SpriteRenderer>().color.a < 1f));
        Assert.Equal(2 * target.iLst.Count, Player.Sprites(Common.SHAPE_ORDER + 1).Length);
        // A second find of the same target adds no marker sprites; the expected lines show it
        // plays touch instead of found, as does the two-cell drag.
        Find(target);
        Assert.Equal(2 * target.iLst.Count, Player.Sprites(Common.SHAPE_ORDER + 1).Length);
        Player.Drag(0, 0, 0, 1);
        Assert.Equal(new[] { "[sound] found", "[sound] touch", "[sound] touch" }, Lines());
    }

    [Fact]
    public void FindingAllEightCompletesTheLevel()
    {
        GameController game = StartRound();
        Targets().ForEach(Find);
        Assert.False(game.canvasSuccess.activeSelf);
        // The success canvas appears only after a short wait, not on the final release.
        Engine.Run(0.2f);
        Assert.True(game.canvasSuccess.activeSelf);
        Assert.Equal("Level 1", game.txtSuccLevel.text);
        Assert.Equal(1, Common.GetInt(Common.NUM_SUCCESS));
    }

    [Fact]
    public void TargetLengthsFollowTheLevel()
    {
        StartRound();
        // Rows are levels 0 to 5; each length appears twice, giving eight targets, and levels 4
        // and 5 use the same set.
        int[][] expected = { new[] { 3, 3, 3, 3 }, new[] { 3, 3, 3, 4 }, new[] { 3, 3, 4, 4 }, new[] { 3, 3, 4, 5 }, new[] { 3, 4, 5, 6 }, new[] { 3, 4, 5, 6 } };
        for (int level = 0; level < expected.Length; level++)
        {
            Common.SetInt(Common.NUM_SUCCESS, level);
            NewRound(GameController.Inst.NextOnClick);
            Assert.Equal(expected[level].SelectMany(n => new[] { n, n }), Lengths());
        }
    }

    [Fact]
    public void ClockCountsDownThenOffersBonusTime()
    {
        GameController game = StartRound();
        // 21 s from 4:30 gives 4:09; 249 s more reaches 0:00 at 270 s, and the bonus canvas opens
        // 0.1 s after that.
        Engine.Run(21f);
        Assert.Equal("4:09", game.txtTimer.text);
        Engine.Run(249f);
        Assert.Equal("0:00", game.txtTimer.text);
        Assert.False(game.canvasBonusTime.activeSelf);
        Engine.Run(0.1f);
        Assert.True(game.canvasBonusTime.activeSelf);
        Find(Targets()[0]);
        // With the clock out, a correct drag places no markers.
        Assert.Empty(Player.Sprites(Common.SHAPE_ORDER + 1));
    }

    [Fact]
    public void WatchingTheAdAddsAMinute()
    {
        GameController game = StartRound();
        // 271 s passes both the 270-s clock and the 0.1-s wait, so the bonus canvas is open.
        Engine.Run(271f);
        game.WatchAdOnClick();
        Assert.Contains("[ad] AdMob RewardedAd YOUR_ADMOB_REWARDED_ID", Lines());
        Assert.False(game.canvasBonusTime.activeSelf);
        Assert.Equal("1:00", game.txtTimer.text);
        // One minute plus a second brings the bonus canvas back.
        Engine.Run(61f);
        Assert.True(game.canvasBonusTime.activeSelf);
        // Closed early: no reward, but the next video is loaded
        RewardedAd.watchedToEnd = false;
        // With the video closed early, no reward is given, but the close handler still requests
        // another video, so the next click can show one.
        game.WatchAdOnClick();
        Assert.True(game.canvasBonusTime.activeSelf);
        RewardedAd.watchedToEnd = true;
        game.WatchAdOnClick();
        Engine.Run(1f);
        // The second reward restarts the clock at 1:00, and one second later it reads 0:59.
        Assert.Equal("0:59", game.txtTimer.text);
        Find(Targets()[0]);
        Assert.NotEmpty(Player.Sprites(Common.SHAPE_ORDER + 1));
    }

    [Fact]
    public void ClosingBonusTimeEndsTheGameWithAnAd()
    {
        GameController game = StartRound();
        Engine.Run(271f);
        game.BonusTimeCloseOnClick();
        Assert.True(game.canvasGameOver.activeSelf);
        Assert.DoesNotContain(Lines(), l => l.StartsWith("[ad]"));
        // The game-over ad arrives only after a delay: there is none at close, and one after 0.15
        // s.
        Engine.Run(0.15f);
        Assert.Contains(Lines(), l => l.StartsWith("[ad]"));
    }

    [Fact]
    public void NextAndRetryStartANewRoundAtTheSameLevel()
    {
        Common.SetInt(Common.NUM_SUCCESS, 1);
        GameController first = StartRound();
        GameController second = NewRound(first.NextOnClick);
        // The old controller compares equal to null once its scene is replaced.
        Assert.True(first == null && second != null);
        Assert.Equal(new[] { 3, 3, 3, 3, 3, 3, 4, 4 }, Lengths());
        GameController third = NewRound(second.RetryOnClick);
        Assert.True(second == null && third != null);
        Assert.Equal(new[] { 3, 3, 3, 3, 3, 3, 4, 4 }, Lengths());
        // Each of the two buttons writes exactly one click sound.
        Assert.Equal(new[] { "[sound] click", "[sound] click" }, Lines());
    }

    [Fact]
    public void RateOpensTheStorePage()
    {
        StartRound().RateOnClick();
        Assert.Equal(new[] { "[sound] click", "[browser] " + Common.linkStr }, Lines());
    }

    [Fact]
    public void HintSpendsOneStoredHintOnceARound()
    {
        GameController game = StartRound();
        // With no hints stored this press spends nothing. With two stored, two more presses spend
        // only one, and the retried round may spend another.
        game.BtnHintOnClick();
        Common.SetInt(Common.NUM_HINTS, 2);
        game.BtnHintOnClick();
        game.BtnHintOnClick();
        Assert.Equal(1, Common.GetInt(Common.NUM_HINTS));
        NewRound(game.RetryOnClick).BtnHintOnClick();
        Assert.Equal(0, Common.GetInt(Common.NUM_HINTS));
    }

    [Fact]
    public void AudioPlayIsKeptAcrossScenesAndPlaysItsClips()
    {
        GameController game = StartRound();
        AudioPlay audio = AudioPlay.instance;
        NewRound(game.RetryOnClick);
        Assert.True(audio != null && audio == AudioPlay.instance);
        output.GetStringBuilder().Clear();
        Common.ClickSound();
        Common.FalseSound();
        Common.RightSound();
        Assert.Equal(new[] { "[sound] click", "[sound] touch", "[sound] found" }, Lines());
    }

    [Fact]
    public void AdsIsKeptAcrossScenesAndShowsBothNetworks()
    {
        GameController game = StartRound();
        Ads ads = Ads.Inst;
        NewRound(game.RetryOnClick);
        Assert.True(ads != null && ads == Ads.Inst);
        Assert.True(ads.IsUnityAdsAvailable());
        output.GetStringBuilder().Clear();
        ads.ShowUnityAds();
        ads.ShowInterstitial();
        // The first show uses the interstitial up, so the second writes nothing.
        ads.ShowInterstitial();
        Assert.Equal(new[] { "[ad] Unity Ads video", "[ad] AdMob InterstitialAd YOUR_ADMOB_INTERSTITIAL_ID" }, Lines());
    }

    [Fact]
    public void ProgressIsKeptAcrossRuns()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        PlayerPrefs.Open(file);
        GameController game = StartRound(firstPlay: true);
        Assert.True(game.canvasGuide.activeSelf);
        Common.SetInt(Common.NUM_SUCCESS, 4);
        // Reset opens prefs with no file, and reopening the same file brings back the first run's
        // values, which hide the guide and give level-4 lengths.
        Engine.Reset();
        PlayerPrefs.Open(file);
        game = StartRound(firstPlay: true);
        Assert.False(game.canvasGuide.activeSelf);
        Assert.Equal(new[] { 3, 3, 4, 4, 5, 5, 6, 6 }, Lengths());
        File.Delete(file);
    }
}
