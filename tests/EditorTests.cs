/*
 * Drives the level editor scene through the Play harness with scripted key, press, hover and
 * release commands, then reads the editor's map and state back. The first test covers picking
 * colours, painting by dragging, tapping a cell through painted, exit and empty, and a save and
 * load round trip under a comma-decimal culture. The second checks where temporary and production
 * saves go, and that the game loads the production save.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class EditorTests
{
    static EditorBall Cell(int i, int j) => EditorController.Instance.map[i][j].ball;

    [Fact]
    public void Editor_PicksColours_Paints_MarksExit_SavesAndLoadsBack()
    {
        using var p = new Play();
        p.Launch("--scene", "EditorScene", "--workspace", "LocalLevels");
        var ed = EditorController.Instance;
        var cursor = Obj("CurrentBall").GetComponent<SpriteRenderer>();
        p.Run("key S");
        Assert.Equal(5, ed.currentColor);
        p.Run("press PanelQ", "release PanelQ");
        // A panel pick changes both the colour and the cursor sprite; the sprite index is the
        // colour minus one, so colour 1 shows ballSprites[0].
        Assert.Equal((1, ed.ballSprites[0]), (ed.currentColor, cursor.sprite));
        p.Run("press PanelS", "release PanelS"); // the panel's S shows the S key's sprite
        Assert.Equal((5, ed.ballSprites[4]), (ed.currentColor, cursor.sprite));
        p.Run("key W");
        Assert.Equal((2, ed.ballSprites[1]), (ed.currentColor, cursor.sprite));

        // The drag paints colour 2 into both cells it passes while pressed, 10,10 and 11,10;
        // hovering 12,10 after the release paints nothing, so that cell stays 0.
        p.Run("press 10,10", "hover 11,10", "release 11,10", "hover 12,10");
        Assert.Equal(new[] { 2, 2, 0 }, new[] { Cell(10, 10), Cell(11, 10), Cell(12, 10) }.Select(b => b.colorInt));
        Assert.True(ed.unsavedChanges);
        // A tap on a cell already painted in the current colour marks it as an exit ball instead
        // of repainting it.
        p.Run("press 11,10", "release 11,10");
        Assert.True(Cell(11, 10).isExitBall);
        // From empty, the first tap paints 12,10 and the second marks it as an exit; the third tap
        // below clears the exit and the colour together.
        p.Run("press 12,10", "release 12,10", "press 12,10", "release 12,10");
        Assert.True(Cell(12, 10).isExitBall);
        p.Run("press 12,10", "release 12,10");
        Assert.False(Cell(12, 10).isExitBall);
        Assert.Equal(0, Cell(12, 10).colorInt);
        p.Run("key A", "press 9,10", "release 9,10");

        CultureInfo.CurrentCulture = new CultureInfo("tr-TR"); // a comma decimal separator
        // The save stores these values and they are overwritten afterwards, so the load must
        // restore 20, 0.5 and 9 from the file rather than keep what is in memory.
        ed.speeds = new[] { 20f, 0.5f };
        ed.ballsLeft = 9;
        p.Run("call EditorController saveLevel false 7");
        Assert.True(File.Exists(Path.Combine(p.Data, "Resources/Levels/LocalLevels/level7.xml")));
        Assert.False(ed.unsavedChanges);
        // This edit comes after the save, so the load below must drop it, leaving 13,10 at 0 and
        // unsavedChanges false.
        p.Run("press 13,10", "release 13,10");
        Assert.True(ed.unsavedChanges);
        ed.speeds = new float[0];
        ed.ballsLeft = 3;

        p.Run("call EditorController loadLevel 7");
        Assert.Equal(new[] { 9, 2, 2, 0, 0 }, new[] { 9, 10, 11, 12, 13 }.Select(i => Cell(i, 10).colorInt));
        Assert.Equal(new[] { false, true, false, false }, new[] { 10, 11, 12, 13 }.Select(i => Cell(i, 10).isExitBall));
        Assert.Equal(new[] { 20f, 0.5f }, ed.speeds);
        Assert.Equal(9f, ed.ballsLeft);
        Assert.False(ed.unsavedChanges);
    }

    [Fact] // workspace temp saves, and the production folder the game reads
    public void Editor_TempSaveGoesToTempLevels_ProductionSavePlaysInTheGame()
    {
        using var p = new Play();
        p.Launch("--scene", "EditorScene", "--workspace", "ProductionLevels");
        p.Run("key Q", "press 10,10", "release 10,10", "press 10,10", "release 10,10", "key W", "press 9,10", "release 9,10");
        p.Run("call EditorController saveLevel true 1");
        var temp = Directory.GetFiles(Path.Combine(p.Data, "Resources/Levels/TempLevels"), "*.xml");
        Assert.EndsWith("level1.xml", Assert.Single(temp));
        Assert.EndsWith("level1.xml", EditorController.Instance.tempSaveFileName);
        Assert.StartsWith("TempLevels/", EditorController.Instance.tempSaveFileName);

        p.Run("call EditorController saveLevel false 1");
        p.Home();
        // The game reads the production save as level 1: the exit painted in colour 1 comes back
        // as a blue exit ball, colour 2 comes back as red, and the blue is the only exit ball.
        Assert.Equal(2, Board.balls.Count);
        var exit = Board.map[10][10].ball;
        Assert.Equal((GameConsts.BALLCOLOR_BLUE, true), (exit.color, exit.isExitBall));
        Assert.Equal(GameConsts.BALLCOLOR_RED, Board.map[9][10].ball.color);
        Assert.Equal(new[] { exit }, Gc.exitBalls);
    }
}
