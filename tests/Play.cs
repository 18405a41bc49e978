using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// One test's world: a fresh persistent folder, a copy of src/Resources as the data folder, the
/// game's printed lines captured, and the example program driven through its typed commands.
public sealed class Play : IDisposable
{
    public readonly string Root = Path.Combine(Path.GetTempPath(), "hexpuzzle-tests", Guid.NewGuid().ToString("N"));
    public string Data => Path.Combine(Root, "data");
    public string Persistent => Path.Combine(Root, "persistent");
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly CultureInfo culture = CultureInfo.CurrentCulture;

    public Play()
    {
        var d = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) d = d.Parent;
        string src = Path.Combine(d.FullName, "src", "Resources");
        foreach (var dir in Directory.GetDirectories(src, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(dir.Replace(src, Path.Combine(Data, "Resources")));
        foreach (var f in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
            File.Copy(f, f.Replace(src, Path.Combine(Data, "Resources")));
        PlayerProfile.debugMode = false;
        Console.SetOut(output);
    }

    /// A new launch of the program (later options override the defaults).
    public Play Launch(params string[] args)
    {
        Program.Start(new[] { "--data", Data, "--persistent", Persistent }.Concat(args).ToArray());
        return this;
    }

    /// Launches through the splash and runs to the home screen.
    public Play Home(params string[] args)
    {
        Launch(args);
        Run("frames 200");
        return this;
    }

    /// From home into level play, after the zoom.
    public Play Game()
    {
        Run("click PlayButton", "frames 60");
        return this;
    }

    public string Run(params string[] lines) => string.Concat(lines.Select(Commands.Run));

    public string Out => output.ToString();

    public static GameController Gc => GameController.Instance;
    public static Puzzle Board => GameController.Instance.puzzle;
    public static GameObject Obj(string name) => Host.Find(name);

    /// Writes Resources/Levels/level{n}.xml in the data copy: balls as "I,J,C" (C a colour digit
    /// or X for a dull cell, a trailing * for an exit ball), rules as XML.
    public void Level(string balls, string rules = "", int ballsLeft = 5, int n = 1)
    {
        var rows = Enumerable.Range(0, 21).Select(_ => Enumerable.Repeat('0', 21).ToArray()).ToArray();
        string exits = "";
        foreach (var b in balls.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            var p = b.TrimEnd('*').Split(',');
            int i = int.Parse(p[0]), j = int.Parse(p[1]);
            rows[j][i] = p[2][0];
            if (b.EndsWith("*")) exits += "\n\t\t<ball i='" + i + "' j='" + j + "' />";
        }
        string map = string.Concat(rows.Select(r => "\n\t\t" + new string(r) + "|"));
        File.WriteAllText(Path.Combine(Data, "Resources", "Levels", "level" + n + ".xml"),
            "<level no='" + n + "' name='Level " + n + "' >\n\t<map>" + map + "\n\t</map>\n\t<exitBalls>" + exits
            + "\n\t</exitBalls>\n\t<rules><speeds>0</speeds><ballsLeft>" + ballsLeft + "</ballsLeft>" + rules + "</rules>\n</level>");
    }

    public void Dispose()
    {
        Console.SetOut(console);
        CultureInfo.CurrentCulture = culture;
        PlayerProfile.debugMode = false;
        try { Directory.Delete(Root, true); } catch (IOException) { }
    }
}
