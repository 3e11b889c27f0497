/*
 * Runs the game headless from text commands: each line is one command that becomes pointer
 * presses, releases, key presses or listener calls, followed by whole frames of FrameTime. Most
 * commands name an object, which Find resolves against the active objects by name, path or
 * component type. Tap, Drag and Click set Engine.PointerTarget and Engine.PointerOnUI only for the
 * frames of the gesture and clear them afterwards. Show writes visible texts and registered
 * gauges, and command errors are written to the same output instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: runs the frame loop in fixed steps and turns typed commands into the
/// player's taps, drags and key presses. What `show` prints and command errors go to the output.
/// </summary>
public class GameHost {
    /// <summary>
    /// Every step advances one thirtieth of a second; wait turns seconds into a count of steps of
    /// this length.
    /// </summary>
    public const float FrameTime = 1f / 30f;
    readonly TextWriter output;
    public bool Quit => Engine.QuitRequested;

    public GameHost(TextWriter output) { this.output = output; }

    public void Start() {
        // The quit flag is cleared first so a host that has already quit can start again, and the
        // scene builder is set before the first scene loads.
        Engine.QuitRequested = false;
        Engine.SceneBuilder = Scenes.Build;
        Engine.LoadNow("Title");
    }

    public void Stop() => Engine.Quit();

    public void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(FrameTime); }

    public void Run(string line) {
        // Splitting into at most three words keeps the rest of the line in the third, so "type
        // NameField hello world" sets the text "hello world", and press's argument may contain
        // spaces.
        var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # run nothing.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        try {
            switch (words[0]) {
                case "press": Press(words[1], words.Length > 2 ? words[2] : null); break;
                // Two numbers tap a world point, e.g. "tap 1.5 -2" presses at (1.5, -2, 0);
                // otherwise the second word names an object and any third word is ignored.
                case "tap": if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)) TapAt(new Vector3(x, Num(words[2]), 0)); else Tap(words[1]); break;
                case "drag": Drag(words[1], words[2]); break;
                case "type": Type(words[1], words.Length > 2 ? words[2] : ""); break;
                // Escape is the only key; it is pressed and one frame runs.
                case "key": if (words[1] != "escape") throw new HostError("unknown key " + words[1]); Input.PressKey(KeyCode.Escape); Frames(1); break;
                // Pausing and resuming each get a frame, so the game sees both changes.
                case "pause": Engine.Pause(true); Frames(1); Engine.Pause(false); Frames(1); break;
                // Seconds are rounded to whole frames with at least one: "wait 0.5" runs 15
                // frames, and "wait 0.01" gives 0.3, which rounds to 0 and is raised to 1.
                case "wait": Frames(Math.Max(1, (int)Math.Round(Num(words[1]) / FrameTime))); break;
                // The seed is truncated toward zero, so "seed 7.9" seeds with 7.
                case "seed": UnityEngine.Random.InitState((int)Num(words[1])); break;
                case "show": Show(); break;
                case "quit": Engine.QuitRequested = true; break;
                default: throw new HostError("unknown command " + words[0]);
            }
        } catch (HostError e) {
            output.WriteLine("error: " + e.Message);
        } catch (IndexOutOfRangeException) {
            // A missing word reads past the end of words, e.g. "drag Pet" prints "drag needs more
            // words" instead of stopping the host.
            output.WriteLine("error: " + words[0] + " needs more words");
        }
    }

    class HostError : Exception { public HostError(string m) : base(m) { } }

    /// <summary>
    /// Numbers use the invariant culture, so the decimal point is always "."; anything else is a
    /// command error.
    /// </summary>
    static float Num(string s) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : throw new HostError("not a number: " + s);

    /// <summary>The active object of that name, or the active instance of a component type of that name;
    /// NAME#N is the N-th of them (from 1, in scene order).</summary>
    public static GameObject Find(string name) {
        // Objects matching by name or by full path come first; component type names are tried only
        // when none match, so a same-named object hides a type.
        var (plain, nth) = Nth(name);
        var found = Engine.ActiveObjects().Where(o => o.name == plain || Path(o) == plain).ToList();
        if (found.Count == 0) found = Engine.ActiveObjects().Where(o => o.GetComponents<Component>().Any(c => c.GetType().Name == plain)).ToList();
        // N past the number of matches gives null and becomes the error.
        return found.ElementAtOrDefault(nth - 1) ?? throw new HostError("no active object " + name);
    }

    /// <summary>NAME#N split into the name and N; a name without # is the first.</summary>
    static (string name, int nth) Nth(string name) {
        // "Piece#3" gives ("Piece", 3); "#3" has its hash at position 0 and "Piece#0" fails n > 0,
        // so both stay whole names with N = 1.
        int hash = name.LastIndexOf('#');
        return hash > 0 && int.TryParse(name.Substring(hash + 1), out var n) && n > 0 ? (name.Substring(0, hash), n) : (name, 1);
    }

    /// <summary>
    /// The path is built recursively from the root, e.g. "GameUI/Canvas/TopUI".
    /// </summary>
    static string Path(GameObject go) => go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;

    void Press(string target, string arg) {
        int dot = target.LastIndexOf('.');
        if (dot < 0) throw new HostError("press takes OBJECT.Method");
        var (obj, nth) = Nth(target.Substring(0, dot));
        string method = target.Substring(dot + 1);
        // The list is copied before clicking, because a click can change which objects are active.
        foreach (var go in Engine.ActiveObjects().ToList()) {
            foreach (var sel in go.GetComponents<Selectable>()) {
                // Only a Button's click and a Toggle's value change are searched; other
                // selectables are skipped.
                UnityEventBase ev = sel is Button b ? b.onClick : sel is Toggle t ? t.onValueChanged : null;
                if (ev == null) continue;
                foreach (var call in ev.persistentCalls) {
                    // The check on call.target skips listeners whose target was destroyed.
                    if (call.methodName != method || !call.target) continue;
                    var targetGo = call.target is Component c ? c.gameObject : call.target as GameObject;
                    // The object part matches either the target's GameObject name or the target's
                    // type name.
                    if (targetGo.name != obj && call.target.GetType().Name != obj) continue;
                    // The argument is compared case-insensitively, so "press
                    // NextCellManager.Rotate true" matches a bool argument that prints as "True".
                    if (arg != null && !string.Equals(Convert.ToString(call.argument, CultureInfo.InvariantCulture), arg, StringComparison.OrdinalIgnoreCase)) continue;
                    // When the N-th match has not been reached yet, the rest of this selectable's
                    // listeners are skipped, so each selectable counts at most once.
                    if (--nth > 0) break;
                    Click(go);
                    return;
                }
            }
        }
        throw new HostError("no active button wired to " + target + (arg != null ? " " + arg : ""));
    }

    /// <summary>A tap on a UI object: the pointer goes down and up on it, and its click handler runs.</summary>
    void Click(GameObject go) {
        // The flag stays set across both frames, so the press and release are treated as landing
        // on UI.
        Engine.PointerOnUI = true;
        Input.Press(go.transform.position);
        Frames(1);
        var handlerObject = go;
        while (handlerObject != null && handlerObject.GetComponent<IPointerClickHandler>() == null) handlerObject = handlerObject.transform.parent?.gameObject;
        if (handlerObject != null && handlerObject.activeInHierarchy)
            foreach (var h in handlerObject.GetComponents<IPointerClickHandler>())
                h.OnPointerClick(new PointerEventData(EventSystem.current) { position = Input.mousePosition, pointerPress = handlerObject });
        Input.Release();
        Frames(1);
        Engine.PointerOnUI = false;
    }

    void Tap(string name) {
        var go = Find(name);
        var collider = go.GetComponent<Collider2D>();
        // A UI object without a 2D collider is clicked like a button; everything else becomes a
        // world tap at its position.
        if (collider == null && go.transform is RectTransform) { Click(go); return; }
        // The target is the object's collider, or null when it has none, and it is cleared once
        // the two frames are done.
        Engine.PointerTarget = collider;
        TapAt(go.transform.position);
        Engine.PointerTarget = null;
    }

    void TapAt(Vector3 at) {
        Input.Press(at);
        Frames(1);
        Input.Release();
        Frames(1);
    }

    void Drag(string name, string onto) {
        var go = Find(name);
        Vector3 from = go.transform.position, to = Find(onto).transform.position;
        Engine.PointerTarget = go.GetComponent<Collider2D>();
        Input.Press(from);
        Frames(1);
        // The pointer moves in five equal steps to the target, at 20%, 40% and so on up to 100%,
        // one frame each; the whole drag takes 7 frames.
        for (int i = 1; i <= 5; i++) { Input.mousePosition = Vector3.Lerp(from, to, i / 5f); Frames(1); }
        Input.Release();
        Frames(1);
        Engine.PointerTarget = null;
    }

    void Type(string name, string text) {
        var field = Find(name).GetComponent<InputField>() ?? throw new HostError(name + " is no input field");
        field.text = text;
        // Setting text alone does not run onEndEdit listeners, so the end of editing is raised by
        // hand before the frame.
        field.onEndEdit.Invoke(text);
        Frames(1);
    }

    /// <summary>
    /// The set is static, so it outlives scene loads; each registration first drops images that
    /// were destroyed.
    /// </summary>
    static readonly HashSet<Image> gauges = new HashSet<Image>();

    /// <summary>Marks a filled image that shows a value with no text beside it (a gauge); show prints its fill.</summary>
    public static void Gauge(Image image) { gauges.RemoveWhere(g => !g); gauges.Add(image); }

    /// <summary>The scene's name and every active text (not faded out) and gauge on screen, by object path.</summary>
    void Show() {
        output.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        foreach (var go in Engine.ActiveObjects())
            foreach (var g in go.GetComponents<Graphic>())
                if (g.enabled && g.color.a > 0 && g.GetType().GetProperty("text")?.GetValue(g) is string s && s.Length > 0)
                    output.WriteLine(Path(go) + ": " + s.Replace("\n", " "));
                else if (g is Image image && gauges.Contains(image))
                    output.WriteLine(Path(go) + ": " + Math.Round(image.fillAmount * 100) + "%");
    }
}
