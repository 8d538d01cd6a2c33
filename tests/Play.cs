// Test helpers: a fresh player per test, booted through the host with its own personal folder.
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    // The game keeps its personal folder for the process' lifetime, so the tests share one and empty it each time.
    protected static readonly string Home = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    // The keys as the game starts with them (a type's initializer can't be run again on .NET 10).
    static readonly Dictionary<KB.KeyTypes, KeyCode> DefaultKeys = new Dictionary<KB.KeyTypes, KeyCode>(KB.keys);

    protected Play()
    {
        if (Directory.Exists(Home)) Directory.Delete(Home, true);
        // What a new process would start with: no settings read yet, the default keys.
        typeof(SaveLoadManager.UserSettings).GetField("gameSettings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Dictionary<string, object>());
        KB.keys.Clear();
        foreach (var k in DefaultKeys) KB.keys.Add(k.Key, k.Value);
        // No pad, and nothing pressed yet: the mouse's side.
        InControl.HostPad.Connect("None");
        typeof(InControl.PlayerActionSet).GetProperty("LastInputType").SetValue(InputService.action, InControl.BindingSourceType.None);
        typeof(InputService).GetProperty("inputType").SetValue(null, InputService.InputTypes.Mouse);
        typeof(Localization).GetField("OnLocalizationChange", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, (Action)(() => { })); // a destroyed scene's listeners
        NPCData.AllNpcData = null; NPCAction.AllNpcActions = null; // their caches hold the last test's assets
        Debug.Output = null;
        Debug.Messages.Clear();
        Host.Boot(Home);
    }

    public void Dispose() => UnityEngine.EngineLoop.Reset();

    /// <summary>From the logo to the Game scene through the menu, as a player starts a new game.</summary>
    protected void NewGame(bool easy = false)
    {
        Run("wait 5", easy ? "click Menu/MainMenu/NewGameEasy" : "click Menu/MainMenu/NewGame", "wait 1", "hold Space 4", "wait 3");
        Assert.Equal("Game", Scene);
    }

    protected string Run(params string[] lines) => string.Concat(lines.Select(Host.Run));
    protected static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    protected static string[] Errors => Debug.Messages.Where(m => m.type == LogType.Error || m.type == LogType.Exception).Select(m => m.message).ToArray();
    protected static void NoErrors() => Assert.True(Errors.Length == 0, string.Join("\n", Errors));
    protected static Apartment Flat(int n) => GameObject.Find($"Building/flat_0{n}/apartment_0{n}").GetComponent<Apartment>();
    protected static Npc Tenant(string name) => Npc.GetAllNpcs().First(n => n.Data.name == name);

    /// <summary>Runs the game until the condition holds (at most the given seconds).</summary>
    protected void Until(System.Func<bool> done, float seconds = 30)
    {
        for (float t = 0; t < seconds && !done(); t += 0.25f) Run("wait 0.25");
        Assert.True(done(), "still waiting in " + Scene + "\n" + Run("show"));
    }

    /// <summary>Calls the Ministry and picks, by number, an option of each menu that follows (the first call only answers).</summary>
    protected void Call(params int[] options)
    {
        Run("click Building/flat_00/PlayerStuff/phone", "wait 0.5", "click SceneGui/player_actions/ActionButton(Clone)#1", "wait 4", "press Space", "wait 1");
        foreach (var n in options) Run("click SceneGui/dialogue/container/options_right/option(Clone)#" + n, "wait 1");
        Run("press Space", "wait 1");
    }

    /// <summary>Knocks at a flat's door: the tenant opens it and lets the landlord in (a door brushed on the climb has shut by then).</summary>
    protected void Knock(int flat, int floor = 1)
    {
        Run("click Floors/ground" + floor, "wait " + (4 + floor), $"click Building/flat_0{flat}/apartment_0{flat}/Door", "wait 0.5", "click SceneGui/player_actions/ActionButton(Clone)#2");
        Until(() => Flat(flat).FullAccess);
    }

    /// <summary>Speeds the clock up to the evening, when the tenant of flat 1 goes out.</summary>
    protected void EveningOut()
    {
        Run("click Floors/ground1", "wait 5", "click SceneGui/hud/speed_up");
        Until(() => Tenant("tenant_man").CurrentAction?.name == "go_out" && Flat(1).GetBoundedNpcs().Count == 0);
    }

    /// <summary>The piece of flat 1's furniture that holds the item (the tenant's things lie in his sofa or wardrobe at random).</summary>
    protected static string Holder(string item) => Flat(1).GetComponentsInChildren<SearchableProps>().First(p => p.Inventory.Any(i => i.name == item)).name;

    /// <summary>Selects the item in the open props window.</summary>
    protected void Pick(string item)
    {
        int n = Host.Find("SceneGui/props_inventory/items").GetComponentsInChildren<PropsInventoryItemView>().ToList().FindIndex(v => v.item.name == item) + 1;
        Run($"click SceneGui/props_inventory/items/PropsInventoryItemView(Clone)#{n}/toggle", "wait 0.5");
    }

    /// <summary>Saves by a development build's I+O+P and loads that save (the newest) from the in-game menu.</summary>
    protected void SaveAndLoad() => Run("press I+O+P", "wait 1", "click SceneGui/hud/menu", "click OverlappingWindows/InGameMenu/Load", "click OverlappingWindows/Saves/List0/LoadButtonTemplate(Clone)", "wait 2");

    /// <summary>Runs the code as on a system of the given locale (a decimal comma, dates with dots), and goes back to the test's.</summary>
    protected static void OnLocale(string name, Action code)
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(name);
        try { code(); }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    /// <summary>The one save's data file in the personal folder.</summary>
    protected static string SaveFile => Directory.GetFiles(Path.Combine(Home, "Documents", "DefaultCompany", "Game", "Saves"), "*.data").Single();
}
