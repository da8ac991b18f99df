// The host's part: starts the game at its first scene, turns typed commands into a player's taps
// and drags, and after each prints what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        // where Unity keeps PlayerPrefs on Linux
        PlayerPrefs.Open(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config/unity3d/FruitSearch/prefs"));
        // Register fills Engine.scenes with each builder under its scene name, so it has to come
        // before the first Load names a scene.
        Scenes.Register();
        Engine.Load(Scenes.First);
        Engine.Frame();
        Print();
        string line;
        // Input ends at the end of the stream or at a line reading quit, with surrounding spaces
        // allowed.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // Runs of spaces give no empty words, and a line of only spaces has none, so it is
            // skipped without printing the screen again.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            try
            {
                // The first word is the command and the rest are its arguments; a non-empty answer
                // is a message such as no grid on this screen.
                string answer = Do(words[0], words.Skip(1).ToArray());
                if (answer != "")
                    Console.WriteLine(answer);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                // A FormatException comes from a bad number or from Do's own throw.
                // IndexOutOfRangeException comes from too few arguments or from a cell off the 12
                // by 12 grid, e.g. drag 12 0 0 0. Any other exception ends the program.
                Console.WriteLine("usage: drag R1 C1 R2 C2 | wait S | tap NAME | quit");
            }
            Print();
        }
    }

    /// <summary>
    /// Returns the text to print, empty when there is none; an unknown command throws
    /// FormatException so Main prints the usage line.
    /// </summary>
    static string Do(string command, string[] args)
    {
        if (command == "wait")
        {
            Engine.Run(float.Parse(args[0]));
            return "";
        }
        if (command == "drag")
        {
            // The grid is checked before the numbers are parsed, so outside a round a drag reports
            // no grid even when its arguments are bad.
            if (Player.Grid() == null)
                return "no grid on this screen";
            int[] n = args.Select(int.Parse).ToArray();
            Player.Drag(n[0], n[1], n[2], n[3]);
            return "";
        }
        if (command != "tap" || args.Length != 1)
            throw new FormatException();
        if (args[0] == "play")
        {
            // StartScene's Play button; its script is not among the sources
            if (Engine.scene != "StartScene")
                return "no play button on this screen";
            SceneManager.LoadScene("GameScene");
        }
        else
        {
            // With no GameController, every name except play is refused.
            GameController g = GameController.Inst;
            if (g == null)
                return "no such button on this screen";
            // each button with the canvas it stands on, wired as in Unity
            Dictionary<string, (GameObject canvas, Action click)> buttons = new Dictionary<string, (GameObject, Action)>
            {
                ["gotit"] = (g.canvasGuide, g.GotItOnClick),
                ["hint"] = (g.gameObject, g.BtnHintOnClick),
                ["watchad"] = (g.canvasBonusTime, g.WatchAdOnClick),
                ["close"] = (g.canvasBonusTime, g.BonusTimeCloseOnClick),
                ["next"] = (g.canvasSuccess, g.NextOnClick),
                ["rate"] = (g.canvasSuccess, g.RateOnClick),
                ["retry"] = (g.canvasGameOver, g.RetryOnClick),
            };
            // Names match exactly, so Next is unknown. A known button counts only while its canvas
            // is active, and hint, which is tied to the controller's own object, counts while that
            // object is active.
            if (!buttons.TryGetValue(args[0], out var button) || !button.canvas.activeSelf)
                return "no " + args[0] + " button on this screen";
            button.click();
        }
        // a new scene loads at the end of this frame and starts on the next
        Engine.Run(2f / Engine.FrameRate);
        return "";
    }

    // The screen, read off the scene's objects
    static void Print()
    {
        Console.WriteLine("== " + Engine.scene);
        GameController g = GameController.Inst;
        GameObject[,] grid = Player.Grid();
        // Outside a round only the scene name is shown, since Grid is null unless exactly 144 cell
        // sprites are active.
        if (g == null || grid == null)
            return;
        Console.WriteLine("time " + g.txtTimer.text);
        // Target shapes are the sprites at half the cell sorting order. Rows are grouped by exact
        // y, top row first, and each row splits at x = 0 into a left and a right target, left
        // first since false sorts before true.
        foreach (var row in Player.Sprites(Common.SHAPE_ORDER / 2).GroupBy(o => o.transform.position.y).OrderByDescending(r => r.Key))
            Console.WriteLine("  " + string.Join("    ", row.GroupBy(o => o.transform.position.x > 0f).OrderBy(t => t.Key).Select(Target)));
        // Border sprites sit one sorting order above cells. Positions are compared exactly, so a
        // cell is bracketed only when a border's x and y equal its centre.
        var borders = new HashSet<(float, float)>(Player.Sprites(Common.SHAPE_ORDER + 1).Select(o => (o.transform.position.x, o.transform.position.y)));
        Console.WriteLine("    " + string.Concat(Enumerable.Range(0, 12).Select(j => j.ToString().PadLeft(3))));
        for (int i = 0; i < 12; i++)
        {
            string cells = "";
            for (int j = 0; j < 12; j++)
            {
                Vector3 p = grid[i, j].transform.position;
                // Brackets and spaces take the same width, so names of one length keep the columns
                // under the header.
                cells += borders.Contains((p.x, p.y)) ? "[" + grid[i, j].name + "]" : " " + grid[i, j].name + " ";
            }
            Console.WriteLine(i.ToString().PadLeft(3) + " " + cells);
        }
        Console.WriteLine("slide: " + string.Join(" ", g.slideShapeLst.Where(s => s.activeSelf).Select(s => s.GetComponent<UnityEngine.UI.Image>().sprite.name)));
        var canvases = new[] { (g.canvasGuide, "guide: drag along a row, a column or a diagonal to find the targets (tap gotit)"),
            (g.canvasBonusTime, "bonus time: watch an ad for a minute more (tap watchad, close)"),
            (g.canvasGameOver, "game over (tap retry)"),
            (g.canvasSuccess, "success: " + g.txtSuccLevel.text + " (tap next, rate)") };
        // Each open canvas is listed with the taps that work on it.
        foreach (var (canvas, text) in canvases.Where(c => c.Item1.activeSelf))
            Console.WriteLine("open: " + text);
    }

    // A target at the top: its shapes, found once faded
    static string Target(IEnumerable<GameObject> shapes) =>
        string.Join(" ", shapes.OrderBy(o => o.transform.position.x).Select(o => o.GetComponent<SpriteRenderer>().sprite.name))
        + (shapes.First().GetComponent<SpriteRenderer>().color.a < 1f ? " (found)" : "        ");
}
