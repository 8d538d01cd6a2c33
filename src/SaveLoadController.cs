/*
 * Persistent singleton that applies user settings at startup, starts saves and scene or save loads
 * as coroutines, and shows a loading screen during loads. ShowLoadScreen records the three mixers'
 * current volumes and mutes them, and HideLoadScreen restores those recorded values, so each show
 * needs a matching hide. Update polls SaveLoadManager and raises OnNewSave when a save finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class SaveLoadController : MonoBehaviour
{
    public static SaveLoadController instance;

    public LoadingScreen LoadScreen;

    public GameObject AutoSave;

    public AudioMixer SoundMixer;
    public AudioMixer EnvironmentMixer;
    public AudioMixer MusicMixer;

    private float m_SoundVolume;
    private float m_EnvironmentVolume;
    private float m_MusicVolume;
    private Animator[] m_AutoSaveAnimations;

    public GameSettings GameSettings;

    /// <summary>
    /// The empty default handler lets Update raise the event when nothing is subscribed.
    /// </summary>
    public event Action OnNewSave = () => {};

    private void Awake()
    {
        // The first instance survives scene changes, and any later copy destroys its own
        // GameObject.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        ApplyGameSettings();
        m_AutoSaveAnimations = AutoSave.GetComponentsInChildren<Animator>();
    }

    private void Update()
    {
        if (SaveLoadManager.IsSaveFinished())
            OnNewSave();
    }

    public void UpdateAudioMixers(AudioMixer music, AudioMixer sound, AudioMixer environment)
    {
        MusicMixer = music;
        SoundMixer = sound;
        EnvironmentMixer = environment;
    }

    public void ApplyGameSettings()
    {
        SaveLoadManager.UserSettings.Load();
        // Volumes missing from the settings default to 14. Language and quality use -1 to keep the
        // current setting.
        var defValue = 14f;
        m_MusicVolume = SaveLoadManager.UserSettings.GetValue("music_volume", defValue);
        m_SoundVolume = SaveLoadManager.UserSettings.GetValue("sound_volume", defValue);
        m_EnvironmentVolume = SaveLoadManager.UserSettings.GetValue("environment_volume", defValue);
        var language = SaveLoadManager.UserSettings.GetValue("localization", -1);
        var keys = SaveLoadManager.UserSettings.GetValue("keys", new Dictionary<KB.KeyTypes, KeyCode>());
        
        MusicMixer.SetFloat("Volume", m_MusicVolume);
        SoundMixer.SetFloat("Volume", m_SoundVolume);
        EnvironmentMixer.SetFloat("Volume", m_EnvironmentVolume);

        if (language > -1)
            Localization.instance.ChangeLocalization((SystemLanguage)language);

        // Saved bindings are written straight into KB's dictionary, skipping BindKey's duplicate
        // check. Actions with no saved binding keep their defaults.
        foreach (var pair in keys)
            KB.keys[pair.Key] = pair.Value;

        var quality = SaveLoadManager.UserSettings.GetValue("quality", -1);
        if (quality != -1)
            QualitySettings.SetQualityLevel(quality);
        QualityManager.EnableVSync(SaveLoadManager.UserSettings.GetValue("vsync", false));
    }

    public void Save()
    {
        StartCoroutine(SaveLoadManager.Save());
        // Each autosave indicator animator gets the play trigger when the save starts.
        m_AutoSaveAnimations.Modify(a => a.SetTrigger("play"));
    }

    public void NewGame()
    {
        // VERSION is static and GetMeta writes it into each save's meta, so a new game stamps the
        // newest version.
        SaveLoadData.VERSION = SaveLoadData.LAST_VERSION;
        LoadSceneAsync(ChapterSettings.SceneTypes.Cutscene);
    }

    public void LoadSceneAsync(ChapterSettings.SceneTypes sceneType, Action callback = null)
    {
        StartCoroutine(LoadScene(sceneType, callback));
    }

    public void LoadSceneAsync(string sceneName)
    {
        StartCoroutine(LoadScene(sceneName));

    }

    private IEnumerator LoadScene(ChapterSettings.SceneTypes sceneType, Action callback)
    {
        ShowLoadScreen();
        var res = ChaptersSettings.instance.CurrentSettings.LoadSceneAsync(sceneType);
        while (!res.isDone)
        {
            LoadScreen.SetProgress(res.progress);
            // The coroutine resumes on the next frame, so progress updates once per frame until
            // loading is done.
            yield return new YieldInstruction();
        }
        // The callback runs after the scene has loaded, while the loading screen is still shown
        // and the audio is still muted.
        if (callback != null)
            callback();

        HideLoadScreen();
    }

    private IEnumerator LoadScene(string sceneName)
    {
        ShowLoadScreen();
        var res = SceneManager.LoadSceneAsync(sceneName);
        while (!res.isDone)
        {
            LoadScreen.SetProgress(res.progress);
            yield return new YieldInstruction();
        }
        HideLoadScreen();
    }

    public void LoadAutoSave()
    {
        ShowLoadScreen();
        // The screen is shown here. The first lambda forwards load progress, and the second hides
        // the screen and restores the volumes.
        StartCoroutine(SaveLoadManager.LoadAsyncAutosave(op => LoadScreen.SetProgress(op.progress), () => HideLoadScreen()));
    }

    public void Load(SaveLoadData meta)
    {
        ShowLoadScreen();
        StartCoroutine(SaveLoadManager.LoadAsync(meta, op => LoadScreen.SetProgress(op.progress), () => HideLoadScreen()));
    }

    private void ShowLoadScreen()
    {
        // Live mixer levels overwrite the stored fields, so HideLoadScreen restores the volumes as
        // they were just before loading, not the ones read from settings.
        MusicMixer.GetFloat("Volume", out m_MusicVolume);
        SoundMixer.GetFloat("Volume", out m_SoundVolume);
        EnvironmentMixer.GetFloat("Volume", out m_EnvironmentVolume);
        MusicMixer.SetFloat("Volume", -80f);
        SoundMixer.SetFloat("Volume", -80f);
        EnvironmentMixer.SetFloat("Volume", -80f);

        LoadScreen.gameObject.SetActive(true);
    }

    private void HideLoadScreen()
    {
        MusicMixer.SetFloat("Volume", m_MusicVolume);
        SoundMixer.SetFloat("Volume", m_SoundVolume);
        EnvironmentMixer.SetFloat("Volume", m_EnvironmentVolume);
        
        LoadScreen.gameObject.SetActive(false);
    }
}
