/*
 * Builds in code the objects that the game's scenes and prefabs need, and wires their fields to
 * one another. Register hands the host one factory per prefab path and one builder per scene name,
 * and each builder creates its scene's objects when called. Small helpers create an object, parent
 * and place it, and add the usual component. Workspace is read when the editor scene is built, so
 * it has to be set before that scene loads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// Stands in for Unity's EventTrigger on the level arrows: pointer down and up call the wired actions.
public class PointerTrigger : MonoBehaviour
{
    /// <summary>
    /// Either action may stay null; the handlers check before calling, so a trigger with one side
    /// wired ignores the other. The messages they answer are the ones the console's press and
    /// release commands send.
    /// </summary>
    public Action down, up;
    void OnMouseDown() { if (down != null) down(); }
    void OnMouseUp() { if (up != null) up(); }
}

/// The prefabs and the three scenes, built in code as the editor's scene and prefab files hold them.
public static class Scenes
{
    /// <summary>
    /// Copied into the EditorController each time the editor scene is built; Program.Start sets it
    /// from --workspace before registering.
    /// </summary>
    public static EditorController.SavePrefixes Workspace = EditorController.SavePrefixes.TestLevels;

    public static void Register()
    {
        // Each factory builds a fresh object for its resource path: a KBall is a sprite plus Ball,
        // a Border only a sprite.
        Host.RegisterPrefab("Prefabs/KBall", () => { var g = O("KBall"); Sr(g); g.AddComponent<Ball>(); return g; });
        Host.RegisterPrefab("Prefabs/Border", () => { var g = O("Border"); Sr(g); return g; });
        Host.RegisterPrefab("Prefabs/ExplodeParticle", () =>
        {
            var g = O("ExplodeParticle");
            g.AddComponent<ParticleSystem>();
            g.AddComponent<BallExplodeController>();
            return g;
        });
        Host.RegisterPrefab("Prefabs/EditorBall", () =>
        {
            var g = O("EditorBall");
            Sr(g);
            // The TextMesh sits on a child, so Commands.Find, which matches label text, returns
            // its parent, the editor ball itself.
            var text = O("PosText", g).AddComponent<TextMesh>();
            g.AddComponent<EditorBall>().posText = text;
            return g;
        });
        Host.RegisterPrefab("Prefabs/ThrowBall", () =>
        {
            var g = O("ThrowBall");
            Sr(g);
            g.AddComponent<Rigidbody2D>();
            // The trail is a child particle system; the colour table gives one entry per ball
            // colour code.
            var trail = O("Trail", g).AddComponent<ParticleSystem>();
            var t = g.AddComponent<ThrowBall>();
            t.trail = trail;
            t.particleColors = ParticleColors();
            return g;
        });
        // Scene builders are registered under the names that Host.LoadScene and the scene command
        // take.
        Host.RegisterScene("SplashScene", Splash);
        Host.RegisterScene("MainScene", MainScene);
        Host.RegisterScene("EditorScene", Editor);
    }

    /// <summary>
    /// Six slots start white, and colour code N fills slot N - 1: blue 1 goes to slot 0 and black 5
    /// to slot 4. Slot 5, past the last code, is also set to black.
    /// </summary>
    static Color[] ParticleColors()
    {
        var c = new Color[6];
        for (int i = 0; i < c.Length; i++) c[i] = Color.white;
        c[GameConsts.BALLSPRITE_BLUE - 1] = GameConsts.BALLCOLOR_BLUE;
        c[GameConsts.BALLSPRITE_RED - 1] = GameConsts.BALLCOLOR_RED;
        c[GameConsts.BALLSPRITE_YELLOW - 1] = GameConsts.BALLCOLOR_YELLOW;
        c[GameConsts.BALLSPRITE_GREEN - 1] = GameConsts.BALLCOLOR_GREEN;
        c[GameConsts.BALLSPRITE_BLACK - 1] = GameConsts.BALLCOLOR_BLACK;
        c[5] = GameConsts.BALLCOLOR_BLACK;
        return c;
    }

    static void Splash()
    {
        Cam("MainCamera", true);
        var canvas = O("Canvas"); canvas.AddComponent<Canvas>();
        var splash = O("Splash");
        Sr(splash);
        splash.AddComponent<AudioSource>();
        var s = splash.AddComponent<SplashScreen>();
        s.title = Txt("Title", canvas, 540, 1100).gameObject;
        // The title and the particles start hidden.
        s.title.SetActive(false);
        s.particle = O("Particles");
        s.particle.AddComponent<ParticleSystem>();
        s.particle.SetActive(false);
    }

    static void MainScene()
    {
        // Two cameras: the game camera carries the clip recorder and is tagged main; the home
        // camera is not tagged.
        var gameCam = Cam("GameCamera", true);
        var recorder = gameCam.gameObject.AddComponent<Moments.Recorder>();
        var homeCam = Cam("HomeCamera", false);

        // The game: controller, board, thrower, labels, sounds.
        var gcObj = O("GameController");
        gcObj.AddComponent<AudioSource>();
        var iap = gcObj.AddComponent<IAPController>();
        // The IAP controller and the game controller share one object; the puzzle is its child, so
        // moving the controller moves the board.
        var gc = gcObj.AddComponent<GameController>();
        var puzzleObj = O("Puzzle", gcObj);
        var puzzle = puzzleObj.AddComponent<Puzzle>();
        // The puzzle's float arrays start empty, not null, as a loaded scene would leave them.
        EmptyArrays(puzzle);
        puzzleObj.AddComponent<Rigidbody2D>();
        puzzle.limits = O("Limits", puzzleObj);
        Sr(puzzle.limits, "Sprites/Limits");
        puzzle.limits.AddComponent<Animator>();
        // The thrower sits 5 units below centre; the background at z 10 lies further from the
        // cameras at z -10 than the board at z 0.
        var thrower = O("Thrower", null, 0, -5);
        Sr(thrower);
        var bg = O("Background", null, 0, 0, 10);
        Sr(bg);
        var gameUi = O("GameCanvas"); gameUi.AddComponent<Canvas>();
        gc.puzzleObj = puzzleObj;
        gc.thrower = thrower.AddComponent<Thrower>();
        gc.nextBallObject = thrower;
        gc.bg = bg;
        gc.gameCam = gameCam;
        gc.recorder = recorder;
        gc.iapController = iap;
        gc.movesLeftText = Txt("MovesLeft", gameUi, 980, 1840);
        gc.ballsLeftText = Txt("BallsLeft", gameUi, 980, 1880);
        gc.loggerField = Txt("Logger", gameUi, 540, 1500);
        gc.zoomOutSuccessSrc = O("ZoomOutSuccessSound").AddComponent<AudioSource>();
        gc.boomSrc = O("BoomSound").AddComponent<AudioSource>();

        // The end screen with its hotspots and the clip preview.
        var end = O("EndScreen");
        end.AddComponent<Canvas>();
        gc.endScreen = end;
        // The clip preview lives inside the end screen; its playback needs the game camera, and
        // GameController keeps a reference to it.
        var preview = O("GifPreview", end, 540, 1150);
        preview.AddComponent<RawImage>();
        var playback = preview.AddComponent<ShareGifPlayback>();
        playback.gameCam = gameCam;
        gc.gifPlayback = playback;
        // Each hotspot is its own object, placed from x 300 to 780 around 540; the close button is
        // given the preview object.
        O("ContinueButton", end, 780, 500).AddComponent<ContinueButtonHotspot>();
        O("ReplayButton", end, 540, 500).AddComponent<ReplayButtonHotspot>();
        var home = O("HomeButton", end, 300, 500);
        home.AddComponent<HomeButtonHotspot>().buttonImage = home.AddComponent<RawImage>();
        var share = O("ShareButton", end, 540, 300);
        share.AddComponent<ShareButtonHotspot>().buttonImage = share.AddComponent<Image>();
        O("ClosePreview", end, 860, 1500).AddComponent<ClosePreviewHotspot>().playback = preview;

        // The home screen.
        var hsObj = O("HomeScreen");
        var hs = hsObj.AddComponent<HomeScreen>();
        hs.homeCanvas = hsObj.AddComponent<Canvas>();
        gc.homeScreen = hs;
        hs.homeCamera = homeCam;
        hs.titleImage = Img("Title", hsObj).gameObject;
        hs.menuHole = Img("MenuHole", hsObj).gameObject;
        // Star images hang under the stars panel, which hangs under the menu hole, so hiding
        // either one hides the stars.
        hs.starsPanel = O("StarsPanel", hs.menuHole);
        hs.star1 = Img("Star1", hs.starsPanel);
        hs.star2 = Img("Star2", hs.starsPanel);
        hs.star3 = Img("Star3", hs.starsPanel);
        hs.levelName = Txt("LevelName", hs.menuHole);
        hs.midCircle = Img("MidCircle", hsObj).gameObject;
        hs.levelClicker = Img("LevelClicker", hs.midCircle);
        // Btn with a null action adds no listener, so a click on this button invokes nothing.
        hs.levelIncreaseButton = Btn("LevelUp", hsObj, null);
        hs.levelIncreaseIcon = Img("LevelUpIcon", hs.levelIncreaseButton).gameObject;
        // The level arrows use PointerTrigger instead of a click: press starts the continuous
        // change and release stops it, so console press and release on LevelUp or LevelDown drive
        // them.
        var up = hs.levelIncreaseButton.AddComponent<PointerTrigger>();
        up.down = hs.increaseLevelContinous; up.up = hs.stopIncreasingLevel;
        hs.levelDecreaseButton = Btn("LevelDown", hsObj, null);
        hs.levelDecreaseIcon = Img("LevelDownIcon", hs.levelDecreaseButton).gameObject;
        var down = hs.levelDecreaseButton.AddComponent<PointerTrigger>();
        down.down = hs.decreaseLevelContinous; down.up = hs.stopDecreasingLevel;
        // Play keeps both the object and its Button component; the other buttons keep only the
        // object.
        var play = Btn("PlayButton", hsObj, hs.startGame);
        hs.playButton = play.GetComponent<Button>();
        hs.playIcon = Img("PlayIcon", play).gameObject;
        hs.shareButton = Btn("ShareButtonHome", hsObj, hs.shareClicked);
        hs.shareText = Txt("ShareText", hsObj);
        hs.rateButton = Btn("RateButton", hsObj, hs.rateGame);
        hs.rateIcon = Img("RateIcon", hs.rateButton).gameObject;
        hs.leaderboardButton = Btn("LeaderboardButton", hsObj, hs.openLeaderboard);
        hs.leaderboardIcon = Img("LeaderboardIcon", hs.leaderboardButton).gameObject;
        hs.settingsButton = Btn("SettingsButton", hsObj, hs.startSettingsTransition);
        hs.settingsIcon = Img("SettingsIcon", hs.settingsButton).gameObject;
        hs.sharePanel = Img("SharePanel", hsObj).gameObject;
        hs.sharePanelText = Txt("SharePanelText", hs.sharePanel);
        hs.thumbMasker = Img("ThumbMasker", hs.sharePanel);
        hs.thumbnail = Img("Thumbnail", hs.thumbMasker.gameObject);
        hs.thumbnailOutliner = Img("ThumbnailOutliner", hs.sharePanel);
        hs.moreToCome = Txt("MoreToCome", hsObj, 540, 700);
        hs.moreToCome.gameObject.SetActive(false);
        hs.homeScreenshot = O("HomeScreenshot");
        Sr(hs.homeScreenshot);
        hs.settingsHole = O("SettingsHole");
        Sr(hs.settingsHole);
        hs.settingsHole.SetActive(false);
        hs.homeButton = O("BackHomeButton", null, 0, -30);
        Sr(hs.homeButton);
        hs.shareTemplate = O("ShareTemplate", null, 100, 0);
        Sr(hs.shareTemplate, "Sprites/ShareTemplate");
        // ShareHole and the ten digit sprites from Sprites/Numbers/0 to 9 are children of the
        // share template at x 100, so they move with it; numberSprites[i] holds digit i.
        hs.shareHole = Sr(O("ShareHole", hs.shareTemplate));
        hs.numberSprites = new SpriteRenderer[10];
        for (int i = 0; i < 10; i++) hs.numberSprites[i] = Sr(O("Number" + i, hs.shareTemplate), "Sprites/Numbers/" + i);

        // The settings screen.
        var stObj = O("Settings");
        var st = stObj.AddComponent<SettingsScreen>();
        st.settingsCanvas = stObj.AddComponent<Canvas>();
        // The home screen and the settings screen refer to each other, and the settings object is
        // also kept as the home screen's settings scene.
        hs.settingsScene = stObj;
        hs.settingsController = st;
        st.homeScreen = hs;
        st.settingsTitle = Txt("SettingsTitle", stObj);
        st.soundButton = Btn("SoundButton", stObj, st.toggleAudio);
        st.soundIcon = Img("SoundIcon", st.soundButton).gameObject;
        st.audioClosed = Img("AudioClosed", stObj).gameObject;
        st.restoreButton = Btn("VideoAdsButton", stObj, st.toggleVideoAds);
        st.restoreText = Txt("VideoAdsText", st.restoreButton);
        st.closed = Img("VideoAdsClosed", stObj).gameObject;
        st.closed.SetActive(false);
        st.removeAdsButton = Btn("RemoveAdsButton", stObj, st.BuyRemoveAds);
        st.removeAdsText = Txt("RemoveAdsText", st.removeAdsButton);
        // Restore purchases goes straight to the IAP controller and is not stored on the settings
        // screen.
        Btn("RestorePurchasesButton", stObj, iap.RestorePurchases, 540, 200);
        st.contactButton = Btn("ContactButton", stObj, st.SendEmail);
        st.contactIcon = Img("ContactIcon", st.contactButton).gameObject;
        st.facebookButton = Btn("FacebookButton", stObj, st.OpenFacebookPage);
        st.facebookIcon = Img("FacebookIcon", st.facebookButton).gameObject;
        st.twitterButton = Btn("TwitterButton", stObj, st.OpenTwitterPage);
        st.twitterIcon = Img("TwitterIcon", st.twitterButton).gameObject;
        st.cynevoButton = Btn("WebButton", stObj, st.OpenWebPage);
        st.cynevoIcon = Img("WebIcon", st.cynevoButton).gameObject;
        st.cynevoText = Txt("WebText", stObj);
        st.languageButton = Btn("LanguageButton", stObj, st.openLangSelect);
        var en = Resources.Load<Sprite>("Sprites/Flags/EN");
        var tr = Resources.Load<Sprite>("Sprites/Flags/TR");
        // Sprites are loaded by path; a missing file leaves null in the array and on the flag.
        st.langSprites = new[] { en, tr };
        var flag = Img("LanguageFlag", st.languageButton);
        flag.sprite = en;
        st.flag = flag.gameObject;
        st.darkener = Img("Darkener", stObj).gameObject;
        st.darkener.SetActive(false);
        st.langSelect = O("LangSelect", stObj, 540, 1200);
        // The selector holds a single slot, which passes index 0 to changeLanguage and shows the
        // sprite from Sprites/Flags/TR; languageObjects lists that slot's image.
        var slot = Btn("LangSlot0", st.langSelect, () => st.changeLanguage(0));
        Img("Flag", slot).sprite = tr;
        st.languageObjects = new[] { slot.GetComponent<Image>() };
        st.langSelect.SetActive(false);
    }

    static void Editor()
    {
        var cam = Cam("MainCamera", true);
        var eObj = O("EditorController");
        var e = eObj.AddComponent<EditorController>();
        // Read at build time, so changing Workspace later does not affect an editor already built.
        e.workspace = Workspace;
        EmptyArrays(e);
        e.puzzleObj = O("Puzzle");
        e.limits = O("Limits");
        Sr(e.limits, "Sprites/Limits");
        e.currentBall = O("CurrentBall", null, 0, 0, -20);
        Sr(e.currentBall);
        // One panel per key letter: i from 0 to 5 places them at x -4.5, -2.7, -0.9, 0.9, 2.7 and
        // 4.5, 1.8 apart and centred on 0, all at y -7.2.
        string keys = "QWERAS";
        for (int i = 0; i < keys.Length; i++)
        {
            var p = O("Panel" + keys[i], null, -4.5f + i * 1.8f, -7.2f);
            Sr(p);
            p.AddComponent<PanelScript>().key = keys[i].ToString();
        }
    }

    /// <summary>
    /// The parent is set before the position, so x, y and z are local to the parent; with no parent
    /// they are world coordinates.
    /// </summary>
    static GameObject O(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.parent = parent.transform;
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    // A scene file holds every public array field, empty when the inspector left it so: never null.
    static void EmptyArrays(Component c)
    {
        // Only public fields of type float[] are filled; other array types, and fields that
        // already hold an array, keep their value.
        foreach (var f in c.GetType().GetFields())
            if (f.FieldType == typeof(float[]) && f.GetValue(c) == null) f.SetValue(c, new float[0]);
    }

    /// <summary>
    /// Without a path the renderer has no sprite; the renderer is returned so callers can keep it.
    /// </summary>
    static SpriteRenderer Sr(GameObject g, string sprite = null)
    {
        var r = g.AddComponent<SpriteRenderer>();
        if (sprite != null) r.sprite = Resources.Load<Sprite>(sprite);
        return r;
    }

    /// <summary>
    /// All cameras are orthographic with size 6, the half-height, so each shows 12 world units top
    /// to bottom, GameConsts.GAME_SCREEN_HEIGHT; the MainCamera tag makes a camera the one Unity
    /// returns as Camera.main.
    /// </summary>
    static Camera Cam(string name, bool main)
    {
        var g = O(name, null, 0, 0, -10);
        var c = g.AddComponent<Camera>();
        c.orthographic = true;
        c.orthographicSize = 6;
        if (main) g.tag = "MainCamera";
        return c;
    }

    static Text Txt(string name, GameObject parent, float x = 0, float y = 0) => O(name, parent, x, y).AddComponent<Text>();

    static Image Img(string name, GameObject parent) => O(name, parent).AddComponent<Image>();

    static GameObject Btn(string name, GameObject parent, Action onClick, float x = 0, float y = 0)
    {
        var g = O(name, parent, x, y);
        g.AddComponent<Image>();
        var b = g.AddComponent<Button>();
        // The listener wraps the action in a lambda; a null action adds none.
        if (onClick != null) b.onClick.AddListener(() => onClick());
        return g;
    }
}
