// The host's side of the Unity player: boot, the scene builder for each scene the game loads, and the typed
// commands a player uses (see README: click, press, hold, pad, drag, scroll, set, wait, show, quit).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    public static readonly string[] Scenes = { "Logo", "MainMenu", "Cutscene", "Game", "FinalComics", "credits" };

    /// <summary>Starts the player: a fresh engine, the balance assets loaded, the first scene (the logo) built.
    /// A store build's own first scene (PlatformScenes), when named, comes before the logo; debug makes it a development build.</summary>
    public static void Boot(string home = null, string first = null, bool debug = false)
    {
        EngineLoop.DebugBuild = debug;
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        if (home != null)
        {
            Environment.SetEnvironmentVariable("HOME", home);
            Application.persistentDataPath = Path.Combine(home, ".local", "share", Application.companyName, Application.productName);
        }
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify));
        EngineLoop.Reset();
        EngineLoop.BuildScenes = first == null ? Scenes : Scenes.Prepend(first).ToArray();
        EngineLoop.SceneBuilder = Build;
        Resources.Provider = Prefabs.Make;
        Resources.EnsureLoaded();
        SceneManager.LoadNow(EngineLoop.BuildScenes[0]);
    }

    static void Build(string scene)
    {
        switch (scene)
        {
            case "Logo": MenuScenes.Logo(); break;
            case "MainMenu": MenuScenes.MainMenu(); break;
            case "Cutscene": MenuScenes.Cutscene(); break;
            case "Game": GameScene.Build(); break;
            case "FinalComics": MenuScenes.FinalComics(); break;
            case "credits": MenuScenes.Credits(); break;
            case "SteamLaunch": PlatformScenes.SteamLaunch(); break;
            case "Banner": PlatformScenes.Banner(); break;
            case "TheAbyss": PlatformScenes.TheAbyss(); break;
            default: Debug.LogError("No scene named " + scene); break;
        }
    }

    public static GameObject Find(string path) =>
        (path.Contains('#') ? Pick(path.Split('/')) : GameObject.Find(path)) ?? throw new ArgumentException("nothing active at " + path);

    /// <summary>A step "name#n" picks the n-th active child of that name (a list's or a menu's same-named clones).</summary>
    static GameObject Pick(string[] steps)
    {
        var t = GameObject.Find("/" + steps[0])?.transform;
        foreach (var s in steps.Skip(1))
        {
            var p = s.Split('#');
            t = t?.Cast<Transform>().Where(c => c.name == p[0] && c.gameObject.activeInHierarchy).ElementAtOrDefault(p.Length > 1 ? int.Parse(p[1]) - 1 : 0);
        }
        return t?.gameObject;
    }

    /// <summary>Runs one typed command and returns what it shows.</summary>
    public static string Run(string line)
    {
        var args = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (args.Length == 0 || args[0].StartsWith("#")) return "";
        string scene = SceneManager.GetActiveScene().name, shown = "";
        switch (args[0])
        {
            case "click": Click(Find(args[1]), args.Length > 2 && args[2] == "right"); break;
            case "press":
                var keys = args[1].Split('+').Select(Key).ToArray();
                if (keys.Any(Input.GetKey)) EngineLoop.Step(); // a key still down from the last press goes up first
                foreach (var k in keys) Input.Tap(k);
                EngineLoop.Step();
                break;
            case "hold":
                Input.SetKey(Key(args[1]), true);
                EngineLoop.RunSeconds(float.Parse(args[2]));
                Input.SetKey(Key(args[1]), false);
                EngineLoop.Step();
                break;
            case "pad" when args[1] == "connect": HostPad.Connect(args.Length > 2 ? string.Join(" ", args.Skip(2)) : "Xbox One Controller"); EngineLoop.Step(); break;
            case "pad":
                var control = Enum.Parse<InputControlType>(args[1], true);
                if (InputManager.ActiveDevice.Name == "None") HostPad.Connect("Xbox One Controller");
                HostPad.Set(control, args.Length > 2 ? float.Parse(args[2]) : 1f);
                EngineLoop.Step(); EngineLoop.Step();
                if (args.Length <= 2) { HostPad.Set(control, 0); EngineLoop.Step(); }
                break;
            case "drag": PointerInput.Drag(Find(args[1]), Find(args[2])); break;
            case "scroll": Input.mouseScrollDelta = new Vector2(0, float.Parse(args[1])); EngineLoop.Step(); break;
            case "set": Set(Find(args[1]), string.Join(" ", args.Skip(2))); EngineLoop.Step(); break;
            case "wait": EngineLoop.RunSeconds(args.Length > 1 ? float.Parse(args[1]) : 0); break;
            case "show": shown = Show(args.Length > 1 ? args[1] : null); break;
            case "quit": Application.Quit(); break;
            default: throw new ArgumentException("unknown command " + args[0]);
        }
        var now = SceneManager.GetActiveScene().name;
        return shown + (now != scene ? "Scene: " + now + "\n" : "");
    }

    static KeyCode Key(string name) => name.Length == 1 && char.IsDigit(name[0]) ? KeyCode.Alpha0 + (name[0] - '0') : Enum.Parse<KeyCode>(name, true);

    /// <summary>
    /// A UI object gets the pointer's enter/down/up/click; a world object is clicked where the camera sees it:
    /// the pointer moves there, the mouse button goes down for a frame and the object gets the pointer events.
    /// </summary>
    static void Click(GameObject go, bool right)
    {
        var button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left;
        if (go.transform is RectTransform)
        {
            PointerInput.Click(go, button);
            EngineLoop.Step();
            return;
        }
        if (Camera.main) Input.mousePosition = PointerInput.ScreenPoint(go); // z = 0, as Unity's
        Input.Tap(right ? KeyCode.Mouse1 : KeyCode.Mouse0);
        EngineLoop.Step();
        PointerInput.Click(go, button);
        EngineLoop.Step();
    }

    static void Set(GameObject go, string value)
    {
        if (go.GetComponent<Dropdown>() is Dropdown d) d.value = int.Parse(value);
        else if (go.GetComponent<Slider>() is Slider s) s.value = float.Parse(value);
        else if (go.GetComponent<Toggle>() is Toggle t) t.isOn = bool.Parse(value);
        else throw new ArgumentException(go.name + " takes no value");
    }

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>The stand-in screen: each visible text, of the UI or in the world where the camera sees it (under path, if given), with its object's path; the pad's vibration when it shakes.</summary>
    public static string Show(string path = null)
    {
        var root = path == null ? null : Find(path).transform;
        var sb = new StringBuilder();
        var screen = new Rect(0, 0, Screen.width, Screen.height);
        var world = UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(m => m.text.Length > 0 && Camera.main && Camera.main.WorldToScreenPoint(m.transform.position) is var p && p.z > 0 && screen.Contains(p));
        foreach (var (tr, text) in PointerInput.VisibleTexts().Select(t => (t.transform, t.text)).Concat(world.Select(m => (m.transform, m.text)))
            .Where(t => root == null || t.transform.IsChildOf(root)).OrderBy(t => PathOf(t.transform), StringComparer.Ordinal))
            sb.Append(PathOf(tr)).Append(": ").Append(text.Replace("\n", " / ")).Append('\n');
        foreach (var s in GUI.Drawn) sb.Append("gui: ").Append(s).Append('\n');
        if (InputManager.ActiveDevice.Vibration != 0) sb.Append("pad vibration: ").Append(InputManager.ActiveDevice.Vibration).Append('\n');
        return sb.ToString();
    }
}
