/*
 * Steam controller variant that supplies its own app ID, loads the localization settings asset
 * named ChinaSteamLocalizationSettings and always reports LoadNotice as true. Every DLC query
 * answers purchased and installed with progress 1, so chapter checks never block.
 */
using UnityEngine;
using Steamworks;

public class ChinaSteamController : SteamController, ILocalizationController, IDlcController
{

    /// <summary>
    /// The first access creates a host GameObject; adding the component runs Awake, which stores
    /// s_instance, so later reads reuse that instance.
    /// </summary>
    public static ChinaSteamController Instance { get { return s_instance ?? new GameObject("ChinaSteamController").AddComponent<ChinaSteamController>(); } }

    static ChinaSteamController s_instance;

    const uint STEAM_APP_ID = 0u; // placeholder

    protected override AppId_t AppId
    {
        get
        {
            return new AppId_t(STEAM_APP_ID);
        }
    }

    public LocalizationSettings LocalizationSettings { get; private set; }
    public bool LoadNotice { get { return true; } }

    protected override void Awake()
    {
        base.Awake();
        s_instance = this;
        LocalizationSettings = BalanceObject.Find<LocalizationSettings>("ChinaSteamLocalizationSettings");
    }

    public bool IsDlcPurchased(ChaptersSettings.Chapters chapter) { return true; }
    public bool IsDlcInstalled(ChaptersSettings.Chapters chapter) { return true; }
    public void InstallDlc(ChaptersSettings.Chapters chapter) { }
    public void PurchaseDlc(ChaptersSettings.Chapters chapter) { }
    public float GetDlcDownloadProgress(ChaptersSettings.Chapters chapter) { return 1f; }
}
