/*
 * Options dialog that previews changes live and commits them only when applied. Show loads the
 * current quality, fullscreen, vSync, resolution, mixer volumes, language and key bindings into
 * the controls and keeps the starting values, and the slider handlers write volumes straight to
 * the audio mixers. ApplySettings makes the selections the new starting values, clears the key
 * backup, saves everything to user settings and then calls Close. Close writes the starting values
 * back, so after an apply it keeps the applied state, and otherwise it undoes the preview.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SettingsWindow : MonoBehaviour
{
    public ValuesList Quality;
    public ValuesList Fullscreen;
    public ValuesList Resolution;
    public ValuesList vSync;
    public ValuesList Languages;
    public Slider MusicVolume;
    public Slider SoundVolume;

    /// <summary>
    /// Starting music and sound levels in decibels, written back by Close; m_EnvironmentMultiplier
    /// is the linear ratio of environment volume to sound volume at Show time.
    /// </summary>
    float m_DefaultMusicValue;
    float m_DefaultSoundValue;
    float m_EnvironmentMultiplier;
    SystemLanguage m_Language;
    int m_CurrentHeight;
    int m_CurrentWidth;
    /// <summary>
    /// Copy of KB.keys taken in Show and written back by Close to undo rebinding; ApplySettings
    /// empties it so that nothing is undone.
    /// </summary>
    Dictionary<KB.KeyTypes, KeyCode> m_BindsBackup = new Dictionary<KB.KeyTypes, KeyCode>();

    void Start()
    {
        MusicVolume.onValueChanged.AddListener(OnMusicValueChanged);
        SoundVolume.onValueChanged.AddListener(OnSoundValueChanged);
    }

    void Update()
    {
        // Return commits the settings, and ApplySettings ends by closing the window.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            ApplySettings();
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);

        GuiManager.instance.IncLayer();
        GuiManager.instance.FocusCenter(GetComponent<WindowOutline>(), true, true);
        GetComponent<CloseableWindow>().AddToStack();
        Quality.SetCurrentElement(QualitySettings.GetQualityLevel());
        Fullscreen.SetCurrentElement(!Screen.fullScreen ? 0 : 1);
        vSync.SetCurrentElement(!QualityManager.vSync ? 0 : 1);

        Resolution.ClearValues();

        // The saved resolution is stored as "WIDTHxHEIGHT"; the "0x0" default matches no listed
        // mode, because entries below 640x480 are filtered out.
        var savedSize = SaveLoadManager.UserSettings.GetValue<string>(
            "resolution", 
            "0x0").Split('x')
            .Select(int.Parse)
            .ToArray();
        var savedResolution = new UnityEngine.Resolution()
        {
            width = savedSize[0],
            height = savedSize[1],
        };

        var maxResolution =  Screen.resolutions.Last();
        var minResolution = new UnityEngine.Resolution()
        {
            width = 640,
            height = 480,
        };
        var screenResolution = new UnityEngine.Resolution()
        {
            width = Screen.width,
            height = Screen.height
        };
        int savedIndex = -1;
        int resolutionIndex = -1;

        // Only modes between 640x480 and the last entry of Screen.resolutions are listed, compared
        // with LessOrEqualThan and GreaterOrEqualThan. Here i counts the filtered modes, so it
        // matches the element index in Resolution, which was just cleared.
        Screen.resolutions.Where(r => r.LessOrEqualThan(maxResolution) && r.GreaterOrEqualThan(minResolution)).ModifyIndexed((res, i) =>
            {
                var element = Resolution.AddPrefabElement();
                element.GetComponent<Text>().text = string.Format("{0}x{1}", res.width, res.height);

                if (res.EqualTo(screenResolution))
                {
                    resolutionIndex = i;
                }
                if (res.EqualTo(savedResolution))
                {
                    savedIndex = i;
                }
            });

        // Priority goes to the current screen size, then the saved size, then the first listed
        // mode.
        if (savedIndex == -1 && resolutionIndex == -1)
        {
            Resolution.SetCurrentElement(0);
        }
        else if (resolutionIndex == -1)
        {
            Resolution.SetCurrentElement(savedIndex);
        }
        else
        {
            Resolution.SetCurrentElement(resolutionIndex);
        }

        {
            float value = 0;
            SaveLoadController.instance.MusicMixer.GetFloat("Volume", out value);
            m_DefaultMusicValue = value;
            MusicVolume.value = DbToLinear(value);
        }
        {
            float value = 0;
            SaveLoadController.instance.SoundMixer.GetFloat("Volume", out value);
            m_DefaultSoundValue = value;
            SoundVolume.value = DbToLinear(value);
        }
        {
            float value = 0;
            SaveLoadController.instance.EnvironmentMixer.GetFloat("Volume", out value);
            // Kept as a ratio so that environment volume follows the sound slider: with
            // environment at 5 and sound at 10 on the linear scale, the multiplier is 0.5.
            m_EnvironmentMultiplier = DbToLinear(value) / SoundVolume.value;
        }

        int languageIndex = -1;
        m_Language = Localization.instance.currentLanguage;
        Languages.ClearValues();
        Localization.instance.m_Settings.SupportedLanguages.ModifyIndexed((l, i) =>
            {
                var lang = Languages.AddPrefabElement();
                lang.GetComponent<Text>().text = l.SreID;

                if (m_Language == l.Lang)
                {
                    languageIndex = i;
                }
            });
        // If the current language is not in the supported list, the index stays -1 and
        // SetCurrentElement clamps it to 0.
        Languages.SetCurrentElement(languageIndex);

        m_BindsBackup.Clear();
        foreach (var pair in KB.keys)
        {
            m_BindsBackup.Add(pair.Key, pair.Value);
        }

        if (TimeManager.instance != null)
        {
            TimeManager.instance.Pause(true);
        }
    }

    public void Close()
    {
        SaveLoadController.instance.MusicMixer.SetFloat("Volume", m_DefaultMusicValue);
        SaveLoadController.instance.SoundMixer.SetFloat("Volume", m_DefaultSoundValue);
        SaveLoadController.instance.EnvironmentMixer.SetFloat(
            "Volume",
            GetEnvironmentVolume(m_DefaultSoundValue));

        // m_Language is either the language at Show time or the one chosen in ApplySettings.
        Localization.instance.ChangeLocalization(m_Language);

        foreach (var pair in m_BindsBackup)
        {
            KB.keys[pair.Key] = pair.Value;
        }

        gameObject.SetActive(false);
        GuiManager.instance.CloseMiddle();
        GetComponent<CloseableWindow>().RemoveFromStack();

        if (TimeManager.instance != null)
        {
            TimeManager.instance.Pause(false);
        }
    }

    public void OnSoundValueChanged(float value)
    {
        var db = LinearToDb(value);
        SaveLoadController.instance.SoundMixer.SetFloat("Volume", db);
        SaveLoadController.instance.EnvironmentMixer.SetFloat(
            "Volume",
            GetEnvironmentVolume(db));
    }

    public void OnMusicValueChanged(float value)
    {
        SaveLoadController.instance.MusicMixer.SetFloat("Volume", LinearToDb(value));
    }

    public void ApplySettings()
    {
        QualitySettings.SetQualityLevel(Quality.currentIndex);

        // Width and height are parsed back from the label text built in Show; for example,
        // "1280x720" gives 1280 and 720.
        var res = Resolution.currentObject.GetComponent<Text>().text.Split('x');
        m_CurrentWidth = Int32.Parse(res[0]);
        m_CurrentHeight = Int32.Parse(res[1]);

        Screen.SetResolution(m_CurrentWidth, m_CurrentHeight, Fullscreen.currentIndex == 1);
        QualityManager.EnableVSync(vSync.currentIndex == 1);

        // These become the levels that Close writes back, so the final Close keeps the applied
        // volumes.
        m_DefaultMusicValue = LinearToDb(MusicVolume.value);
        m_DefaultSoundValue = LinearToDb(SoundVolume.value);

        m_Language = Localization.instance.m_Settings.SupportedLanguages[Languages.currentIndex].Lang;

        // Emptying the backup stops Close from reverting bindings changed in this session.
        m_BindsBackup.Clear();

        SaveLoadManager.UserSettings.SetValue("music_volume", m_DefaultMusicValue);
        SaveLoadManager.UserSettings.SetValue("sound_volume", m_DefaultSoundValue);
        SaveLoadManager.UserSettings.SetValue(
            "environment_volume",
            GetEnvironmentVolume(m_DefaultSoundValue));
        SaveLoadManager.UserSettings.SetValue("localization", (int)m_Language);
        SaveLoadManager.UserSettings.SetValue("keys", KB.keys);
        SaveLoadManager.UserSettings.SetValue("vsync", QualityManager.vSync);
        SaveLoadManager.UserSettings.SetValue("resolution", Resolution.currentObject.GetComponent<Text>().text);
        SaveLoadManager.UserSettings.SetValue("quality", Quality.currentIndex);
        SaveLoadManager.UserSettings.Save();
        Close();
    }

    private IEnumerator CheckResolution()
    {
        for (int frame = 0; frame < 5; frame++)
        {
            yield return null;
        }

        if (Screen.height != m_CurrentHeight || Screen.width != m_CurrentWidth)
        {
            var resolutions = Screen.resolutions.ToArray();
            for (int i = 1; i < resolutions.Length; i++)
            {
                if (resolutions[i].width == m_CurrentWidth &&
                    resolutions[i].height == m_CurrentHeight)
                {
                    int newWidth = resolutions[i - 1].width;
                    int newHeight = resolutions[i - 1].height;
                    Screen.SetResolution(newWidth, newHeight, Screen.fullScreen);
                    SaveLoadManager.UserSettings.SetValue(
                        "resolution",
                        newWidth.ToString() + "x" + newHeight.ToString());
                    break;
                }
            }
        }

        SaveLoadManager.UserSettings.Save();
        Close();
    }

    /// <summary>
    /// Scales the sound level by m_EnvironmentMultiplier on the linear scale and converts the
    /// result back to decibels.
    /// </summary>
    float GetEnvironmentVolume(float soundVolume)
    {
        return LinearToDb(m_EnvironmentMultiplier * DbToLinear(soundVolume));
    }

    /// <summary>
    /// Maps a linear level to decibels with 10 as unity: 100 gives +20 dB, 10 gives 0 dB, 1 gives
    /// -20 dB, and 0 gives negative infinity, which is clamped to -80.
    /// </summary>
    static float LinearToDb(float value)
    {
        return Mathf.Clamp((float)Math.Log10(value / 10) * 20, -80, 20);
    }

    /// <summary>
    /// Inverse of LinearToDb: 0 dB gives 10, +20 dB gives 100 and -80 dB gives 0.001, with the
    /// result clamped to 0-100.
    /// </summary>
    static float DbToLinear(float value)
    {
        return Mathf.Clamp((float)Math.Pow(10, value / 20) * 10, 0, 100);
    }
}
