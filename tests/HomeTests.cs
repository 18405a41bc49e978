/*
 * Drives the splash and home screens through the Play harness and checks what each control leaves
 * behind. The tests cover language and scene on launch, the level arrows with their
 * hold-to-repeat, the Play button, screenshot sharing, the store and leaderboard buttons, and the
 * settings panel. Assertions read UI text by object name, the player profile, and the harness's
 * captured output, where calls such as opening a URL, signing in or starting an activity appear as
 * lines.
 */
using System.IO;
using System.Linq;
using Mew.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class HomeTests
{
    /// <summary>
    /// Counts non-overlapping occurrences of part by how much the string shrinks when all of them
    /// are removed; for "ab ab" and "ab" that is (5 - 1) / 2 = 2.
    /// </summary>
    static int Count(string s, string part) => (s.Length - s.Replace(part, "").Length) / part.Length;
    static string Text(string name) => Obj(name).GetComponent<Text>().text;

    [Fact] // through the splash to MainScene's home with level 1
    public void Splash_PicksAndKeepsLanguage_ShowsTitle_ThenHome()
    {
        using var p = new Play();
        p.Launch("--lang", "Turkish");
        Assert.Equal("TR", LocalizationManager.currentLanguage);
        Assert.Contains("AppLovin: SDK initialised", p.Out);
        // At 155 frames the title and particles are still hidden. By 165 they show while the
        // splash scene is still up, and by 190 the main scene has loaded.
        p.Run("frames 155");
        Assert.False(Obj("Title").activeSelf);
        Assert.False(Obj("Particles").activeSelf);
        p.Run("frames 10");
        Assert.True(Obj("Title").activeSelf);
        Assert.True(Obj("Particles").activeSelf);
        Assert.Equal("SplashScene", Host.sceneName);
        p.Run("frames 25");
        Assert.Equal("MainScene", Host.sceneName);
        Assert.Equal("Bölüm 1", Text("LevelName"));

        // The same Play keeps its saved language over the new --lang, while the fresh Play q takes
        // English.
        p.Launch("--lang", "English"); // a later launch keeps the saved choice
        Assert.Equal("TR", LocalizationManager.currentLanguage);
        using var q = new Play();
        q.Launch("--lang", "English");
        Assert.Equal("EN", LocalizationManager.currentLanguage);
        q.Home();
        Assert.Equal("Level 1", Text("LevelName"));
        Assert.Null(Gc.homeScreen.homeCamera.targetTexture); // the empty-home capture gives the camera back
        Assert.Null(RenderTexture.active);
    }

    [Fact]
    public void LevelArrows_StepWithinReach_ReloadOnceAfterLastStep_StarsAndMoreToCome()
    {
        using var p = new Play();
        p.Home();
        p.Run("press LevelUp", "release LevelUp");
        Assert.Equal(1, Gc.currentLevel);

        PlayerProfile.setMaxReachedLevel(2);
        PlayerProfile.setLevelStars(2, 2);
        // The output lines are counted before the step, so the check below can show that the board
        // reloads exactly once after the level changes.
        int reloads = Count(p.Out, "levelStars check");
        p.Run("press LevelUp", "release LevelUp", "frames 10");
        Assert.Equal(2, Gc.currentLevel);
        Assert.Equal("Level 2", Text("LevelName"));
        Assert.Equal(3, Board.balls.Count); // level 1's board until 0.3 s have passed
        p.Run("frames 15");
        Assert.Equal(9, Board.balls.Count);
        Assert.Equal(reloads + 1, Count(p.Out, "levelStars check"));
        // Level 2 holds 2 stars, so the first two stars take the orange and the third the grey,
        // all at alpha 204.
        Color orange = new Color32(243, 166, 80, 204), grey = new Color32(130, 160, 161, 204);
        Assert.Equal(new[] { orange, orange, grey }, new[] { "Star1", "Star2", "Star3" }.Select(s => Obj(s).GetComponent<Image>().color));

        // Holding up for 40 frames at the highest reached level never steps past it.
        p.Run("press LevelUp", "frames 40", "release LevelUp");
        Assert.Equal(2, Gc.currentLevel); // never past the highest reached
        p.Run("press LevelDown", "release LevelDown");
        Assert.Equal(1, Gc.currentLevel); // a tap steps down at once
        p.Run("frames 30", "press LevelDown", "frames 30", "release LevelDown");
        Assert.Equal(1, Gc.currentLevel); // never below 1
        Assert.True(Gc.homeScreen.gameStartable); // an arrow pressed at its end leaves Play working

        // Debug mode lifts the reach limit: the press steps at once, and holding for 40 frames
        // runs up to MAX_LEVEL, where MoreToCome shows.
        PlayerProfile.debugMode = true;
        p.Run("press LevelUp");
        Assert.Equal(2, Gc.currentLevel);
        p.Run("frames 40", "release LevelUp");
        Assert.Equal(GameConsts.MAX_LEVEL, Gc.currentLevel);
        Assert.True(Obj("MoreToCome").activeSelf);
        p.Run("press LevelDown", "frames 22");
        Assert.Equal(2, Gc.currentLevel);
        Assert.False(Obj("MoreToCome").activeSelf);
        p.Run("frames 1", "release LevelDown"); // holding steps again on the 24th frame
        Assert.Equal(1, Gc.currentLevel);
    }

    [Fact]
    public void PlayButton_RefusedAtMaxLevel_ElseZoomsIn_Records_ShowsNextColour()
    {
        using var p = new Play();
        p.Home();
        PlayerProfile.debugMode = true;
        // Play at MAX_LEVEL is refused: the home preview stays and nothing is recorded.
        p.Run("press LevelUp", "frames 30", "release LevelUp", "frames 30", "click PlayButton", "frames 10");
        Assert.True(Gc.preview);
        Assert.Empty(Gc.recorder.GetFrames());

        // One level down, Play is accepted: the camera is still moving 5 frames later and is in
        // place 40 frames after that, and from then on the recorder keeps adding frames.
        p.Run("press LevelDown", "release LevelDown", "frames 30", "click PlayButton", "frames 5");
        Assert.False(Gc.preview);
        Assert.False(Gc.cameraInPos);
        p.Run("frames 40");
        Assert.True(Gc.cameraInPos);
        int recorded = Gc.recorder.GetFrames().Length;
        p.Run("frames 30");
        Assert.True(Gc.recorder.GetFrames().Length > recorded);
        // The thrower shows the sprite at the next colour minus one, and that colour must still be
        // on the board.
        int colour = Ball.colorToInt(Gc.thrower.nextColor);
        Assert.True(Obj("Thrower").activeInHierarchy);
        Assert.Same(Gc.ballSprites[colour - 1], Obj("Thrower").GetComponent<SpriteRenderer>().sprite);
        Assert.True(Board.colorsLeft[colour] > 0);
    }

    [Fact]
    public void ShareButton_WritesA1200x618Png_ThenOpensTheChooserWithIt()
    {
        using var p = new Play();
        p.Home();
        p.Run("click ShareButtonHome", "frames 100");
        string png = Directory.GetFiles(p.Persistent, "*1.png").Single();
        var b = File.ReadAllBytes(png);
        // A PNG's width and height follow its 8-byte signature and the IHDR chunk's length and
        // type, big-endian: 4 × 256 + 176 = 1200 and 2 × 256 + 106 = 618.
        Assert.Equal(new byte[] { 0, 0, 4, 176, 0, 0, 2, 106 }, b.Skip(16).Take(8)); // IHDR 1200 x 618
        // The screenshot is written first, and the chooser opens only after another 100 frames.
        Assert.DoesNotContain("startActivity", p.Out);
        p.Run("frames 100");
        var line = p.Out.Split('\n').Single(l => l.StartsWith("startActivity"));
        Assert.Contains("type=image/png", line);
        Assert.Contains("file://" + png, line);
    }

    [Fact]
    public void Rate_OpensStore_Leaderboard_SignsInOnce()
    {
        using var p = new Play();
        p.Home();
        // The second leaderboard click reuses the first sign-in, giving one sign-in line and two
        // leaderboard lines.
        p.Run("click RateButton", "click LeaderboardButton", "click LeaderboardButton");
        Assert.Contains("OpenURL: market://details?id=", p.Out);
        Assert.Equal(1, Count(p.Out, "Social: sign-in"));
        Assert.Equal(2, Count(p.Out, "Social: leaderboard shown"));
    }

    [Fact]
    public void Settings_SoundAdsLanguageKept_LinksOpen_RemoveAdsFails_CornerCloses()
    {
        using var p = new Play();
        p.Home();
        // Sound and video ads are switched off in the open panel, and both show their closed
        // marks.
        p.Run("click SettingsButton", "frames 40", "click SoundButton", "click VideoAdsButton");
        Assert.Equal(0, AudioListener.volume);
        Assert.True(Obj("AudioClosed").activeSelf);
        Assert.True(Obj("VideoAdsClosed").activeSelf);
        // Slot 0 switches to Turkish, and the visible labels are localized again at once.
        p.Run("click LanguageButton", "click LangSlot0");
        Assert.Equal("TR", LocalizationManager.currentLanguage);
        Assert.Equal(new[] { "Bölüm 1", "Ayarlar", "Paylaş", "Kalan top" }, new[] { "LevelName", "SettingsTitle", "ShareText", "BallsLeft" }.Select(Text));

        p.Run("click ContactButton", "click FacebookButton", "click TwitterButton", "click WebButton", "click RemoveAdsButton");
        foreach (var url in new[] { "mailto:hello@studio.example?subject=Color%20Mill%20Feedback", "https://www.facebook.com/examplestudio/",
            "https://www.twitter.com/examplestudiogames/", "http://www.studio.example/" })
            Assert.Contains("OpenURL: " + url, p.Out);
        // Remove ads reports a failed purchase and leaves adsRemoved false.
        Assert.Contains("Purchase failed", p.Out);
        Assert.False(PlayerProfile.adsRemoved);

        // A tap at 100,100 leaves the panel open, and one at 1000,100 in the corner closes it.
        p.Run("tap 100 100", "frames 40");
        Assert.True(Obj("Settings").activeSelf);
        p.Run("tap 1000 100", "frames 40");
        Assert.False(Obj("Settings").activeSelf);
        p.Run("tap 1000 100", "frames 40"); // closed settings don't close again
        p.Game();
        Assert.False(Obj("PlayButton").activeInHierarchy);

        // Relaunching with --lang English keeps the saved volume, the video-ads choice and
        // Turkish, and the reopened panel still shows both closed marks.
        p.Home("--lang", "English");
        Assert.Equal(0, AudioListener.volume);
        Assert.False(PlayerProfile.videoAdsShown);
        Assert.Equal("Bölüm 1", Text("LevelName"));
        p.Run("click SettingsButton", "frames 40");
        Assert.True(Obj("AudioClosed").activeSelf);
        Assert.True(Obj("VideoAdsClosed").activeSelf);
    }
}
