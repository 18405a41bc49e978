/*
 * Runs three tests, each in its own fresh Play world, that check the program's support code:
 * logged messages in the on-screen Logger text, layer changes spreading down a scene subtree,
 * title font size at a given screen size, object pool reuse, and localized text lookup with
 * fallback.
 */
using System.Linq;
using Mew.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class SupportTests
{
    [Fact]
    public void BLogger_PutsEachMessageOnItsOwnLine()
    {
        using var p = new Play();
        p.Home();
        BLogger.log("a");
        BLogger.log("b");
        var lines = Obj("Logger").GetComponent<Text>().text.Split('\n');
        // Only the last two lines are compared, so any text logged earlier during launch and Home
        // does not affect the result.
        Assert.Equal(new[] { "a", "b" }, lines.Skip(lines.Length - 2));
    }

    [Fact]
    public void SceneHelpers_LayerOnAllDescendants_FontScalesWithScreenHeight()
    {
        using var p = new Play();
        // One frame is enough for Title to be sized for the 540x960 screen, before the splash
        // ends.
        p.Launch("--screen", "540x960").Run("frames 1");
        Assert.Equal(100, Obj("Title").GetComponent<Text>().fontSize);
        p.Home();
        CynevoSceneUtil.SetLayerRecursively(Obj("HomeScreen"), 5);
        Assert.Equal(new[] { 5, 5, 5, 5 }, new[] { "HomeScreen", "MenuHole", "StarsPanel", "Star1" }.Select(n => Obj(n).layer));
        Assert.Equal(0, Obj("Settings").layer);
    }

    [Fact]
    public void Pool_NeverHandsOutOneObjectTwice_MissingTextFallsBack()
    {
        using var p = new Play();
        p.Launch();
        var pool = ObjectPool.Instance;
        var a = pool.useObject("Prefabs/KBall");
        pool.killObject(a);
        // A second kill of the same object must not add it to the pool twice, or the next two
        // useObject calls could both return it.
        pool.killObject(a);
        Assert.False(a.activeSelf);
        var x = pool.useObject("Prefabs/KBall");
        var y = pool.useObject("Prefabs/KBall");
        Assert.NotSame(x, y);
        Assert.Contains(a, new[] { x, y });
        Assert.True(x.activeSelf && y.activeSelf);

        // An unknown slug returns the given fallback, while a known slug returns its text instead.
        Assert.Equal("fb", LocalizationManager.getLocalText("nope", "fb"));
        Assert.Equal("Level", LocalizationManager.getLocalText(LocalSlugs.LEVEL, "fb"));
    }
}
