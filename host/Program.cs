// The start: does the engine's part here (options, scene loading, frame loop) and stands in for the
// touch screen with typed commands read from standard input or from a script file.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// Every public field is an option, spelled as two dashes and the field name in lower case (the
/// Realtime field is "--realtime"). Parse fills these fields by reflection.
/// </summary>
class Options
{
    /// <summary>
    /// Password is read from the CIPHER_PASSWORD environment variable when that variable is set.
    /// </summary>
    public string Data = "data", Server = "127.0.0.1", Website = "127.0.0.1", Password = Environment.GetEnvironmentVariable("CIPHER_PASSWORD") ?? "aircombat",
        Lang = "en", Store = "GooglePlay", Realtime = "ws://127.0.0.1:8901/socket.io/?EIO=4&transport=websocket", Resources = null, Script = null,
        Debug = "Release";
    public int Version = 1;

    /// <summary>
    /// Reads the arguments in pairs of "--name value" and overwrites the matching defaults in
    /// order. If the same option appears twice, the later value wins.
    /// </summary>
    public static Options Parse(string[] args)
    {
        var o = new Options();
        // The loop steps by two because every option takes exactly one value. For example, "--lang
        // fa --version 2" sets Lang to "fa" and then Version to 2.
        for (int i = 0; i < args.Length; i += 2)
        {
            var f = typeof(Options).GetFields().FirstOrDefault(x => "--" + x.Name.ToLower() == args[i]);
            // An unknown name, or a name that is the last argument with no value after it, prints
            // every option and exits with code 2. The printed values already include the pairs
            // parsed before the bad one.
            if (f == null || i + 1 == args.Length)
            {
                Console.WriteLine("options (default): " + string.Join(" ", typeof(Options).GetFields().Select(x => "--" + x.Name.ToLower() + " (" + x.GetValue(o) + ")")));
                Environment.Exit(2);
            }
            // Convert.ChangeType turns the text into the field's type. For Version, text that is
            // not a number throws here, and nothing in Parse catches it.
            f.SetValue(o, Convert.ChangeType(args[i + 1], f.FieldType));
        }
        // Default: src/Resources above the working folder or the program's folder.
        foreach (var start in new[] { Environment.CurrentDirectory, AppDomain.CurrentDomain.BaseDirectory })
            for (var d = new DirectoryInfo(start); d != null && o.Resources == null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "src/Resources"))) o.Resources = Path.Combine(d.FullName, "src/Resources");
        // Resources stays null when neither search reaches a folder holding src/Resources and no
        // --resources option was given.
        return o;
    }
}

static class Program
{
    /// <summary>
    /// Handoff between the reader thread and the frame loop. CompleteAdding marks the end of input,
    /// so IsCompleted tells the loop that no further command can arrive.
    /// </summary>
    static readonly BlockingCollection<string> Lines = new BlockingCollection<string>();

    static int Main(string[] args)
    {
        var opt = Options.Parse(args);
        Directory.CreateDirectory(opt.Data);
        // The data folder is created first, then persistentDataPath is pointed at its full path,
        // so files the game saves land inside it.
        Application.persistentDataPath = Path.GetFullPath(opt.Data);
        Scenes.Opt = opt;
        // Both must be set before LoadScene below, because building a scene reads Scenes.Opt.
        EngineLoop.SceneBuilder = Scenes.Build;

        // A script file takes the place of standard input when --script is given.
        TextReader input = opt.Script != null ? new StreamReader(opt.Script) : Console.In;
        // The reader is a background thread, so a ReadLine still blocked when the loop ends does
        // not keep the process alive.
        new Thread(() => { string l; while ((l = input.ReadLine()) != null) Lines.Add(l); Lines.CompleteAdding(); }) { IsBackground = true }.Start();

        UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
        while (!EngineLoop.QuitRequested)
        {
            if (Lines.TryTake(out var line))
            {
                // A failing command prints "! line: message" and the loop goes on. The inner
                // exception's message is shown when there is one, so errors raised inside
                // reflection calls report their real cause.
                try { if (!Run(line.Trim())) break; }
                catch (Exception e) { Console.WriteLine("! " + line + ": " + (e.InnerException ?? e).Message); }
            }
            else if (Lines.IsCompleted) break;
            Tick();
        }
        // Exit code 0 after "quit", after the end of input, or after the game requests quitting.
        return 0;
    }

