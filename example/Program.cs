// The host: builds the scene, then runs the game from commands typed one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Each frame the host runs advances by this fixed step, so "frames 50" plays one second of
    /// game time.
    /// </summary>
    public const float FrameSeconds = 0.02f;

    public static void Main()
    {
        Scene.Build();
        Engine.Frame(FrameSeconds);     // the scene is up before the player can act
        string line;
        // Commands run until input ends (ReadLine gives null) or a command returns null to quit.
        while ((line = Console.ReadLine()) != null)
        {
            string output = Execute(line);
            if (output == null) break;
            // An empty result prints nothing, so commands that succeed stay silent.
            if (output.Length > 0) Console.WriteLine(output);
        }
    }

    // runs one command; returns what it prints, or null to quit
    public static string Execute(string line)
    {
        // Empty entries are dropped, so runs of spaces count as one separator and a blank line
        // does nothing.
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return "";
        string rest = string.Join(" ", w.Skip(1));
        // A one-word command gets "!" appended, so only a lone "quit" matches "quit!", and every
        // other case needs at least one argument, which makes w[1] safe inside them; "frames"
        // alone becomes "frames!" and ends as an unknown command.
        switch (w.Length > 1 ? w[0] : w[0] + "!")
        {
            case "quit!": return null;
            case "frames":
                // A count that does not parse falls through to "unknown command"; a zero or
                // negative count runs no frames.
                if (!int.TryParse(w[1], out int frames)) break;
                while (frames-- > 0) Engine.Frame(FrameSeconds);
                return "";
            case "press":
            case "release":
                if (!TryKey(w[1], out KeyCode key)) return "unknown key: " + w[1];
                if (w[0] == "press") Input.Press(key); else Input.Release(key);
                return "";
            case "axis":
                // The value is parsed with the invariant culture, so "0.5" reads the same whatever
                // the machine's locale.
                if (w.Length < 3 || !float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float axis)) break;
                Input.SetAxis(w[1], axis);
                return "";
            case "stick":
                // The joystick name is every word after "stick" rejoined with single spaces, so
                // names with spaces survive.
                Input.PlugJoystick(rest);
                return "";
            case "click":
            case "toggle":
            case "choose":
            case "slide":
                return Use(w);
            case "show":
            case "list":
                GameObject go = Find(w[1]);
                if (go == null) return "no such object: " + w[1];
                return w[0] == "show" ? Show(go) : List(go);
        }
        // Reached by any case that breaks and by any word no case matches.
        return "unknown command: " + line.Trim();
    }

    private static string Use(string[] w)
    {
        GameObject go = Find(w[1]);
        if (go == null) return "no such object: " + w[1];
        // Objects hidden by themselves or by an ancestor are refused, as a player could not reach
        // them.
        if (!go.activeInHierarchy) return "not active: " + w[1];
        string arg = w.Length > 2 ? w[2] : null;
        // Each case applies only when the object has that control and the argument parses;
        // otherwise default answers, e.g. "toggle X maybe" gives "cannot toggle X maybe".
        switch (w[0])
        {
            case "click" when go.GetComponent<Button>() is Button button:
                button.onClick.Invoke();
                break;
            case "toggle" when go.GetComponent<Toggle>() is Toggle toggle && (arg == "on" || arg == "off"):
                toggle.isOn = arg == "on";
                break;
            case "choose" when go.GetComponent<Dropdown>() is Dropdown dropdown && int.TryParse(arg, out int n):
                dropdown.value = n;
                break;
            case "slide" when go.GetComponent<Slider>() is Slider slider && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float v):
                slider.value = v;
                break;
            default:
                return "cannot " + string.Join(" ", w);
        }
        Engine.Frame(FrameSeconds);     // a frame passes while the screen answers
        return "";
    }

    private static bool TryKey(string name, out KeyCode key)
    {
        // A single digit names the number-row key, e.g. "5" becomes "Alpha5".
        if (name.Length == 1 && char.IsDigit(name[0])) name = "Alpha" + name;
        // Case-insensitive by name; Enum.TryParse also accepts numeric strings such as "97", which
        // the second test rejects so only key names count.
        return Enum.TryParse(name, true, out key) && !int.TryParse(name, out _);
    }

    // a path from a root, '/' between names; #N is the N-th child
    public static GameObject Find(string path)
    {
        // The first part must name a root; with one part the root itself is returned.
        string[] parts = path.Split('/');
        Transform t = Engine.Roots.Find(r => r.name == parts[0])?.transform;
        foreach (string part in parts.Skip(1))
        {
            // A step that finds nothing ends the walk with null.
            if (t == null) return null;
            // "#2" takes the child at index 2, or null if there are fewer children; "#" followed
            // by a non-number is looked up as a plain child name.
            t = part.StartsWith("#") && int.TryParse(part.Substring(1), out int i) ? (i < t.childCount ? t.GetChild(i) : null) : t.Find(part);
        }
        return t == null ? null : t.gameObject;
    }

    private static string Show(GameObject go)
    {
        // Uses the object's own Text, else the first Text found among its descendants.
        Text text = go.GetComponent<Text>() ?? FirstText(go.transform);
        // Only the first of Toggle, Slider or Dropdown found is reported; a dropdown shows its
        // selected option's text.
        string state = go.GetComponent<Toggle>() is Toggle t ? (t.isOn ? " on" : " off")
            : go.GetComponent<Slider>() is Slider s ? " " + s.value.ToString(CultureInfo.InvariantCulture)
            : go.GetComponent<Dropdown>() is Dropdown d && d.options.Count > 0 ? " [" + d.options[d.value].text + "]" : "";
        Transform tr = go.transform;
        // Newlines in the text are escaped so each answer stays on one output line.
        var sb = new StringBuilder((text == null ? "(no text)" : "\"" + text.text.Replace("\n", "\\n") + "\"") + state + (go.activeInHierarchy ? " active " : " inactive ") + Position(tr));
        // Rotation is printed only when more than 0.01 degrees from none.
        if (Quaternion.Angle(tr.rotation, Quaternion.identity) > 0.01f) sb.Append(" rotation " + Format(tr.rotation.eulerAngles));
        // Scales are compared as formatted text, so differences below two decimals count as
        // unscaled.
        if (Format(tr.localScale) != Format(Vector3.one)) sb.Append(" scale " + Format(tr.localScale));
        // Color comes from Text, else Image, else the renderer's material.
        Color? color = go.GetComponent<Text>()?.color ?? go.GetComponent<Image>()?.color ?? go.GetComponent<Renderer>()?.material.color;
        if (color is Color c) sb.Append(string.Format(CultureInfo.InvariantCulture, " color ({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", c.r, c.g, c.b, c.a));
        if (tr is RectTransform rect) sb.Append(string.Format(CultureInfo.InvariantCulture, " anchorMax ({0:0.##}, {1:0.##})", rect.anchorMax.x, rect.anchorMax.y));
        if (go.GetComponent<Light>() is Light light) sb.Append(light.enabled ? " light on" : " light off");
        foreach (AudioSource audio in go.GetComponents<AudioSource>())
            sb.Append(string.Format(CultureInfo.InvariantCulture, " audio {0} {1:0.##}", audio.isPlaying ? "playing" : "stopped", audio.volume));
        return sb.ToString();
    }

    /// <summary>
    /// Depth-first: each child is checked, then its whole subtree, before the next sibling.
    /// </summary>
    private static Text FirstText(Transform t)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            Text text = t.GetChild(i).GetComponent<Text>() ?? FirstText(t.GetChild(i));
            if (text != null) return text;
        }
        return null;
    }

    private static string List(GameObject go)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < go.transform.childCount; i++)
        {
            Transform c = go.transform.GetChild(i);
            // The index printed is the one "#N" in Find expects; unlike Show, this reports the
            // child's own active flag, not its state in the hierarchy.
            sb.AppendLine("#" + i + " " + c.name + (c.gameObject.activeSelf ? " " : " (inactive) ") + Position(c));
        }
        // The trailing newline is trimmed so the answer ends cleanly.
        return sb.Length == 0 ? "(no children)" : sb.ToString().TrimEnd();
    }

    private static string Position(Transform t) => Format(t.position);

    /// <summary>
    /// At most two decimals, invariant culture, e.g. "(0, 12, -8)".
    /// </summary>
    private static string Format(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z);
}
