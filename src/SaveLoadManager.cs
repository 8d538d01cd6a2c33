/*
 * Saves and restores game state through handler objects found in loaded scenes. Save collects each
 * handler's queued values, plus those of its SaveLoadComponents under a prefixed key, and grabs a
 * screenshot. It then hands everything to a SaveThread that writes in the background and calls
 * SaveComplete. GetSaves first pulls cloud copies into the Saves folder, then reads the .bin
 * metadata files. LoadAsync loads the game scene and feeds each handler its queue by HandlerID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using AssetBundles;
using FullSerializer;
using System.Runtime.Serialization.Formatters.Binary;

public static class SaveLoadManager
{
    private static string m_PersonalPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/" + Application.companyName + "/" + Application.productName;

    private static string m_Path = m_PersonalPath + "/Saves/";
    private static string m_PathOld = m_PersonalPath + "/OldSaves/";
    private static string m_GameSettingsFile = m_PersonalPath + "/GameSettings.ini";

    /// <summary>
    /// Built during static initialization, which starts the writer thread the first time the class
    /// is touched.
    /// </summary>
    private static SaveThread m_SaveThread = new SaveThread();

    enum SaveStates
    {
        NotStarted,
        InProgress,
        Finished
    }

    private static SaveStates m_SaveState = SaveStates.NotStarted;

    private static readonly int m_TextureWidth = 512;
    private static readonly string m_ComponentsPrefix = "Components";

    public static class UserSettings
    {
        public static void SetValue<T>(string name, T value)
        {
            gameSettings[name] = value;
        }

        /// <summary>
        /// The stored object is cast directly, so asking for a different type than was stored
        /// throws InvalidCastException; a missing name returns defaultValue.
        /// </summary>
        public static T GetValue<T>(string name, T defaultValue = default(T))
        {
            object value;
            if (gameSettings.TryGetValue(name, out value))
                return (T)value;

            return defaultValue;
        }

        public static void Save()
        {
            // Creating the Saves folder also creates its parent folder, where GameSettings.ini is
            // written.
            if (!Directory.Exists(m_Path))
                Directory.CreateDirectory(m_Path);

            using (StreamWriter saveGame = new StreamWriter(m_GameSettingsFile))
            {
                fsData data;
                var serializer = new fsSerializer();
                serializer.TrySerialize(gameSettings, out data);

                fsJsonPrinter.CompressedJson(data, saveGame);
            }
        }

        public static void Load()
        {
            if (File.Exists(m_GameSettingsFile))
            {
                using (StreamReader saveGame = new StreamReader(m_GameSettingsFile))
                {
                    fsData data = fsJsonParser.Parse(saveGame.ReadToEnd());

                    var serializer = new fsSerializer();
                    serializer.TryDeserialize(data, ref gameSettings);
                }
            }
        }

        private static Dictionary<string, object> gameSettings = new Dictionary<string, object>();
    }

    public static string GetUID(this GameObject _object)
    {
        // Throws if the object has no UniqueId component; the UID string is the key that a
        // handler's data is stored under.
        return _object.GetComponent<UniqueId>().UID;
    }

    public static void Handle(this SaveLoadHandler handler)
    {
    }

    private static IEnumerable<SaveLoadHandler> GetHandlers()
    {
        EndGameController _end = UnityEngine.Object.FindObjectOfType<EndGameController>();
        if (!_end)
            Debug.LogError("EndGameController not found!");

        // FindObjectsOfTypeAll also returns inactive objects and prefab assets; requiring a scene
        // with root objects keeps only instances in loaded scenes. The EndGameController is
        // appended explicitly, and Distinct drops it when the search already found it.
        return Resources.FindObjectsOfTypeAll<MonoBehaviour>().Where(b => b is SaveLoadHandler && b.gameObject.scene.rootCount > 0).Select(b => b as SaveLoadHandler).Append(_end).Distinct();
    }

    public static IEnumerator Save()
    {
        m_SaveState = SaveStates.InProgress;

        var values = new Dictionary<string, Queue<object>>();
        var handlers = GetHandlers().ToList();

        foreach (var h in handlers)
        {
            var data = new Queue<object>();
            h.OnSave(data);

            if (h is MonoBehaviour)
            {
                var components = (h as MonoBehaviour).GetComponent<SaveLoadComponents>();
                if (components)
                {
                    var componentsData = new Queue<object>();
                    components.OnSave(componentsData);
                    // A handler with UID abc also produces an entry under Componentsabc for its
                    // components.
                    values.Add(m_ComponentsPrefix + h.HandlerID(), componentsData);
                }
            }

            // When two handlers share an ID, the error names the first one with that ID, and the
            // later handler's own data is not saved.
            if (values.ContainsKey(h.HandlerID()))
                Debug.LogError("Handler " + Misc.GetFullName(handlers.FirstOrDefault(hh => hh.HandlerID() == h.HandlerID()) as MonoBehaviour) + " and handler " + Misc.GetFullName(h as MonoBehaviour) + " has the same UID");
            else
                values.Add(h.HandlerID(), data);
        }

        byte[] bytes = null;
        // Waiting for the end of the frame lets ReadPixels copy the fully rendered screen.
        yield return new WaitForEndOfFrame();

        var width = Screen.width;
        var height = Screen.height;
        var tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        bytes = tex.ScaleToSize(m_TextureWidth).EncodeToJPG();
        UnityEngine.Object.Destroy(tex);

        // SavePath is the Saves folder plus a fresh GUID with no extension; RunTask adds the .bin
        // and .data endings or reuses an existing save's files.
        var task = new SaveThread.SaveTask
        {
            SavePath = m_Path + Guid.NewGuid(),
            SaveName = QuestManager.ActiveQuest,
            Objects = values,
            Screenshot = bytes,
            Mode = BalanceSingleton<GameSettings>.instance.CURRENT_MODE
        };

        // Writing happens on the background thread, so the coroutine ends before the files exist;
        // poll IsSaveFinished to learn when they do.
        m_SaveThread.AddTask(task);

        yield return null;
    }

    public static void SaveComplete()
    {
        m_SaveState = SaveStates.Finished;
    }

    /// <summary>
    /// Returns true only once per completion: reading Finished resets the state to NotStarted, so a
    /// second call returns false until the next save completes.
    /// </summary>
    public static bool IsSaveFinished()
    {
        if (m_SaveState == SaveStates.Finished)
        {
            m_SaveState = SaveStates.NotStarted;
            return true;
        }
        return false;
    }

    public static SaveLoadData[] GetSaves()
    {
        return GetSaves(BalanceSingleton<ChaptersSettings>.instance.CurrentChapter);
    }

    public static SaveLoadData[] GetSaves(ChaptersSettings.Chapters chapter)
    {
        return GetSavesData().Where(data => data.chapter == chapter).ToArray();
    }

    static bool s_CloudSavesChecked = false;

    /// <summary>
    /// Runs at most once per session; the flag is set even when no cloud controller exists.
    /// </summary>
    static void CheckCloudSaves()
    {
        if (s_CloudSavesChecked)
            return;

        if (ServicesController.IsCloudSavesController())
        {
            if (!System.IO.Directory.Exists(m_Path))
                System.IO.Directory.CreateDirectory(m_Path);

            ICloudSavesController _cloudController = ServicesController.GetCloudSavesController();
            IEnumerable<string> _files = _cloudController.ListFiles();

            foreach (var file in _files)
            {
                // Cloud names carry the folder, for example Saves/abc.bin, so combining them with
                // the personal path gives the local location.
                string _path = System.IO.Path.Combine(m_PersonalPath, file);
                // Names that resolve outside the Saves folder, such as ones containing .., are
                // skipped instead of written.
                if (!IsInsideFolder(_path, m_Path))
                {
                    Debug.LogError("Cloud save file " + file + " is outside of the saves folder.");
                    continue;
                }

                byte[] _bytes = _cloudController.ReadFile(file);

                if (_bytes != null)
                {
                    System.IO.File.WriteAllBytes(_path, _bytes);
                }
            }
        }

        s_CloudSavesChecked = true;
    }

    private static bool IsInsideFolder(string path, string folder)
    {
        string _full = Path.GetFullPath(path);
        // Ending the base with a separator stops a sibling such as Saves2 from matching Saves; the
        // comparison is ordinal and so case-sensitive.
        string _base = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return _full.StartsWith(_base, StringComparison.Ordinal);
    }

    private static IEnumerable<SaveLoadData> GetSavesData()
    {
        Debug.Log("Get Saves Data from: " + m_Path);

        CheckCloudSaves();

        var saves = new List<SaveLoadData>();

        if (Directory.Exists(m_Path))
        {
            // Each .bin file is parsed into metadata; files that fail validation are left out of
            // the list.
            Directory.GetFiles(m_Path, "*.bin").Modify(f =>
            {
                var _data = new SaveLoadData(f);
                if (_data.Valid)
                    saves.Add(_data);
            });

            var files = Directory.GetFiles(m_Path).Where(f =>
            {
                // Keeps .save and .jpg files that no valid save points to as its path or data
                // file.
                return (f.EndsWith(".save") || f.EndsWith(".jpg")) && saves.FirstOrDefault(d => d.path == f || d.file == f) == null;
            }).ToArray();

            if (files.Length > 0)
            {
                if (!Directory.Exists(m_PathOld))
                    Directory.CreateDirectory(m_PathOld);

                files.Modify(f =>
                {
                    string fileNew = m_PathOld + Path.GetFileName(f);
                    // Files are moved into OldSaves rather than deleted, and an existing file of
                    // the same name there leaves the original in place.
                    if (File.Exists(f) && !File.Exists(fileNew))
                        File.Move(f, fileNew);
                });
            }
        }

        return saves.OrderByDescending(d => d.dateTime.FromUtcBinary());
    }

    public static IEnumerator LoadAsyncAutosave(System.Action<AsyncSceneLoadOperation> progressCallback = null, System.Action finishCallback = null)
    {
        // Index 0 is the newest save of the current chapter; with no saves this throws
        // IndexOutOfRangeException.
        return LoadAsync(GetSaves()[0], progressCallback, finishCallback);
    }

    public static IEnumerator LoadAsync(SaveLoadData meta, System.Action<AsyncSceneLoadOperation> progressCallback = null, System.Action finishCallback = null)
    {
        if (!File.Exists(meta.file))
        {
            if (finishCallback != null) finishCallback();
            yield break;
        }

        // Version and mode are set before the scene loads, so anything in the loaded scene that
        // reads them sees the save's values.
        SaveLoadData.VERSION = meta.version;

        BalanceSingleton<GameSettings>.instance.CURRENT_MODE = meta.mode;

        var res = BalanceSingleton<ChaptersSettings>.instance.CurrentSettings.LoadSceneAsync(ChapterSettings.SceneTypes.Game);
        while (!res.isDone)
        {
            if (progressCallback != null)
                progressCallback(res);

            yield return new YieldInstruction();
        }

        var values = new Dictionary<string, Queue<object>>();

        var file = new StreamReader(meta.file);
        fsData data = fsJsonParser.Parse(file.ReadToEnd());

        fsSerializer serializer = new fsSerializer();
        serializer.TryDeserialize(data, ref values);

        file.Close();

        var handlers = GetHandlers();

        foreach (var h in handlers)
        {
            if (values.ContainsKey(h.HandlerID()))
            {
                // A handler's own queue is applied before its components' queue; each side reads
                // only what its OnSave wrote.
                h.OnLoad(values[h.HandlerID()]);
                if (h is MonoBehaviour)
                {
                    var components = (h as MonoBehaviour).GetComponent<SaveLoadComponents>();
                    var componentsId = m_ComponentsPrefix + h.HandlerID();

                    if (components && values.ContainsKey(componentsId))
                    {
                        components.OnLoad(values[componentsId]);
                    }
                }
            }
            else
            {
                // A handler with no stored entry keeps its scene state, and its components are not
                // loaded either.
                Debug.LogError("Handler " + h + " have no save.");
            }
        }

        if (finishCallback != null) finishCallback();

        yield break;
    }
}
