// Objects every scene of the game holds, set up as the editor wires them: the event system, localization,
// the gamepad focus manager, the cursor helpers, and the persistent save/load controller with its loading screen.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Common
{
    public static void Basics()
    {
        Kit.Go("EventSystem").With<EventSystem>();
        Kit.Go("Localization").With<Localization>(l => l.m_Settings = Kit.Asset<LanguageSettings>("LanguageSettings"));
        Kit.Go("CloseableWindowsStack").With<CloseableWindowsStack>();
        Kit.Go("GuiManager").With<GuiManager>();
        Kit.Go("CursorLocker").With<CursorLocker>();
        Kit.Go("GameCursors").With<GameCursors>();
    }

    /// <summary>The SaveLoadController prefab: it keeps itself across scenes, and a second copy destroys itself.</summary>
    public static SaveLoadController SaveLoad()
    {
        var canvas = Kit.Canvas("SaveLoad", null, 100);
        var screen = Kit.Ui("LoadingScreen", canvas.transform, false).With<LoadingScreen>(l =>
        {
            l.Progress = Kit.Image(null, "Progress");
            l.HintText = Kit.Label(null, "Hint", "$20020");
            l.HintsStrings = new[] { 20020, 20021 };
        });
        screen.Progress.transform.SetParent(screen.transform, false);
        screen.HintText.transform.SetParent(screen.transform, false);
        var autoSave = Kit.Ui("AutoSave", canvas.transform);
        Kit.Animator(Kit.Ui("Mark", autoSave.transform), "play");
        return canvas.gameObject.With<SaveLoadController>(c =>
        {
            c.LoadScreen = screen;
            c.AutoSave = autoSave;
            c.MusicMixer = Kit.Asset<AudioMixer>("MusicMixer");
            c.SoundMixer = Kit.Asset<AudioMixer>("SoundMixer");
            c.EnvironmentMixer = Kit.Asset<AudioMixer>("EnvironmentMixer");
            c.GameSettings = BalanceSingleton<GameSettings>.instance;
        });
    }

    public static void Mixers(GameObject go) => go.With<MixersSettingsUpdater>(m =>
    {
        m.MusicMixer = Kit.Asset<AudioMixer>("MusicMixer");
        m.SoundMixer = Kit.Asset<AudioMixer>("SoundMixer");
        m.EnvironmentMixer = Kit.Asset<AudioMixer>("EnvironmentMixer");
    });

    /// <summary>A window the player can close with Esc/back: T with CloseableWindow + WindowOutline, OnEscape wired to close.</summary>
    public static T Window<T>(string name, Transform parent, bool active, System.Func<T, UnityEngine.Events.UnityAction> close = null) where T : Component
    {
        var go = Kit.Ui(name, parent, active);
        var cw = go.With<CloseableWindow>();
        go.With<WindowOutline>();
        var w = go.With<T>();
        if (close != null) Kit.On(cw.OnEscape, close(w));
        return w;
    }
}
