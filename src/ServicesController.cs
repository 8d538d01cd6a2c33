/*
 * The one facade for the platform services. The first use creates the build's platform controller
 * (Steam unless the STONE, DMM or CHINA_STEAM symbol is defined) and hands achievements, DLC and
 * the localization controller on to it when it offers them. Steam builds mirror saves to a cloud
 * folder apart from the local saves. The DLC asset bundles load once the DLC is installed, and
 * DlcInstalledEvent tells the menu when they are ready.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssetBundles;
using UnityEngine;

public interface IServiceController
{
}

public interface IAchievementsController
{
    void UnlockAchievement(string id);
}

public interface IDlcController
{
    bool IsDlcInstalled(ChaptersSettings.Chapters chapter);
    void InstallDlc(ChaptersSettings.Chapters chapter);
    void PurchaseDlc(ChaptersSettings.Chapters chapter);
    float GetDlcDownloadProgress(ChaptersSettings.Chapters chapter);
}

public interface IFinalizableServiceController
{
    void ServiceFinalize();
}

public interface ILocalizationController
{
    LocalizationSettings LocalizationSettings { get; }
    bool LoadNotice { get; }
}

public interface ICloudSavesController
{
    IEnumerable<string> ListFiles();
    byte[] ReadFile(string path);
    void WriteFile(string path, byte[] data);
}

public static class ServicesController
{
    public static event Action DlcInstalledEvent = () => { };

#if STONE
    static IServiceController s_Service = StoneController.Instance;
#elif DMM
    static IServiceController s_Service = DmmController.Instance;
#elif CHINA_STEAM
    static IServiceController s_Service = ChinaSteamController.Instance;
#else
    static IServiceController s_Service = SteamController.Instance;
#endif
    static readonly ICloudSavesController s_CloudSaves = s_Service is SteamController ? new CloudSavesFolder() : null;

    static bool s_AssetBundlesStarted;

    static IDlcController Dlc => s_Service as IDlcController;

    public static void UnlockAchievement(string id)
    {
        (s_Service as IAchievementsController)?.UnlockAchievement(id);
    }

    public static bool IsLocalizationController()
    {
        return s_Service is ILocalizationController;
    }

    public static ILocalizationController GetLocalizationController()
    {
        return s_Service as ILocalizationController;
    }

    public static bool IsDlcInstalled(ChaptersSettings.Chapters chapter)
    {
        return Dlc?.IsDlcInstalled(chapter) ?? chapter == ChaptersSettings.Chapters.Main;
    }

    public static void InstallDlc(ChaptersSettings.Chapters chapter)
    {
        Dlc?.InstallDlc(chapter);
    }

    public static void PurchaseDlc(ChaptersSettings.Chapters chapter)
    {
        Dlc?.PurchaseDlc(chapter);
    }

    // Kept within 0..1.
    public static float GetDlcDownloadProgress(ChaptersSettings.Chapters chapter)
    {
        var progress = Dlc?.GetDlcDownloadProgress(chapter) ?? 0f;
        return progress > 0f ? Mathf.Min(progress, 1f) : 0f;
    }

    public static void InitializeAssetBundleManager()
    {
        if (s_AssetBundlesStarted)
            return;
        s_AssetBundlesStarted = true;
        AssetBundleManager.Initialize().CompleteCallback += () => DlcInstalledEvent();
    }

    public static bool IsCloudSavesController()
    {
        return s_CloudSaves != null;
    }

    public static ICloudSavesController GetCloudSavesController()
    {
        return s_CloudSaves;
    }
}

/// <summary>
/// Cloud storage kept in a folder of its own; paths are relative, such as "Saves/x.bin". WriteFile
/// runs on the save thread.
/// </summary>
public class CloudSavesFolder : ICloudSavesController
{
    readonly string m_Root = Path.Combine(Application.persistentDataPath, "Cloud");

    public IEnumerable<string> ListFiles()
    {
        if (!Directory.Exists(m_Root))
            return Enumerable.Empty<string>();
        return Directory.GetFiles(m_Root, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(m_Root, f).Replace('\\', '/'));
    }

    public byte[] ReadFile(string path)
    {
        var file = Path.Combine(m_Root, path);
        return File.Exists(file) ? File.ReadAllBytes(file) : null;
    }

    public void WriteFile(string path, byte[] data)
    {
        var file = Path.Combine(m_Root, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, data);
    }
}
