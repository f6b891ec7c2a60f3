// The start: plays the scenes from commands typed one a line, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using static System.FormattableString;
using Object = UnityEngine.Object;

bool quit = false;
Application.quitting += () => quit = true;
Game.Start();
Console.Write(Game.Show());
for (string line; !quit && (line = Console.ReadLine()) != null;)
{
    Game.Command(line);
    Console.Write(Game.Show());
}

/// <summary>
/// Runs the scenes at 60 frames a second as the commands ask.
/// </summary>
public static class Game
{
    public const float FrameLength = 1 / 60f;

    /// <summary>
    /// GridGenerator's grid is 17 cells a side; LevelManager's cutoutEndPosition puts its
    /// column 6 at x 0, where the worm starts.
    /// </summary>
    private const int GridSize = 17, StartColumn = 6;

    private static readonly Dictionary<char, KeyCode> keys = new Dictionary<char, KeyCode>
    {
        ['w'] = KeyCode.W, ['a'] = KeyCode.A, ['s'] = KeyCode.S, ['d'] = KeyCode.D,
    };

    /// <summary>
    /// A fresh world, showing the main menu.
    /// </summary>
    public static void Start()
    {
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        Run(2 * FrameLength);
    }

    public static void Run(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / FrameLength); i++) Engine.Frame(FrameLength);
    }

    /// <summary>
    /// Presses the key for one frame, then runs 0.25 s so that a step completes.
    /// </summary>
    public static void Press(KeyCode key)
    {
        Engine.Press(key);
        Run(FrameLength + 0.25f);
    }

    /// <summary>
    /// w a s d (several in turn, as ddw), esc, wait SECONDS, window WIDTH HEIGHT, or a button on
    /// screen by the name of its method, with its number where it takes one.
    /// </summary>
    public static void Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        var button = Scenes.buttons.FirstOrDefault(b => b.name == words[0] && (b.panel == null || b.panel.activeInHierarchy));
        MethodInfo method = button.script?.GetType().GetMethod(button.name);
        if (words[0] == "wait" && words.Length == 2) Run(float.Parse(words[1], CultureInfo.InvariantCulture));
        else if (words[0] == "window" && words.Length == 3)
        {
            Screen.width = int.Parse(words[1]);
            Screen.height = int.Parse(words[2]);
            Run(FrameLength);
        }
        else if (words[0] == "esc") Press(KeyCode.Escape);
        else if (words[0].All(keys.ContainsKey))
        {
            foreach (char key in words[0]) Press(keys[key]);
        }
        else if (method != null && method.GetParameters().Length == words.Length - 1)
        {
            method.Invoke(button.script, words.Skip(1).Select(word => (object)int.Parse(word)).ToArray());
            Run(2 * FrameLength);
        }
        else Console.WriteLine("not on screen: " + line);
    }

    public static string Show()
    {
        var screen = new StringBuilder();
        Camera camera = Object.FindFirstObjectByType<Camera>();
        Rect r = camera.rect;
        screen.AppendLine(Invariant($"{SceneManager.activeScene}  camera rect {r.x:0.###} {r.y:0.###} {r.width:0.###} {r.height:0.###}  camera y {camera.transform.position.y:0.00}"));
        screen.AppendLine("visible: " + string.Join(" ", Scenes.panels.Where(p => p.activeSelf).Select(p => p.name)));
        string texts = string.Join("  ", Object.FindObjectsByType<TMP_Text>().Select(t => t.text));
        if (texts != "") screen.AppendLine(texts);
        GridGenerator grid = Object.FindFirstObjectByType<GridGenerator>();
        if (grid != null)
        {
            screen.AppendLine(Invariant($"wall z {grid.gridParent.position.z:0.00}  hole {string.Join(" ", Hole())}  food {string.Join(" ", FoodCell())}"));
            screen.AppendLine("worm " + string.Join(" ", Worm()));
        }
        return screen.ToString();
    }

    /// <summary>
    /// The wall's cells, as (column, row), where no tile stands.
    /// </summary>
    public static List<(int, int)> Hole()
    {
        HashSet<(int, int)> tiles = WallCells(t => t.CompareTag("Wall")).ToHashSet();
        return (from row in Enumerable.Range(0, GridSize)
                from column in Enumerable.Range(0, GridSize)
                where !tiles.Contains((column, row))
                select (column, row)).ToList();
    }

    public static List<(int, int)> FoodCell() => WallCells(t => t.GetComponent<Food>() != null).ToList();

    /// <summary>
    /// The worm's cells, head first, in the wall's cells as it stands when it has arrived.
    /// </summary>
    public static List<(int, int)> Worm() =>
        Object.FindFirstObjectByType<Player>().wormSegments.Select(s => CellOf(s.transform.position, StartColumn)).ToList();

    private static IEnumerable<(int, int)> WallCells(Func<Transform, bool> which) =>
        Object.FindFirstObjectByType<GridGenerator>().gridParent.Where(which).Select(t => CellOf(t.localPosition, 0));

    private static (int, int) CellOf(Vector3 position, int column0) =>
        ((int)Math.Round(position.x / Scenes.Cell) + column0, (int)Math.Round(position.y / Scenes.Cell));
}
