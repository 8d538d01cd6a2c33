// The scenes around the game: the logo, the main menu (with the saves and settings windows), the intro
// cutscene, the final comics and the credits, built from the game's own classes as the editor wires them.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class MenuScenes
{
    public static void Logo()
    {
        Common.Basics();
        var canvas = Kit.Canvas("Canvas");
        var logo = canvas.gameObject.With<LogoController>(l =>
        {
            // The notice waits, its animator off, until a localization controller's build plays its clip, whose end event ends it.
            l.LoadNotice = Kit.Ui("LoadNotice", canvas.transform);
            l.LoadNoticeText = Kit.Label(l.LoadNotice.transform, "Text");
            Kit.Animator(l.LoadNotice).enabled = false;
            l.LoadNotice.With<ClipEvent>(e => { e.Method = "OnLogoAnimationFinished"; e.Argument = "load_notice_finish"; e.Delay = 3f; });
        });
        logo.Logos = new[] { "publisher", "studio" }.Select(id =>
        {
            var go = Kit.Ui(id, canvas.transform, false);
            Kit.Label(go.transform, "Text", id);
            go.With<ClipEvent>(e => { e.Method = "OnLogoAnimationFinished"; e.Argument = id; e.Delay = 2f; });
            return new LogoController.LogoById { Id = "", Logo = go };
        }).ToArray();
        typeof(LogoController).GetField("m_ChaptersSettings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(logo, BalanceSingleton<ChaptersSettings>.instance);
    }

    public static void MainMenu()
    {
        Common.Basics();
        Common.SaveLoad();
        var canvas = Kit.Canvas("Menu");
        Common.Mixers(canvas.gameObject);
        var saves = SavesWindow(canvas.transform, 1);
        var settings = SettingsWindow(canvas.transform, 1);
        var menuGo = Kit.Ui("MainMenu", canvas.transform);
        menuGo.With<WindowOutline>();
        var m = menuGo.With<MainMenuWindow>();
        var t = menuGo.transform;
        m.ContinuePlayButton = Kit.Button(t, "Continue", "$20001", m.ContinueGame);
        m.NewGameButton = Kit.Button(t, "NewGame", "$20002");
        Kit.On(m.NewGameButton.onClick, m.NewGame, 0);
        Kit.On(Kit.Button(t, "NewGameEasy", "$20003").onClick, m.NewGame, 1);
        m.LoadGameButton = Kit.Button(t, "Load", "$20004", saves.Show);
        Kit.Button(t, "Settings", "$20005", settings.Show);
        Kit.Button(t, "Credits", "$20006", m.Credits);
        m.ExitButton = Kit.Button(t, "Exit", "$20007", m.OnExit);
        m.BuyDlcButton = Kit.Button(t, "BuyDlc", "$20008", m.BuyDlc);
        m.StartDlcButton = Kit.Button(t, "StartDlc", "$20009", m.StartDlc);
        m.BackToMainPartButton = Kit.Button(t, "BackToMainPart", "$20010", m.StartMainPart, false);
        m.BetaButton = Kit.Button(t, "Beta", "$20011", m.OpenBetaWindow, false);
        foreach (var b in t.GetComponentsInChildren<Button>(true)) b.Pad();
        t.Grid();
        m.DlcDownloadProgress = Kit.Image(t, "DlcProgress", false);
        m.DlcDownloadProgressText = Kit.Label(m.DlcDownloadProgress.transform, "Text");
        m.Logo = Kit.Image(t, "Logo");
        m.BetaWindow = Kit.Ui("BetaWindow", t, false);
        Kit.On(m.BetaWindow.With<CloseableWindow>().OnEscape, m.CloseBetaWindow);
        // The Beta window raises the menu's focus layer by one.
        Kit.Button(m.BetaWindow.transform.Grid(), "Page", "$20011", m.OpenBetaPage).Pad(1);
        Kit.Button(m.BetaWindow.transform, "Close", "$20012", m.CloseBetaWindow).Pad(1);
        Kit.Ui("Language", t).With<DropdownEx>(d => d.captionText = Kit.Label(d.transform, "Label")).gameObject.With<LocalizationChanger>();
        Kit.Label(t, "Version").gameObject.With<LocalizedText>().gameObject.With<BuildVersionInfo>(b => b.GameVersion = Kit.Asset<GameVersion>("GameVersion"));
    }

    /// <summary>The saves window: a tab and a list of LoadButtons per difficulty; the pad selects the tabs, saves and Close
    /// on the given focus layer (the window raises it by one over its opener).</summary>
    public static SavesWindow SavesWindow(Transform parent, int layer)
    {
        var w = Common.Window<SavesWindow>("Saves", parent, false, x => x.Close);
        var template = Kit.Ui("LoadButtonTemplate", parent, false).With<LoadButton>(b =>
        {
            b.Screenshot = Kit.Image(null, "Screenshot");
            b.Date = Kit.Label(null, "Date");
            b.Name = Kit.Label(null, "Name");
            b.ModeText = Kit.Label(null, "Mode", "$20014");
            b.ModeNames = new[] { "$20014", "$20015" };
            b.ModeColors = new[] { Color.white, Color.green };
        }).Pad(layer);
        foreach (var part in new Component[] { template.Screenshot, template.Date, template.Name, template.ModeText })
            part.transform.SetParent(template.transform, false);
        template.Button = template.gameObject.With<Image>().gameObject.With<Button>();
        w.List = new ListView[2];
        w.Buttons = new Button[2];
        for (int i = 0; i < 2; i++)
        {
            w.List[i] = Kit.Ui("List" + i, w.transform).With<ListView>(l => l.m_ItemPrefab = template.gameObject).Grid();
            w.Buttons[i] = Kit.Button(w.transform, "Tab" + i, i == 0 ? "$20014" : "$20015").Pad(layer);
        }
        for (int i = 0; i < 2; i++)
            for (int j = 0; j < 2; j++)
                Kit.On(w.Buttons[i].onClick, w.List[j].gameObject.SetActive, i == j);
        w.DisabledButtonTextColor = Color.gray;
        w.DisabledButtonSprite = Resources.Load<Sprite>("disabled");
        Kit.Button(w.transform, "Close", "$20012", w.Close).Pad(layer);
        // The tabs and Close in a row, the shown list's saves below them.
        foreach (var l in w.List) l.transform.SetAsLastSibling();
        ((RectTransform)w.transform.Grid()).sizeDelta = new Vector2(300, 300);
        return w;
    }

    static ValuesList Values(Transform parent, string name, params string[] fixedValues)
    {
        var v = Kit.Ui(name, parent).With<ValuesList>();
        v.PreviousButton = Kit.Button(v.transform, "Previous", "<");
        v.NextButton = Kit.Button(v.transform, "Next", ">");
        var holder = Kit.Ui("Values", v.transform);
        v.ValuePrefab = Kit.Label(holder.transform, "Value", "", false).gameObject;
        v.Values = fixedValues.Select(s => Kit.Label(holder.transform, s, s).gameObject).ToArray();
        return v;
    }

    /// <summary>The settings window: quality, full screen, resolution, vsync, language, volumes and camera keys; the pad
    /// selects the values, volumes and buttons on the given focus layer (the window raises it by one over its opener).</summary>
    public static SettingsWindow SettingsWindow(Transform parent, int layer)
    {
        var w = Common.Window<SettingsWindow>("Settings", parent, false, x => x.Close);
        var t = w.transform;
        w.Quality = Values(t, "Quality", QualitySettings.names);
        w.Fullscreen = Values(t, "Fullscreen", "$20016", "$20017");
        w.Resolution = Values(t, "Resolution");
        w.vSync = Values(t, "VSync", "$20016", "$20017");
        w.Languages = Values(t, "Languages");
        w.MusicVolume = Kit.Slider(t, "MusicVolume", 0, 100);
        w.SoundVolume = Kit.Slider(t, "SoundVolume", 0, 100);
        foreach (var s in new[] { w.MusicVolume, w.SoundVolume })
        {
            Kit.Label(s.transform, "Value").gameObject.With<SliderValueLabel>(l => l.Slider = s);
            s.gameObject.With<GamepadSlider>();
        }
        foreach (var c in new Component[] { w.Quality, w.Fullscreen, w.Resolution, w.vSync, w.Languages, w.MusicVolume, w.SoundVolume })
            c.Pad(layer, false); // left and right change the value
        foreach (KB.KeyTypes k in System.Enum.GetValues(typeof(KB.KeyTypes)))
            Kit.Button(t, "Key" + k, "").gameObject.With<KeyBinder>(b =>
            {
                b.Type = k;
                b.InputType = k == KB.KeyTypes.CameraDrag ? KB.InputType.Mouse : KB.InputType.Keyboard;
            });
        Kit.Button(t, "Apply", "$20013", w.ApplySettings).Pad(layer);
        Kit.Button(t, "Close", "$20012", w.Close).Pad(layer);
        t.Grid();
        return w;
    }

    public static void Cutscene()
    {
        Common.Basics();
        var canvas = Kit.Canvas("Canvas");
        var go = Kit.Ui("Cutscene", canvas.transform);
        Kit.Animator(go, "change");
        go.With<CutsceneStart>(c =>
        {
            c.AnyKeyText = Kit.Label(go.transform, "AnyKey", "$20019", false).gameObject;
            c.Skip = Kit.Label(go.transform, "Skip", "$20018");
            c.SkipTimer = Kit.Label(go.transform, "SkipTimer", "");
            c.SkipDelay = 2f;
            c.FadeSpeed = 0.1f;
        });
        go.With<ClipEvent>(e => { e.Method = "OnAnimationFinish"; e.Argument = ""; e.Delay = 30f; });
    }

    /// <summary>An animator that plays one clip of the given length, then enters a state that loads the main menu.</summary>
    static Animator PlayThenMenu(GameObject go, float length, params string[] parameters)
    {
        var a = Kit.Animator(go, parameters);
        var ctrl = a.runtimeAnimatorController;
        var loader = ScriptableObject.CreateInstance<AnimatorSceneLoader>();
        loader.SceneType = ChapterSettings.SceneTypes.MainMenu;
        ctrl.states.Add(new RuntimeAnimatorController.State { name = "play", motion = new AnimationClip { name = "play", length = length } });
        ctrl.states.Add(new RuntimeAnimatorController.State { name = "end", behaviours = { loader } });
        ctrl.transitions.Add(new RuntimeAnimatorController.Transition { from = "play", to = "end", hasExitTime = true });
        return a;
    }

    public static void FinalComics()
    {
        Common.Basics();
        var go = Kit.Go("EndGameSequence");
        var ctrl = PlayThenMenu(go, 10f, new[] { "Death", "Arrest", "NoMansSky", "Explosion", "Blackmail", "Contract", "EscapeMoney", "EscapeNoMoney", "Euthanasia" }
            .Select(p => p + ":b").Concat(new[] { "Family:i", "Career:i" }).ToArray()).runtimeAnimatorController;
        // The endings that earn an achievement play their comics in a state of their own, which unlocks it.
        foreach (var (ending, id) in new[] { ("Arrest", "ARRESTED"), ("NoMansSky", "NO_MANS_SKY"), ("Explosion", "EXPLOSION") })
        {
            var unlock = ScriptableObject.CreateInstance<AnimatorAchievement>();
            unlock.AchievementId = id;
            ctrl.states.Add(new RuntimeAnimatorController.State { name = ending, motion = ctrl.states[0].motion, behaviours = { unlock } });
            ctrl.transitions.Insert(0, new RuntimeAnimatorController.Transition { from = "play", to = ending, conditions = { new RuntimeAnimatorController.Condition { parameter = ending } } });
            ctrl.transitions.Add(new RuntimeAnimatorController.Transition { from = ending, to = "end", hasExitTime = true });
        }
    }

    public static void Credits()
    {
        Common.Basics();
        var canvas = Kit.Canvas("Canvas");
        Kit.Label(canvas.transform, "Credits", "Credits");
        PlayThenMenu(canvas.gameObject, 10f);
    }
}
