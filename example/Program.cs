/*
 * Drives the game from a console. Main turns the command-line options into host settings through
 * Start, which resets the host, sets the data and persistent paths, loads the player profile, sets
 * language and screen size, registers the scenes and loads the first one. Main then passes each
 * line read from standard input to Commands.Run until input ends or a line reads quit. Do acts on
 * the words of a line through the Host and runs frames after input so its effects show. The static
 * field seen, which Start clears, makes the first pointer command in a new scene run one frame
 * before it acts.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Mew.Localization;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // A bad option ends the program with exit code 2 and only the message on standard error;
        // other exceptions from Start are not caught here.
        try { Start(args); }
        catch (ArgumentException e) { Console.Error.WriteLine(e.Message); Environment.Exit(2); }
        // Surrounding spaces are trimmed only for the quit test; blank lines still go to Run,
        // which skips them.
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit") Commands.Run(line);
    }

    /// Applies the options, registers the scenes and prefabs and loads the first scene.
    public static void Start(params string[] args)
    {
        // Defaults used when an option is absent: the splash scene, a 1080 by 1920 screen, English
        // and the TestLevels workspace; data stays null so FindSrc is asked later.
        string scene = "SplashScene", data = null, persistent = null;
        int w = 1080, h = 1920;
        var lang = SystemLanguage.English;
        var ws = EditorController.SavePrefixes.TestLevels;
        for (int i = 0; i < args.Length; i++)
        {
            // Every option takes a value, so v is read before the switch; an option with nothing
            // after it throws here.
            string v = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException("missing value for " + args[i]);
            // i++ moves i onto the value and the loop's own increment then steps past it, so
            // --scene MainScene --lang English reads as two pairs; for the same reason the default
            // branch names args[i - 1].
            switch (args[i++])
            {
                case "--scene": scene = v; break;
                case "--data": data = Path.GetFullPath(v); break;
                case "--persistent": persistent = Path.GetFullPath(v); break;
                case "--screen":
                    // Splits on either case of x: 720x1280 gives 720 and 1280; anything but two
                    // whole numbers throws.
                    var p = v.Split('x', 'X');
                    if (p.Length != 2 || !int.TryParse(p[0], out w) || !int.TryParse(p[1], out h)) throw new ArgumentException("--screen takes WxH");
                    break;
                // Enum names match case-insensitively; an unknown name makes Enum.Parse throw
                // ArgumentException, which Main reports like the other option errors.
                case "--lang": lang = Enum.Parse<SystemLanguage>(v, true); break;
                case "--workspace": ws = Enum.Parse<EditorController.SavePrefixes>(v, true); break;
                default: throw new ArgumentException("unknown option " + args[i - 1] + "; options: --scene --data --persistent --screen --lang --workspace");
            }
        }
        // Without --persistent, saves go to a fixed folder under the system temp directory,
        // created if missing, so they outlast a run.
        persistent ??= Path.Combine(Path.GetTempPath(), "hexpuzzle-example");
        Directory.CreateDirectory(persistent);
        // The paths and the loaded profile are in place before the scenes are registered and the
        // first scene is loaded.
        Host.Reset();
        Application.dataPath = data ?? FindSrc();
        Application.persistentDataPath = persistent;
        PlayerProfile.load();
        Application.systemLanguage = lang;
        Host.SetScreen(w, h);
        Scenes.Workspace = ws;
        Scenes.Register();
        Host.LoadScene(scene);
        // A null seen never equals a scene name, so the first click, press, release, hover or call
        // in the new scene runs a frame first.
        Commands.seen = null;
    }

    /// <summary>
    /// Looks for a directory holding src/Resources, walking up the parents of the current directory
    /// and then of the application's base directory; run from repo/example/bin, it returns repo/src
    /// when repo/src/Resources exists.
    /// </summary>
    static string FindSrc()
    {
        foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) return Path.Combine(d.FullName, "src");
        // With no match, the src folder under the current directory is used whether or not it
        // exists.
        return Path.GetFullPath("src");
    }
}

/// The typed commands, one a line; the program and the tests drive the game through them.
public static class Commands
{
    /// Runs one command; prints its own output and returns it.
    public static string Run(string line)
    {
        // A null separator splits on any whitespace, and empty entries are dropped, so runs of
        // spaces count as one.
        var a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        var o = new StringBuilder();
        try
        {
            // Blank lines and lines whose first word starts with # do nothing and print nothing.
            if (a.Length > 0 && !a[0].StartsWith("#")) Do(a, o);
        }
        catch (Exception e)
        {
            // Methods run through Call are invoked by reflection, which wraps what they throw; the
            // inner exception is reported so the message names the real error.
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            o.AppendLine("error: " + e.GetType().Name + ": " + e.Message);
            // The one-line summary goes into the returned text, the full exception with its stack
            // to standard error.
            Console.Error.WriteLine(e);
        }
        Console.Write(o);
        return o.ToString();
    }

    // The scene whose objects have had a frame; Unity delivers pointer events only after the
    // first frame of a scene, when every Start has run.
    internal static string seen;

    /// <summary>
    /// Commands in the first switch need no object; all others take an object name as their first
    /// argument and end with one more frame.
    /// </summary>
    static void Do(string[] a, StringBuilder o)
    {
        string cmd = a[0];
        int n = a.Length - 1;
        // Only input commands wait for the scene's first frame; the others just record the scene
        // as seen.
        if (seen != Host.sceneName && cmd is "click" or "press" or "release" or "hover" or "call") Host.Frame();
        seen = Host.sceneName;
        switch (cmd)
        {
            case "frames": Host.Run(int.Parse(a[1])); return;
            // Clearing seen makes the next input command in the loaded scene run a frame first.
            case "scene": Host.LoadScene(a[1]); seen = null; return;
            case "state": State(o); return;
            case "mouse": Host.SetMouse(F(a[1]), F(a[2])); Host.Frame(); return;
            // A press and a release at one point, each followed by a frame, so the game sees the
            // button held and then let go.
            case "tap":
                Host.SetMouse(F(a[1]), F(a[2]));
                Host.PressMouse(); Host.Frame();
                Host.ReleaseMouse(); Host.Frame();
                return;
            case "key": Host.PressKey(Enum.Parse<KeyCode>(a[1], true)); Host.Frame(); return;
        }
        if (n < 1) throw new ArgumentException(cmd + ": unknown command or missing name");
        var g = Find(a[1]);
        // A missing object is reported, not thrown, and no frame runs.
        if (g == null) { o.AppendLine("no object " + a[1]); return; }
        switch (cmd)
        {
            case "click":
                var b = g.GetComponent<UnityEngine.UI.Button>();
                if (b == null) { o.AppendLine(a[1] + " has no button"); return; }
                if (!g.activeInHierarchy) { o.AppendLine(a[1] + " is not shown"); return; }
                // Calls the button's listeners directly; only the shown state is checked before
                // that.
                b.onClick.Invoke();
                break;
            case "press":
            case "release":
            case "hover":
                if (!g.activeInHierarchy) { o.AppendLine(a[1] + " is not shown"); return; }
                // Press and release also change the host's mouse button state for code that polls
                // the mouse; the matching Unity mouse message then goes to every script on the
                // object, and DontRequireReceiver lets objects without a handler pass silently.
                if (cmd == "press") Host.PressMouse();
                if (cmd == "release") Host.ReleaseMouse();
                g.SendMessage(cmd == "press" ? "OnMouseDown" : cmd == "release" ? "OnMouseUp" : "OnMouseOver", SendMessageOptions.DontRequireReceiver);
                break;
            case "call":
                if (n < 2) throw new ArgumentException("call NAME METHOD [ARG...]");
                Call(g, a[2], a.Skip(3).ToArray(), o);
                break;
            default: throw new ArgumentException("unknown command " + cmd);
        }
        Host.Frame();
    }

    /// <summary>
    /// Invariant culture, so 1.5 parses the same under any system locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// An object by name, active or not; else the editor ball whose label reads NAME (e.g. "10,10").
    static GameObject Find(string name)
    {
        var g = Host.Find(name);
        if (g != null) return g;
        // Only objects active themselves count; the first one whose label text equals the name
        // gives its parent, the ball.
        foreach (var x in Host.Objects())
        {
            var t = x.GetComponent<TextMesh>();
            if (t != null && t.text == name && x.transform.parent != null && x.activeSelf) return x.transform.parent.gameObject;
        }
        return null;
    }

    static void Call(GameObject g, string method, string[] args, StringBuilder o)
    {
        // Components are tried in order, and within each its public instance methods; the first
        // method that fits is invoked and the search stops.
        foreach (var c in g.GetComponents<MonoBehaviour>())
            foreach (var m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                var ps = m.GetParameters();
                // A method fits when the name matches and the argument count lies between its
                // required and total parameter counts: for Move(int x, bool fast = false), call
                // obj Move 3 fits and passes 3 and false.
                if (m.Name != method || args.Length > ps.Length || ps.Count(p => !p.IsOptional) > args.Length) continue;
                var v = ps.Select((p, i) => i < args.Length ? Conv(args[i], p.ParameterType) : p.DefaultValue).ToArray();
                var r = m.Invoke(c, v);
                // A returned IEnumerator runs as a coroutine on the same component instead of
                // being printed; other non-null results are printed, while void and null print
                // nothing.
                if (r is IEnumerator e) c.StartCoroutine(e);
                else if (r != null) o.AppendLine(r.ToString());
                return;
            }
        throw new ArgumentException("no public method " + method + " taking " + args.Length + " arguments on " + g.name);
    }

    static object Conv(string s, Type t)
    {
        // Enum arguments are names matched case-insensitively; other types go through
        // Convert.ChangeType with invariant culture, so 2.5 becomes a float and true a bool.
        if (t.IsEnum) return Enum.Parse(t, s, true);
        return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    static void State(StringBuilder o)
    {
        o.AppendLine("scene: " + Host.sceneName);
        // Game lines appear only while a GameController with a puzzle exists, the editor line only
        // while an EditorController exists; the last lines always print.
        var gc = UnityEngine.Object.FindObjectOfType(typeof(GameController)) as GameController;
        if (gc != null && gc.puzzle != null)
        {
            var p = gc.puzzle;
            // A level with no stored stars, or no star table at all, shows 0.
            int stars = PlayerProfile.levelStars != null && PlayerProfile.levelStars.ContainsKey(gc.currentLevel) ? PlayerProfile.levelStars[gc.currentLevel] : 0;
            o.AppendLine("level: " + gc.currentLevel);
            o.AppendLine("balls left: " + p.ballsLeft);
            o.AppendLine("board: " + (p.balls == null ? 0 : p.balls.Count) + " balls, " + gc.exitBalls.Count + " exit balls");
            o.AppendLine("game over: " + YN(gc.gameOver) + ", failed: " + YN(gc.failed) + ", paused: " + YN(gc.gamePaused)
                + ", preview: " + YN(gc.preview) + ", end screen: " + YN(gc.endScreen != null && gc.endScreen.activeSelf));
            o.AppendLine("stars: " + stars + ", highest level reached: " + PlayerProfile.maxReachedLevel);
        }
        var ed = UnityEngine.Object.FindObjectOfType(typeof(EditorController)) as EditorController;
        if (ed != null)
            o.AppendLine("editor: level " + ed.currentLevel + ", colour " + ed.currentColor + ", unsaved " + YN(ed.unsavedChanges) + ", workspace " + ed.workspace);
        o.AppendLine("language: " + LocalizationManager.currentLanguage);
        o.AppendLine("sound: " + (PlayerProfile.audioOn ? "on" : "off") + ", video ads: " + (PlayerProfile.videoAdsShown ? "on" : "off")
            + ", ads removed: " + YN(PlayerProfile.adsRemoved));
    }

    static string YN(bool b) => b ? "yes" : "no";
}
