// Part of the start (stubs/Player): the typed commands a player drives the game with, as the engine's input
// would deliver them. The tests type the same commands.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Commands
{
    public const string Help =
        "commands: click <object> | down <object> | up <object> | enter <object> | move <x> <y> | type <text> | " +
        "wait <seconds> | screen | hit <object> <speed> [<other>] | touch <object> <other> [exit] | break <object> | " +
        "slide <object> <value> | wheel <delta> | quit";

    /// <summary>Runs one command line and returns what it prints.</summary>
    public static string Run(string line)
    {
        var parts = line.Trim().Split(' ', 2);
        var arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        switch (parts[0])
        {
            case "":
                return string.Empty;
            case "click":
                Host.PointerDown(Find(arg));
                Host.Step();
                Host.PointerUp(Find(arg));
                Host.Step();
                return string.Empty;
            case "down":
                Host.PointerDown(Find(arg));
                Host.Step();
                return string.Empty;
            case "up":
                Host.PointerUp(Find(arg));
                Host.Step();
                return string.Empty;
            case "enter":
                Host.Hover(Find(arg));
                return string.Empty;
            case "move":
                var xy = arg.Split(' ');
                Host.SetMousePosition(new Vector2(Number(xy[0]), Number(xy[1])));
                Host.Step();
                return string.Empty;
            case "type":
                var field = Object.FindObjectsOfType<InputField>().LastOrDefault() ?? throw new ArgumentException("no open input field");
                field.text = arg;
                return string.Empty;
            case "wait":
                Host.Run(Number(arg));
                return string.Empty;
            case "screen":
                return Screen();
            case "hit":
                var words = arg.Split(' ');
                var other = words.Length > 2 ? Find(words[2]) : Object.FindObjectOfType<Ground>()?.gameObject ??
                    throw new ArgumentException("no ground: name the other object");
                Host.Hit(Find(words[0]), other, Vector3.down * Number(words[1]));
                Host.Step();
                return string.Empty;
            case "touch":
                words = arg.Split(' ');
                Host.Trigger(Find(words[0]), Find(words[1]), words.Length > 2 && words[2] == "exit" ? HostContact.Exit : HostContact.Enter);
                Host.Step();
                return string.Empty;
            case "slide":
                words = arg.Split(' ');
                var slider = Find(words[0]).GetComponent<Slider>() ?? throw new ArgumentException("no slider " + words[0]);
                slider.value = Number(words[1]);
                Host.Step();
                return string.Empty;
            case "wheel":
                Host.Wheel(Number(arg));
                Host.Step();
                return string.Empty;
            case "break":
                Host.BreakJoint(Find(arg).GetComponent<Joint>());
                Host.Step();
                return string.Empty;
            case "quit":
                Application.Quit();
                return string.Empty;
            default:
                return Help + "\n";
        }
    }

    private static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>An active object by name or by the end of its path ("a/b"), or a button or text by its caption;
    /// "name#2" takes the second of several.</summary>
    public static GameObject Find(string name)
    {
        var index = 1;
        var hash = name.LastIndexOf('#');
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index))
            name = name.Substring(0, hash);
        var all = Object.FindObjectsOfType<Transform>();
        var found = all.Where(t => t.name == name || Path(t).EndsWith("/" + name)).Select(t => t.gameObject).ToList();
        if (found.Count == 0)
            found = Object.FindObjectsOfType<Text>()
                .Where(t => string.Equals(t.text, name, StringComparison.OrdinalIgnoreCase)).Select(t => t.gameObject).ToList();
        if (found.Count < index)
            throw new ArgumentException("no active object " + name);
        return found[index - 1];
    }

    private static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    /// <summary>The active scene's visible texts, input fields and buttons.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder("scene " + Application.loadedLevelName + "\n");
        foreach (var t in Object.FindObjectsOfType<Transform>())
        {
            var button = t.GetComponent<Button>();
            var input = t.GetComponent<InputField>();
            var text = t.GetComponent<Text>();
            if (button != null)
            {
                var captions = t.GetComponentsInChildren<Text>().Select(c => c.text).Where(c => c.Length > 0);
                sb.Append("[" + t.name + "] " + string.Join(" | ", captions) +
                          (button.interactable ? string.Empty : " (disabled)") + "\n");
            }
            else if (input != null)
                sb.Append("<" + t.name + "> " + input.text + "\n");
            else if (text != null && t.GetComponentInParent<Button>() == null)
                sb.Append(t.name + ": " + text.text.Replace("\n", " / ") + "\n");
        }
        return sb.ToString();
    }
}
