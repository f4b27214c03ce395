/*
 * Runs one typed command line and returns everything it printed. Execute splits the line into
 * tokens, where a quoted run becomes one token, and temporarily routes Host.Log and Say into a
 * per-call buffer. Run then dispatches on the first word. Input commands set keys, axes, mouse
 * buttons, touches or pad state through HostInput and call Host.Frame so the game sees the change.
 * UI commands look up named objects and run their handlers inside the UI wrapper. Show, Tiles and
 * Scene print what the game currently displays. Parse and index errors turn into usage lines, and
 * ArgumentExceptions become plain messages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Typed commands: input for the coming frames, and what the screen shows.
public static class Commands
{
    /// <summary>
    /// Set only by the quit command and read by Program's input loop, which stops reading once it
    /// is true; Program.Start resets it to false.
    /// </summary>
    public static bool Quitting;
    /// <summary>
    /// Buffer for the Execute call in progress, and null between calls; Say appends to it so that
    /// messages reach Execute's return value and not just the console.
    /// </summary>
    static StringBuilder output;

    /// <summary>
    /// Serves both as the help listing and as the source of usage text on errors. Help matches a
    /// line by its first word plus a space, so for "release" no line matches (the "hold K | release
    /// K" line starts with "hold") and the bare command word is printed instead.
    /// </summary>
    static readonly string[] Usage = {
        "wait SECONDS            run the game that long",
        "frames N                run N frames",
        "key K                   press a key for one frame, then release (h, u, z, \"left cmd\", space, up...)",
        "hold K | release K      keep a key down / let it go",
        "mouse BUTTON down|up    mouse button 0/1/2 or left/right/middle",
        "axis NAME VALUE         set an input axis until set again (\"Mouse X\", \"Mouse ScrollWheel\"...)",
        "click OBJECT            mouse down on an object (e.g. click tile[10,5,0])",
        "press OBJECT            click a button or flip a toggle",
        "toggle OBJECT on|off    set a toggle",
        "slider OBJECT VALUE     set a slider",
        "type OBJECT TEXT...     set an input field's text",
        "touch tap X Y | touch doubletap X Y | touch drag X1 Y1 X2 Y2 | touch pinch D1 D2 | touch swipe3 DX DY",
        "joystick NAME...        connected pad names (quote names with spaces); the game's pad mapping is re-read",
        "joyaxis NAME VALUE      set a joystick axis (\"X axis\", \"3rd axis\"...)",
        "joybutton NAME down|up  set a joystick button (\"joystick button 14\")",
        "show                    scene and everything visible: texts, toggles, buttons, sliders, inputs, images...",
        "tiles                   the tiles on the board",
        "scene                   the scene name and game time",
        "quit                    quit as a player quits",
    };

    public static string Execute(string line)
    {
        // The previous logger is kept in log so that the finally block can restore it even when
        // the command throws.
        var sb = new StringBuilder();
        var log = Host.Log;
        output = sb;
        // Chains the earlier logger and also captures into this call's buffer, so game log
        // messages raised during the command's frames become part of the returned text.
        Host.Log = s => { log?.Invoke(s); sb.AppendLine(s); };
        // A quoted run becomes one token without its quotes, and anything else splits on
        // whitespace: axis "Mouse X" 0.5 gives [axis, Mouse X, 0.5]. A null line is treated as
        // empty.
        var tok = Regex.Matches(line ?? "", "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList();
        try
        {
            // Empty lines and lines whose first token starts with # do nothing. Only the command
            // word is lowercased, and arguments keep their case.
            if (tok.Count > 0 && !tok[0].StartsWith("#")) Run(tok[0].ToLowerInvariant(), tok.Skip(1).ToList(), line);
        }
        catch (Exception e)
        {
            // The usage test must come before the ArgumentException test, because
            // ArgumentOutOfRangeException is itself an ArgumentException and would otherwise print
            // its raw message instead of the usage line.
            bool usage = e is FormatException || e is ArgumentOutOfRangeException || e is IndexOutOfRangeException || e is OverflowException;
            // tok[0] exists here because Run, the only thing inside the try that can throw, is
            // called only when there is at least one token.
            Say("[!] " + (usage ? "usage: " + Help(tok[0]) : e is ArgumentException ? e.Message : e.GetType().Name + ": " + e.Message));
        }
        finally { Host.Log = log; output = null; }
        return sb.ToString();
    }

    /// <summary>
    /// rest is all arguments joined by single spaces, head is all but the last one, and last is the
    /// final one. For mouse left down, head is "left" and last is "down". With no arguments
    /// Take(-1) yields nothing, so head and rest are both empty and Need rejects them.
    /// </summary>
    static void Run(string cmd, List<string> a, string line)
    {
        string rest = string.Join(" ", a);
        string head = string.Join(" ", a.Take(a.Count - 1));
        string last = a.Count > 0 ? a[^1] : "";
        switch (cmd)
        {
            case "help": foreach (var u in Usage) Say(u); break;
            case "wait": Host.Run(F(a[0])); break;
            // A count of zero or less runs no frames. A non-number throws FormatException, which
            // prints the usage line.
            case "frames": for (int i = int.Parse(a[0]); i > 0; i--) Host.Frame(); break;
            // The key is down for exactly one frame and then up for one frame, so the game sees
            // both the press and the release.
            case "key": Need(rest); HostInput.Press(rest); Host.Frame(); HostInput.Release(rest); Host.Frame(); break;
            case "hold": Need(rest); HostInput.Press(rest); Host.Frame(); break;
            case "release": Need(rest); HostInput.Release(rest); Host.Frame(); break;
            case "mouse": HostInput.SetMouseButton(MouseButton(head), Down(last)); Host.Frame(); break;
            case "axis": Need(head); HostInput.SetAxis(head, F(last)); Host.Frame(); break;
            case "click": Host.Click(Find(rest)); Host.Frame(); break;
            // Find runs inside the callback, after the UI wrapper's first frame, so objects
            // created during that frame can already be found.
            case "press": UI(() => Press(Find(rest))); break;
            // The on/off flag is parsed before UI is called, so a bad flag fails before any frame
            // runs. The slider value below follows the same pattern.
            case "toggle": bool on = Flag(last, "on", "off"); UI(() => { var t = Get<Toggle>(Find(head)); return () => t.isOn = on; }); break;
            case "slider": float value = F(last); UI(() => { var s = Get<Slider>(Find(head)); return () => s.value = value; }); break;
            case "type":
                // Skips the command word and the first argument (quoted or bare) plus one
                // following space, then keeps the rest of the raw line verbatim. For type "Name
                // Input" a  b the text is "a  b", with the double space kept, which the joined
                // tokens would lose.
                string text = Regex.Match(line, "^\\s*\\S+\\s+(\"[^\"]*\"|\\S+) ?(.*)$").Groups[2].Value;
                // With no arguments a[0] throws inside target, which is outside the handler's try,
                // so the error reaches Execute and prints the usage line.
                UI(() => { var f = Get<InputField>(Find(a[0])); return () => f.text = text; }); break;
            // Every argument after the gesture kind must parse as a float; missing values throw
            // IndexOutOfRangeException inside TouchCmd and print the usage line.
            case "touch": TouchCmd(a[0], a.Skip(1).Select(F).ToArray()); break;
            // Sets the joystick names, calls InputManager.SetPad, runs one frame, then reports
            // whether the game's pad mapping took a pad.
            case "joystick": HostInput.SetJoystickNames(a.ToArray()); InputManager.SetPad(); Host.Frame();
                Say("[pad] " + (InputManager.padSet ? InputManager.gamePadName : "none")); break;
            // After the axis or button change and one frame, Pad prints how the game's mapping now
            // reads the pad.
            case "joyaxis": Need(head); HostInput.SetAxis(head, F(last)); Host.Frame(); Pad(); break;
            case "joybutton": Need(head); HostInput.SetButton(head, Down(last)); Host.Frame(); Pad(); break;
            case "show": Show(); break;
            case "tiles": Tiles(); break;
            // Inv keeps the decimal point independent of the machine's culture.
            case "scene": Say(Inv($"[scene] {SceneManager.GetActiveScene().name} t={Time.time:0.00}")); break;
            case "quit": Quitting = true; Host.Quit(); break;
            default: Say("[?] unknown command"); break;
        }
    }

    static void Say(string s)
    {
        // Console output happens even outside Execute, when output is null.
        Console.WriteLine(s);
        output?.AppendLine(s);
    }

    static string Help(string cmd) => Usage.FirstOrDefault(u => u.StartsWith(cmd.ToLowerInvariant() + " ")) ?? cmd;
    static string Inv(FormattableString s) => FormattableString.Invariant(s);
    /// <summary>
    /// Always uses the invariant culture, so "0.5" parses and "0,5" throws FormatException, which
    /// prints the usage line.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    /// <summary>
    /// An empty argument becomes a usage error instead of a lookup of an empty name.
    /// </summary>
    static void Need(string s) { if (s == "") throw new FormatException(); }
    static bool Down(string s) => Flag(s, "down", "up");
    /// <summary>
    /// Matching is exact and case-sensitive: "Down" or "ON" throw and print the usage line.
    /// </summary>
    static bool Flag(string s, string yes, string no) => s == yes ? true : s == no ? false : throw new FormatException();
    /// <summary>
    /// Names map to 0, 1 and 2, and any other text goes to int.Parse, so "3" gives button 3.
    /// </summary>
    static int MouseButton(string s) => s switch { "left" => 0, "right" => 1, "middle" => 2, _ => int.Parse(s) };

    /// <summary>
    /// Returns the first active object with this exact name in Host.Objects order. If only inactive
    /// ones exist it returns one of them, so that Get and Press can report "is not shown" instead
    /// of "no object named".
    /// </summary>
    static GameObject Find(string name)
    {
        Need(name);
        var all = Host.Objects().Where(o => o != null && o.name == name).ToList();
        return all.FirstOrDefault(o => o.activeInHierarchy) ?? all.FirstOrDefault() ?? throw new ArgumentException("no object named " + name);
    }

    static T Get<T>(GameObject go) where T : Component
    {
        // The component check comes before the active check, so a hidden object without the
        // component reports the missing component.
        var c = go.GetComponent<T>();
        if (c == null) throw new ArgumentException(go.name + " has no " + typeof(T).Name);
        if (!go.activeInHierarchy) throw new ArgumentException(go.name + " is not shown");
        return c;
    }

    /// <summary>
    /// Returns the action instead of running it, so that UI can run it inside its try. When an
    /// object has both components, the Button wins.
    /// </summary>
    static Action Press(GameObject go)
    {
        var b = go.GetComponent<Button>();
        var t = go.GetComponent<Toggle>();
        if (b == null && t == null) throw new ArgumentException(go.name + " is not a button or toggle");
        if (!go.activeInHierarchy) throw new ArgumentException(go.name + " is not shown");
        if (!(b != null ? b.interactable : t.interactable)) throw new ArgumentException(go.name + " is disabled");
        // Flipping isOn through the property makes the Toggle raise onValueChanged, so the
        // handlers wired in Scenes run.
        return b != null ? b.onClick.Invoke : () => t.isOn = !t.isOn;
    }

    // --- touches: each step is one frame ---

    static void TouchCmd(string kind, float[] v)
    {
        // Screen centre, used as the midpoint for pinch and swipe3.
        var c = new Vector2(Screen.width / 2f, Screen.height / 2f);
        switch (kind)
        {
            case "tap": Tap(new Vector2(v[0], v[1]), 1); break;
            // The second tap repeats the same position with tapCount 2, giving four frames in
            // total.
            case "doubletap": Tap(new Vector2(v[0], v[1]), 1); Tap(new Vector2(v[0], v[1]), 2); break;
            // One finger starts at (X1,Y1) and moves by the difference, ending at (X2,Y2).
            case "drag": Gesture(new[] { new Vector2(v[0], v[1]) }, new Vector2(v[2] - v[0], v[3] - v[1]), null); break;
            // Two fingers start D1 apart, centred on the screen, and each moves (D2-D1)/2 in
            // opposite directions. With D1=100 and D2=300 they start at centre ∓50, move 100
            // outward each, and end at centre ∓150, which is 300 apart.
            case "pinch": Gesture(new[] { c - new Vector2(v[0] / 2, 0), c + new Vector2(v[0] / 2, 0) }, new Vector2((v[1] - v[0]) / 2, 0), new[] { -1f, 1f }); break;
            // Three fingers 100 pixels apart, centred on the screen, all move by (DX,DY).
            case "swipe3": Gesture(new[] { c - new Vector2(100, 0), c, c + new Vector2(100, 0) }, new Vector2(v[0], v[1]), null); break;
            // An unknown gesture kind prints the usage line.
            default: throw new FormatException();
        }
        // After every gesture, SetTouches is called with no arguments and one more frame runs.
        HostInput.SetTouches();
        Host.Frame();
    }

    static void Tap(Vector2 p, int taps)
    {
        // Two frames: Began, then Ended, both at the same point with zero movement.
        Step(new[] { p }, Vector2.zero, TouchPhase.Began, taps);
        Step(new[] { p }, Vector2.zero, TouchPhase.Ended, taps);
    }

    // Fingers begin at their starts, move in 8 steps by delta (times each finger's sign), then end.
    static void Gesture(Vector2[] start, Vector2 delta, float[] sign)
    {
        // At step s each finger sits at start + delta·sign·s/8, so it reaches start + delta at
        // s=8. That makes 1 Began, 8 Moved and 1 Ended frame.
        const int steps = 8;
        Step(start, Vector2.zero, TouchPhase.Began, 1);
        for (int s = 1; s <= steps; s++)
        {
            var pos = start.Select((p, i) => p + delta * (sign?[i] ?? 1) * s / steps).ToArray();
            // The per-frame delta is one eighth of the total, with the finger's sign applied
            // inside Step.
            Step(pos, delta / steps, TouchPhase.Moved, 1, sign);
            // Ended is sent as its own frame at the final position, after the last Moved frame.
            if (s == steps) Step(pos, Vector2.zero, TouchPhase.Ended, 1);
        }
    }

    static void Step(Vector2[] pos, Vector2 delta, TouchPhase phase, int taps, float[] sign = null)
    {
        // fingerId is the finger's index in the array, so each finger keeps the same id across
        // every step of a gesture.
        HostInput.SetTouches(pos.Select((p, i) => new Touch { fingerId = i, position = p, deltaPosition = delta * (sign?[i] ?? 1),
            phase = phase, tapCount = taps }).ToArray());
        Host.Frame();
    }

    // What the game's pad mapping (InputManager) answers now.
    static void Pad()
    {
        var parts = new List<string>();
        foreach (var axis in new[] { "LX", "LY", "RX", "RY", "LT", "RT" })
        {
            // Try turns an error from the mapping into 0, so an axis the mapping cannot answer
            // counts as idle. Each query passes 1 as the second argument.
            float v = Try(() => InputManager.GetAxis(axis, 1));
            // Only non-zero axes are listed, with up to two decimals.
            if (v != 0) parts.Add(Inv($"{axis}={v:0.##}"));
        }
        foreach (var b in new[] { "A", "B", "X", "Y", "DPL", "DPR", "DPU", "DPD", "SLT", "SRT", "SLB", "SRB", "L3", "R3", "X1", "X2" })
        {
            // Each button is reported once, in the order down, up, held.
            if (Try(() => InputManager.GetButtonDown(b, 1))) parts.Add(b + " down");
            else if (Try(() => InputManager.GetButtonUp(b, 1))) parts.Add(b + " up");
            else if (Try(() => InputManager.GetButton(b, 1))) parts.Add(b + " held");
        }
        // Prints "idle" when no axis or button gave a value.
        Say("[pad] " + (parts.Count == 0 ? "idle" : string.Join(", ", parts)));
    }

    // A UI event comes within a frame, after the Starts of objects just made; a handler's exception
    // is logged, as Unity's event system does. Two frames follow, so a scene it loads has started.
    static void UI(Func<Action> target)
    {
        // The first frame runs before target, so the lookup and the component checks see objects
        // after that frame.
        Host.Frame();
        // target runs outside the try, so lookup errors from Find, Get or Press stop the command
        // and reach Execute as messages. Only errors thrown by the handler itself are logged, and
        // the two frames still run.
        var action = target();
        try { action(); }
        catch (Exception e) { Host.Log("[exception] " + e); }
        Host.Frame();
        Host.Frame();
    }

    /// <summary>
    /// Any exception becomes the type's default: 0 for float and false for bool.
    /// </summary>
    static T Try<T>(Func<T> f) { try { return f(); } catch (Exception) { return default; } }

    // --- what the screen shows ---

    static void Show()
    {
        Say(Inv($"[scene] {SceneManager.GetActiveScene().name} t={Time.time:0.00}"));
        // The walk starts from objects without a parent, and Lines descends from each one. ToList
        // takes a snapshot before any Say runs.
        foreach (var root in Host.Objects().Where(o => o != null && o.transform.parent == null).ToList())
            foreach (var l in Lines(root, 0)) Say(l);
    }

    static List<string> Lines(GameObject go, int depth)
    {
        var lines = new List<string>();
        // An object that is inactive itself is dropped together with its subtree, and tile objects
        // are left to the tiles command.
        if (!go.activeSelf || go.GetComponent<TileController>() != null) return lines;
        // Children are collected first, so the parent's line can be added only when the parent or
        // some descendant has something to show; empty containers disappear from the output.
        for (int i = 0; i < go.transform.childCount; i++) lines.AddRange(Lines(go.transform.GetChild(i).gameObject, depth + 1));
        string d = Describe(go);
        // Indent is two spaces per depth. A line is name alone, or name, colon and description.
        if (d != null || lines.Count > 0) lines.Insert(0, new string(' ', 2 * depth) + go.name + (d == null ? "" : ": " + d));
        return lines;
    }

    static string Describe(GameObject go)
    {
        var p = new List<string>();
        var text = go.GetComponent<Text>();
        // Line breaks are escaped as \n so each object stays on one output line. "right-aligned"
        // covers any alignment whose name ends in Right, and "black" is added only for exactly
        // Color.black.
        if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            p.Add("\"" + text.text.Replace("\r", "").Replace("\n", "\\n") + "\"" + (text.alignment.ToString().EndsWith("Right") ? " right-aligned" : "")
                + (text.color == Color.black ? " black" : ""));
        var toggle = go.GetComponent<Toggle>();
        if (toggle != null) p.Add("toggle " + (toggle.isOn ? "on" : "off"));
        var button = go.GetComponent<Button>();
        if (button != null) p.Add(button.interactable ? "button" : "button (disabled)");
        var slider = go.GetComponent<Slider>();
        if (slider != null) p.Add(Inv($"slider {slider.value:0.##}"));
        var input = go.GetComponent<InputField>();
        if (input != null) p.Add("input \"" + input.text + "\"");
        var raw = go.GetComponent<RawImage>();
        if (raw != null) p.Add("image " + (raw.texture != null ? raw.texture.name : "(none)"));
        var mesh = go.GetComponent<MeshRenderer>();
        var pos = go.transform.position;
        // Meshes are listed only while their renderer is enabled; cameras are listed regardless,
        // with their world position.
        if (mesh != null && mesh.enabled) p.Add(Inv($"mesh at ({pos.x:0.00}, {pos.y:0.00}, {pos.z:0.00})"));
        var body = go.GetComponent<Rigidbody>();
        if (body != null) p.Add(body.isKinematic ? "kinematic" : "physical");
        var cam = go.GetComponent<Camera>();
        if (cam != null) p.Add(Inv($"camera at ({pos.x:0.00}, {pos.y:0.00}, {pos.z:0.00})"));
        var light = go.GetComponent<Light>();
        if (light != null && light.enabled) p.Add(Inv($"light {light.intensity:0.00} shadows {light.shadows}"));
        var audio = go.GetComponent<AudioSource>();
        // Audio is listed only while a clip is assigned and playing.
        if (audio != null && audio.clip != null && audio.isPlaying)
            p.Add(Inv($"playing {(string.IsNullOrEmpty(audio.clip.name) ? "(unnamed clip)" : audio.clip.name)} volume {audio.volume:0.##}"));
        // null means nothing to show, and Lines then omits the object unless a descendant has a
        // line.
        return p.Count == 0 ? null : string.Join(", ", p);
    }

    static void Tiles()
    {
        // ActiveArray is indexed [x][y][z]. At returns 0 for any index outside it, and 0 is never
        // -1, so edges and the space above the top layer pass the tests below.
        var a = CreateTiles.ActiveArray;
        int At(int x, int y, int z) => x < 0 || x >= a.Length || y < 0 || y >= a[x].Length || z < 0 || z >= a[x][y].Length ? 0 : a[x][y][z];
        int free = 0, count = 0;
        foreach (var go in Host.Objects().ToList())
        {
            // Skips null, hidden, non-tile and unrendered objects, so only tiles actually on
            // screen are counted.
            if (go == null || !go.activeInHierarchy || go.GetComponent<TileController>() == null || !go.GetComponent<Renderer>().enabled) continue;
            var p = go.transform.position;
            // World position becomes board indices by dividing and rounding: p=(4.3, 1, 6.16)
            // gives x=2, y=2, z=1. Note that world z feeds y and world y feeds z.
            int x = (int)Mathf.Round(p.x / 2.15f), y = (int)Mathf.Round(p.z / 3.08f), z = (int)Mathf.Round(p.y);
            // A tile is free when the left or the right neighbour at its layer is not -1 and the
            // cell one layer up is not -1. With no array, every tile reads as covered.
            bool isFree = a != null && (At(x - 1, y, z) != -1 || At(x + 1, y, z) != -1) && At(x, y, z + 1) != -1;
            // The x+y+z>0 test means a selection at (0,0,0) is never reported.
            bool selected = (CreateTiles.selectedx, CreateTiles.selectedy, CreateTiles.selectedz) == (x, y, z) && x + y + z > 0;
            var mat = go.GetComponent<Renderer>().sharedMaterial;
            Say(go.name + " " + (mat != null ? mat.name : "(none)") + " " + (isFree ? "free" : "covered") + (selected ? " selected" : ""));
            count++;
            if (isFree) free++;
        }
        // count and free cover only the tiles that passed the filter above.
        Say($"[tiles] {count} on the board, {free} free");
    }
}
