// First scenes of the store builds, kept out of the normal flow: Host.Boot puts the one named before the logo, at
// build index 0. Steam's launch check (it quits the game unless Steam started it), the publisher's promo banner
// (skipping it loads build index 1) and the TheAbyss launcher's SDK start (its example GameManager; a granted
// licence goes on to the logo, a failed one ends the game). Stone and DMM need no scene: ServicesController creates
// their controllers in STONE and DMM builds.
using TheAbyssExample;
using UnityEngine;
using UnityEngine.UI;

public static class PlatformScenes
{
    public static void SteamLaunch() => Kit.Go("SteamRestarter").With<SteamRestarter>(r => r.AppId = 475550);

    public static void Banner()
    {
        Common.Basics();
        var canvas = Kit.Canvas("Banners");
        var banner = Kit.Image(canvas.transform, "Banner", false);
        canvas.gameObject.With<Banners>(b =>
        {
            b.Banner = banner.gameObject;
            b.BannerScaller = canvas.gameObject.With<CanvasScaler>();
            b.ButtonBanner = Kit.Button(banner.transform, "Store");
            b.ButtonClose = Kit.Button(banner.transform, "Close", "$20012");
        });
    }

    public static void TheAbyss()
    {
        Common.Basics();
        var canvas = Kit.Canvas("TheAbyss");
        var t = canvas.transform;
        var m = canvas.gameObject.With<GameManager>();
        m.ApiStatus = Kit.Label(t, "ApiStatus");
        m.Version = Kit.Label(t, "Version", "TheAbyss SDK");
        m.ButtonText = Kit.Button(t, "Session", "Begin Session", m.ToggleSession).GetComponentInChildren<Text>();
        Kit.On(m.OnFailedInit, m.Close);
        // A granted licence goes on to the logo: it wakes an animator whose state loads it.
        var next = Kit.Go("Next", t, false);
        var loader = ScriptableObject.CreateInstance<AnimatorSceneLoader>();
        loader.SceneId = "Logo";
        Kit.Animator(next).runtimeAnimatorController.states.Add(new RuntimeAnimatorController.State { name = "logo", behaviours = { loader } });
        Kit.On(m.OnInited, next.SetActive, true);
    }
}
