/*
 * Plays the game scene through the Play harness. Each test builds a board, either the default
 * level 1 or one given to Level as cells written as two map indices and a colour, with * marking
 * an exit ball. It then taps the shot point, advances frames and checks the board, the thrower,
 * the end state and the player profile. Between them the tests cover popping and dropping, a
 * turning level with timed pops, misses, landing limits, star scoring and the end screen's
 * buttons.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Mew.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class GameTests
{
    /// <summary>
    /// Every shot is fired from this one screen point, so where a board lies decides where the ball
    /// lands.
    /// </summary>
    const string Tap = "tap 540 300";

    [Fact]
    public void Tap_ShootsUp_CountDrops_ThreeBluesPop()
    {
        using var p = new Play();
        p.Home().Game();
        Assert.Equal(5, Board.ballsLeft);
        // Two frames are enough for the count and its label to drop to 4 while the ball is still
        // rising between the thrower and y = -1.
        p.Run(Tap, "frames 2");
        Assert.Equal(4, Board.ballsLeft);
        Assert.Equal("4", Obj("MovesLeft").GetComponent<Text>().text);
        float y = Gc.lastThrownBall.transform.position.y;
        Assert.True(y > Obj("Thrower").transform.position.y && y < -1, "flying up: " + y);
        // The blues pop and the board empties, so with no exit ball left the game ends without
        // failing.
        p.Run("frames 60");
        Assert.Empty(Board.balls);
        Assert.Empty(Gc.exitBalls);
        Assert.True(Gc.gameOver && !Gc.failed);
    }

    [Fact] // Puzzle.searchForScores, checkDepartedBalls, Thrower.getNextColor
    public void Shot_TwoDontPop_ThreePop_CutOffBallsDrop_ThrowerOffersOnlyColoursLeft()
    {
        using var p = new Play();
        // A lone blue exit ball plus one blue shot makes only two blues, which stay on the board.
        p.Level("10,10,1*");
        p.Home().Game().Run(Tap, "frames 60");
        Assert.Equal(2, Board.balls.Count);
        Assert.All(Board.balls, b => Assert.Equal(GameConsts.BALLCOLOR_BLUE, b.color));
        Assert.Single(Gc.exitBalls);

        // blue exit ball with a blue above it and a black hanging from that blue; a red pair apart
        p.Level("10,10,1* 10,9,1 10,8,5 4,10,2* 5,10,2");
        p.Home().Game();
        // Forcing the next colour makes the shot blue, so it completes a group of three with the
        // blues at 10,10 and 10,9.
        Gc.thrower.nextColor = GameConsts.BALLCOLOR_BLUE;
        p.Run(Tap, "frames 60");
        Assert.Null(Board.map[10][10].ball);
        Assert.Null(Board.map[10][8].ball); // the black, cut off from every exit ball
        Assert.Equal(new[] { GameConsts.BALLCOLOR_RED, GameConsts.BALLCOLOR_RED }, Board.balls.Select(b => b.color));
        // With only reds left on the board, both the next and the incoming colour become red, and
        // the red exit ball keeps the game going.
        Assert.Equal(GameConsts.BALLCOLOR_RED, Gc.thrower.nextColor);
        Assert.Equal(GameConsts.BALLCOLOR_RED, Gc.thrower.incomingColor);
        Assert.False(Gc.gameOver);
    }

    [Fact]
    public void Level2_Turns_ChangesSpeedAndDirection_PopsInBalls()
    {
        using var p = new Play();
        p.Launch();
        // Raised before the home screen settles over 200 frames, so Game starts level 2.
        PlayerProfile.setMaxReachedLevel(2);
        p.Run("frames 200");
        p.Game();
        Assert.InRange(Board.transform.eulerAngles.z, 5f, 29f); // turning down from 30
        Assert.Equal((20f, -1), (Board.turnSpeed, Board.turnDirection));
        p.Run("frames 150");
        Assert.Equal(0f, Board.turnSpeed); // after 3 s, held at the snap angle 330
        Assert.InRange(Board.transform.eulerAngles.z, 329.5f, 330.5f);
        Assert.Equal(-1, Board.turnDirection);
        p.Run("frames 60");
        Assert.Equal(1, Board.turnDirection); // after 4 s
        Assert.Equal(9, Board.balls.Count);
        p.Run("frames 60");
        Assert.Equal(20f, Board.turnSpeed); // after 2 s more, turning the other way
        Assert.InRange(Board.transform.eulerAngles.z, 331f, 350f);
        p.Run("frames 60");
        // A ball has popped in since the count of 9 above.
        Assert.Equal(10, Board.balls.Count);

        using var q = new Play();
        CultureInfo.CurrentCulture = new CultureInfo("tr-TR"); // a comma decimal separator
        // For a ball to pop in within 40 frames, the level's 0.5 must be read independently of the
        // culture set above.
        q.Level("10,10,1*", "<popFrequency>0.5</popFrequency>");
        q.Home().Game().Run("frames 40");
        Assert.True(Board.balls.Count > 1, "a ball pops in every 0.5 s");
    }

    [Fact] // shots at x = 0 miss a board lying off to the left
    public void Misses_SixShowAHint_OutOfBallsFails()
    {
        using var p = new Play();
        // With six balls, five misses raise no warning; the sixth miss raises the bottom warning
        // with one of five localized hints and fails the level as out of balls.
        p.Level("5,10,1*", ballsLeft: 6);
        p.Home().Game();
        for (int i = 0; i < 5; i++) p.Run(Tap, "frames 110");
        Assert.Equal(5, Gc.consecutiveMisses);
        Assert.False(Gc.homeScreen.bottomWarningUp || Gc.failed);
        p.Run(Tap, "frames 110");
        Assert.True(Gc.homeScreen.bottomWarningUp);
        var hints = Enumerable.Range(1, 5).Select(i => LocalizationManager.getLocalText("consecutiveMiss" + i, null));
        Assert.Contains(Obj("SharePanelText").GetComponent<Text>().text, hints);
        Assert.True(Gc.failed);
        Assert.Equal(GameConsts.GAMEOVER_OUTOFBALLS, Gc.overReason);
        p.Run("frames 70");
        Assert.True(Obj("EndScreen").activeSelf);
        // A failed level earns no stars and does not unlock level 2.
        Assert.False(PlayerProfile.levelStars.ContainsKey(1));
        Assert.Equal(1, PlayerProfile.maxReachedLevel);
    }

    [Fact] // each board is turned so that its one ball stands straight above the thrower
    public void PlacedBall_Beyond6Warns_Beyond69Fails_DullCellFails()
    {
        using var p = new Play();
        p.Level("0,7,1*", "<startingRotation>282.73</startingRotation>"); // 6.48 out: the shot lands at 6.87
        p.Home().Game().Run(Tap, "frames 30");
        // Landing at 6.87 is past 6 but not past 6.9, so the shot only triggers the warning and
        // the ball stays on the board, making 2.
        Assert.Equal("Warning", Obj("Limits").GetComponent<Animator>().lastTrigger);
        Assert.False(Gc.gameOver);
        Assert.Equal(2, Board.balls.Count);

        p.Level("0,4,1*", "<startingRotation>291.79</startingRotation>"); // 7.7 out: the shot lands at 8.14
        p.Home().Game().Run(Tap, "frames 30");
        // Landing at 8.14 is past 6.9, so the level fails out of border; the warning still fires
        // and the camera zooms in below size 5.
        Assert.True(Gc.failed);
        Assert.Equal(GameConsts.GAMEOVER_OUTOFBORDER, Gc.overReason);
        Assert.Equal("Warning", Obj("Limits").GetComponent<Animator>().lastTrigger);
        Assert.True(Gc.gameCam.orthographicSize < 5, "zoomed to the ball");

        p.Level("10,10,1* 10,9,X 11,9,X"); // a shot up the middle lands above the centre ball
        p.Home().Game().Run(Tap, "frames 30");
        // A landing among the cells marked X fails the level, and the shot ball is left in one of
        // them.
        Assert.True(Gc.gameOver && Gc.failed);
        Assert.True((Board.map[10][9].ball ?? Board.map[11][9].ball) != null);
    }

    [Fact]
    public void LastExitBallPopped_SavesStarsAndNextLevel_ShowsEndScreen()
    {
        using var p = new Play();
        p.Home().Game().Run(Tap, "frames 90");
        // Winning level 1 in one shot stores 3 stars and unlocks level 2; the relaunch below shows
        // that both values are saved and read back.
        Assert.Equal(3, PlayerProfile.levelStars[1]);
        Assert.Equal(2, PlayerProfile.maxReachedLevel);
        Assert.True(Obj("EndScreen").activeSelf);
        Assert.True(Gc.gamePaused);
        p.Launch();
        Assert.Equal(3, PlayerProfile.levelStars[1]);
        Assert.Equal(2, PlayerProfile.readMaxReachedLevel());
    }

    [Fact] // one shot wins with 4 balls left
    public void Stars_FromBallsLeftAgainstThresholds()
    {
        // One shot uses one ball, so 5 balls leave 4. With three stars at 5 and two at 4 that
        // scores 2 stars, with both at 5 it scores 1, and 1 ball with no thresholds given still
        // scores 3.
        foreach (var (rules, left, stars) in new[] {
            ("<threeStars>5</threeStars><twoStars>4</twoStars>", 5, 2),
            ("<threeStars>5</threeStars><twoStars>5</twoStars>", 5, 1),
            ("", 1, 3) })
        {
            using var p = new Play();
            p.Level("10,10,1* 9,11,1 10,11,1", rules, left);
            p.Home().Game().Run(Tap, "frames 90");
            Assert.Equal(stars, PlayerProfile.levelStars[1]);
        }
    }

    [Fact]
    public void EndScreen_ClipLoops_CloseParks_ShareGif_Replay_Home_Continue()
    {
        using var p = new Play();
        p.Home().Game().Run(Tap, "frames 90");
        var clip = Gc.recorder.GetFrames();
        var shown = Enumerable.Range(0, clip.Length * 6).Select(_ => { p.Run("frames 1"); return Obj("GifPreview").GetComponent<RawImage>().texture; }).ToList();
        Assert.True(clip.All(shown.Contains), "the preview shows every recorded frame");
        // Showing the first frame again after the last one shows that the preview wraps around.
        Assert.True(shown.LastIndexOf(clip[0]) > shown.IndexOf(clip[^1]), "loops back to the first frame");

        p.Run("release ClosePreview");
        // Closing parks the preview off-screen at x = -10000 rather than hiding it.
        Assert.Equal(-10000, Obj("GifPreview").transform.position.x);
        p.Run("release ShareButton");
        // Sharing writes exactly one gif to the persistent folder and passes its path to the share
        // activity.
        string gif = Directory.GetFiles(p.Persistent, "*.gif").Single();
        Assert.Contains(p.Out.Split('\n'), l => l.StartsWith("startActivity") && l.Contains("type=image/gif") && l.Contains(gif));

        p.Run("release ReplayButton");
        // Replay restarts level 1, unpaused, with 5 balls left and 3 balls on the board.
        Assert.Equal((1, 5, 3), (Gc.currentLevel, Board.ballsLeft, Board.balls.Count));
        Assert.False(Obj("EndScreen").activeSelf || Gc.gamePaused);

        p.Run(Tap, "frames 90", "release HomeButton");
        // Going home brings back the preview, but the Play button appears only after 60 more
        // frames.
        Assert.True(Gc.preview);
        Assert.False(Obj("PlayButton").activeInHierarchy);
        p.Run("frames 60");
        Assert.True(Obj("PlayButton").activeInHierarchy);
        Assert.Equal("Level 1", Obj("LevelName").GetComponent<Text>().text);

        p.Game().Run(Tap, "frames 90", "release ContinueButton");
        // Continue moves on to level 2, with 3 balls left and 9 balls on its board.
        Assert.Equal((2, 3, 9), (Gc.currentLevel, Board.ballsLeft, Board.balls.Count));
    }
}