    /// <summary>
    /// Pixels per frame that the simulated look-pad finger moves; zero means no finger is down.
    /// </summary>
    static Vector2 steer;
    /// <summary>
    /// Measures the time since the last frame ended, so Tick can sleep away what is left of the 16
    /// ms budget.
    /// </summary>
    static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

    // One frame at about 60 a second; a steering finger slides on.
    static void Tick()
    {
        // Only the first touch moves, and by steer every frame. With steer (2, 0), sixty frames
        // carry the finger 120 pixels to the right.
        if (steer != Vector2.zero && EngineLoop.Touches.Count > 0)
            EngineLoop.Touches[0] = new Touch { fingerId = 0, position = EngineLoop.Touches[0].position + steer, phase = TouchPhase.Moved };
        EngineLoop.Frame();
        // A frame that took 5 ms sleeps 11 ms. A frame over 16 ms does not sleep at all, so the
        // rate falls below 60 a second.
        int left = 16 - (int)clock.ElapsedMilliseconds;
        if (left > 0) Thread.Sleep(left);
        // The clock restarts after the sleep, so the next measure covers everything done until the
        // next Tick, including command handling.
        clock.Restart();
    }

    // One typed command; false ends the program.
    static bool Run(string line)
    {
        // Blank lines and lines starting with # are skipped without being echoed, which lets
        // scripts carry comments.
        if (line == "" || line.StartsWith("#")) return true;
        Console.WriteLine("> " + line);
        // The line is split at the first space only, so the argument keeps its inner spaces, as in
        // "type txtName my name".
        var p = line.Split(new[] { ' ' }, 2);
        string arg = p.Length > 1 ? p[1].Trim() : "";
        switch (p[0])
        {
            case "tap":
                // Find throws for a missing or inactive object; Main reports that and carries on.
                var go = Find(arg);
                var b = go.GetComponent<UIButton>();
                // onClick delegates run only on an enabled button. The OnClick message is sent
                // either way, so scripts on the object receive it even when the button is
                // disabled.
                if (b != null && b.isEnabled) EventDelegate.Execute(b.onClick);
                go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
                break;
            case "type":
                // The first word names the object and the rest, spaces included, is the text. With
                // no text, the input is set to an empty string before Submit.
                var q = arg.Split(new[] { ' ' }, 2);
                // Passing true also finds an input sitting on an inactive child.
                var inp = Find(q[0]).GetComponentInChildren<UIInput>(true);
                inp.value = q.Length > 1 ? q[1] : "";
                inp.Submit();
                break;
            case "slide":
                var sl = arg.Split(' ');
                Find(sl[0]).GetComponent<UIProgressBar>().value = float.Parse(sl[1]);
                break;
            case "press":
            case "release":
                // "press" sends OnPress(true) and "release" sends OnPress(false).
                Find(arg).SendMessage("OnPress", p[0] == "press", SendMessageOptions.DontRequireReceiver);
                break;
            case "steer":
                // Tilts the phone by (x, y) and slides a finger on the look pad by (x, y) pixels a
                // frame; "steer 0 0" lifts the finger.
                var xy = arg.Split(' ').Select(float.Parse).ToArray();
                steer = new Vector2(xy[0], xy[1]);
                EngineLoop.Acceleration = new Vector3(xy[0], xy[1], -1);
                // Only a look pad that is active in the hierarchy is used. When none is active,
                // steering changes only the acceleration.
                var pad = Resources.FindObjectsOfTypeAll<GUILookTouchPad>().FirstOrDefault(x => x.gameObject.activeInHierarchy);
                if (pad == null) break;
                // Zero steering removes all touches, not only the first, and releases the pad.
                if (steer == Vector2.zero) { EngineLoop.Touches.Clear(); pad.SendMessage("OnPress", false); }
                else if (EngineLoop.Touches.Count == 0)
                {
                    // A new finger starts at (480, 270) in the Began phase, and Tick turns it to
                    // Moved from the next frame on.
                    EngineLoop.Touches.Add(new Touch { fingerId = 0, position = new Vector2(480, 270), phase = TouchPhase.Began });
                    pad.SendMessage("OnPress", true);
                }
                break;
            case "back": EngineLoop.PressKey(KeyCode.Escape); break;
            case "wait":
                // Keeps frames running for the given wall-clock seconds without reading further
                // commands, and stops early if the game quits.
                for (var end = DateTime.Now.AddSeconds(float.Parse(arg)); DateTime.Now < end && !EngineLoop.QuitRequested;) Tick();
                break;
            case "screen": foreach (var t in Roots()) Print(t, 0); break;
            case "quit": return false;
            default: Console.WriteLine("! commands: tap type slide press release steer back wait screen quit"); break;
        }
        return true;
    }

