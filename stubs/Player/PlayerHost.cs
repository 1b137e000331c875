// Stand-in for the Unity player: starts the first scene, runs frames at real time and plays the user's commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class PlayerHost
{
    public const string FirstScene = "updater";
    public const float FrameTime = 0.02f;

    public bool Pace = true;
    readonly TextWriter output;
    public bool Quit => quit || PlayerLoop.quitRequested;

    readonly object outLock = new object();
    StringBuilder capture;
    bool quit;
    readonly Stopwatch clock = Stopwatch.StartNew();
    double nextFrame;
    long frameCount;

    public PlayerHost(TextWriter output)
    {
        this.output = output;
    }

    public void Print(string line)
    {
        lock (outLock)
        {
            output.WriteLine(line);
            output.Flush();
            capture?.AppendLine(line);
        }
    }

    // args: [SCENE] [--url URL] [--master HOST:PORT]
    public void Start(params string[] args)
    {
        string scene = FirstScene;
        SceneKit.ServerUrl = "http://127.0.0.1:8080/";
        SceneKit.MasterHost = "127.0.0.1";
        SceneKit.MasterPort = 1306;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--url" && i + 1 < args.Length) SceneKit.ServerUrl = args[++i].EndsWith("/") ? args[i] : args[i] + "/";
            else if (args[i] == "--master" && i + 1 < args.Length)
            {
                string[] hp = args[++i].Split(':');
                SceneKit.MasterHost = hp[0];
                if (hp.Length > 1) SceneKit.MasterPort = int.Parse(hp[1]);
            }
            else scene = args[i];
        }
        PlayerLoop.Reset();
        PlayerLoop.log = Print;
        quit = false;
        hover = null;
        EventSystem.pointerOverObject = null;
        Capture(() =>
        {
            GameFolder.Prepare();
            // A launch reads the settings and the language anew from the working folder.
            Userdata.current = new Userdata();
            Translator.current = new Translator();
            Scenes.RegisterAll();
            if (scene != FirstScene) SceneKit.CoreObjects();
            SceneManager.LoadScene(scene);
            Frames(2);
        });
    }

    string Capture(Action a)
    {
        lock (outLock) capture = new StringBuilder();
        try { a(); }
        catch (Exception e) { Print("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e)); }
        lock (outLock) { string s = capture.ToString(); capture = null; return s; }
    }

    public void Frame()
    {
        if (Pace)
        {
            double now = clock.Elapsed.TotalSeconds;
            if (nextFrame > now) Thread.Sleep(TimeSpan.FromSeconds(nextFrame - now));
            // Frames run at a fixed 0.02 s apart in wall time, 50 a second, where the Unity
            // player's frame rate varies. Taking the larger of nextFrame and now means a late
            // frame starts a new schedule from now instead of running catch-up frames.
            nextFrame = Math.Max(nextFrame, now) + FrameTime;
        }
        frameCount++;
        PlayerLoop.RunFrame();
    }

    public void Frames(int n)
    {
        for (int i = 0; i < n && !Quit; i++) Frame();
    }

    static int FramesFor(string seconds) => Math.Max(1, (int)Math.Round(float.Parse(seconds, CultureInfo.InvariantCulture) / FrameTime));

    // Runs one command line and at least one frame; returns everything printed meanwhile.
    public string Execute(string line) => Capture(() =>
    {
        var words = Tokens(line);
        if (words.Count == 0) { Frame(); return; }
        string verb = words[0].ToLowerInvariant();
        words.RemoveAt(0);
        long before = frameCount;
        string outcome = Run(verb, words);
        if (outcome != null) Print(outcome);
        if (frameCount == before && !Quit) Frame();
    });

    string Run(string verb, List<string> w)
    {
        switch (verb)
        {
            case "quit":
                quit = true;
                return "quit";
            case "wait":
                if (w.Count != 1 || !float.TryParse(w[0], NumberStyles.Float, CultureInfo.InvariantCulture, out _)) return "wait: expects SECONDS";
                Frames(FramesFor(w[0]));
                return "waited " + w[0] + " s";
            case "show":
                return Show(w.Count == 0 ? null : string.Join(" ", w));
            case "key":
                return Key(w);
            case "click": case "type": case "set": case "send": case "mouse":
                if (w.Count == 0) return verb + ": expects PATH";
                var (go, path, rest, error) = Target(w);
                if (error != null) return verb + " " + path + ": " + error;
                if (verb == "click") return verb + " " + path + ": " + Click(go, rest);
                if (verb == "type") return verb + " " + path + ": " + Type(go, string.Join(" ", rest));
                if (verb == "set") return verb + " " + path + ": " + Set(go, string.Join(" ", rest));
                if (verb == "send") return verb + " " + path + ": " + Send(go, rest);
                return verb + " " + path + ": " + Mouse(go, rest);
            default:
                return "unknown command: " + verb;
        }
    }

    static List<string> Tokens(string line)
    {
        var list = new List<string>();
        var sb = new StringBuilder();
        bool quoted = false, any = false;
        foreach (char ch in line.Trim())
        {
            if (ch == '"') { quoted = !quoted; any = true; }
            else if (char.IsWhiteSpace(ch) && !quoted) { if (any) list.Add(sb.ToString()); sb.Clear(); any = false; }
            else { sb.Append(ch); any = true; }
        }
        if (any) list.Add(sb.ToString());
        return list;
    }

    // The longest leading words that name an object (names may hold spaces); the rest are the command's arguments.
    (GameObject, string, List<string>, string) Target(List<string> w)
    {
        for (int n = w.Count; n >= 1; n--)
        {
            string path = string.Join(" ", w.Take(n));
            var go = Find(path);
            if (go == null) continue;
            var rest = w.Skip(n).ToList();
            return (go, path, rest, go.activeInHierarchy ? null : "not active");
        }
        return (null, w[0], null, "not found");
    }

    // A GameObject.Find path over the loaded scene and DontDestroyOnLoad, reaching inactive objects too.
    public static GameObject Find(string path)
    {
        string[] names = path.Trim('/').Split('/');
        var roots = PlayerLoop.SceneRoots().Where(g => g != null).ToList();
        var start = Pick(roots, names[0]);
        if (start == null && !path.StartsWith("/"))
            start = Pick(roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject), names[0]);
        var cur = start;
        for (int i = 1; i < names.Length && cur != null; i++)
            cur = Pick(Children(cur), names[i]);
        return cur;
    }

    // "NAME#N" is the Nth object of that name (from 1), for the copies a script makes.
    static GameObject Pick(IEnumerable<GameObject> all, string name)
    {
        int hash = name.LastIndexOf('#'), n = 0;
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
        var list = all.Where(g => g.name == name).ToList();
        if (n > 0) return list.ElementAtOrDefault(n - 1);
        // Among objects of the same name, an active one wins, then the first inactive one; Unity's
        // GameObject.Find returns active objects only.
        return list.FirstOrDefault(g => g.activeInHierarchy) ?? list.FirstOrDefault();
    }

    static IEnumerable<GameObject> Children(GameObject go)
    {
        foreach (Transform t in go.transform) yield return t.gameObject;
    }

    static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
}