    /// <summary>
    /// FindObjectsOfTypeAll also returns inactive objects, so the filter keeps only the active
    /// roots.
    /// </summary>
    static IEnumerable<Transform> Roots() =>
        Resources.FindObjectsOfTypeAll<Transform>().Where(t => t.parent == null && t.gameObject.activeInHierarchy);

    // Active MenuWidgets and labels with text, indented by how many printed objects hold them.
    static void Print(Transform t, int depth)
    {
        // An inactive object hides its whole subtree, children included.
        if (!t.gameObject.activeInHierarchy) return;
        var w = t.GetComponent<MenuWidget>();
        var l = t.GetComponent<UILabel>();
        bool shown = w != null || (l != null && !string.IsNullOrEmpty(l.text));
        if (shown)
            Console.WriteLine(new string(' ', depth * 2) + (w != null ? "[" + w.GetType().Name + (t.name == w.GetType().Name ? "]" : "] " + t.name) : t.name + ": " + l.text.Replace("\n", "\\n")));
        // Children of an object that is not printed keep its depth, so indentation counts printed
        // ancestors only.
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), shown ? depth + 1 : depth);
    }

    // An object by name or by the end of its path ("WidgetHome/btnStart"); active ones first. "name#N" is
    // the Nth (from 0) of the copies of that name under one parent, in the order they were made.
    static GameObject Find(string path)
    {
        // The names are matched from the last one upward, one name per parent level.
        var names = path.Split('/');
        // Inactive matches sort after active ones, so an inactive object is picked only when no
        // active one matches.
        var hit = Resources.FindObjectsOfTypeAll<Transform>().Where(t => Matches(t, names))
            .OrderBy(t => t.gameObject.activeInHierarchy ? 0 : 1).FirstOrDefault();
        // When every match is inactive, the error reads "not on screen" rather than "no object".
        if (hit == null || !hit.gameObject.activeInHierarchy) throw new Exception((hit == null ? "no object " : "not on screen: ") + path);
        return hit.gameObject;
    }

    static bool Matches(Transform t, string[] names)
    {
        // For "WidgetHome/btnStart", t must be named btnStart and its parent WidgetHome. Ancestors
        // above the given path are not checked, and a path longer than the real chain fails when t
        // becomes null.
        for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
        {
            var n = names[i].Split('#');
            if (t == null || t.name != n[0]) return false;
            // "#N" compares N with t's position among all transforms sharing its name and parent,
            // in the order FindObjectsOfTypeAll returns them. "btnBuy#1" matches the second such
            // sibling.
            if (n.Length > 1 && Resources.FindObjectsOfTypeAll<Transform>().Where(x => x.name == t.name && x.parent == t.parent).ToList().IndexOf(t) != int.Parse(n[1])) return false;
        }
        return true;
    }
}
