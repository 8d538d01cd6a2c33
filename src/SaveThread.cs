/*
 * Background writer for save tasks. AddTask queues a task under a lock and wakes the worker, which
 * moves all pending tasks into a private queue. For each task it writes a BinaryFormatter metadata
 * .bin plus a JSON data file and copies both to cloud storage when available. Once nothing is
 * pending it reports SaveComplete and sleeps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using System.IO;
using System.Linq;
using FullSerializer;
using System.Runtime.Serialization.Formatters.Binary;


public class SaveThread
{
    private ICloudSavesController m_CloudController;
    private Queue<SaveTask> m_Tasks = new Queue<SaveTask>();
    /// <summary>
    /// Touched only by the worker thread, so it needs no lock.
    /// </summary>
    private Queue<SaveTask> m_SavedTasks = new Queue<SaveTask>();
    private fsSerializer m_Serializer = new fsSerializer();
    private Thread m_Thread;

    public struct SaveTask
    {
        public string SavePath;
        public string SaveName;
        public Dictionary<string, Queue<object>> Objects;
        public byte[] Screenshot;
        public int Mode;
    }

    public SaveThread()
    {
        // Idle, the thread holds no exit of the player; while it has saves to write, it is a foreground thread (AddTask).
        m_Thread = new Thread(ThreadBody);
        m_Thread.IsBackground = true;
        m_Thread.Start();

        // Captured once; when it is null, saves stay local only.
        m_CloudController = ServicesController.GetCloudSavesController();
    }

    public void AddTask(SaveTask task)
    {
        lock (m_Tasks)
        {
            m_Tasks.Enqueue(task);
            m_Thread.IsBackground = false;
            Monitor.Pulse(m_Tasks);
        }
    }

    void ThreadBody()
    {
        while (true)
        {
            lock (m_Tasks)
            {
                int count = m_Tasks.Count;
                // Tasks are moved out under the lock and written outside it, so AddTask never
                // waits on disk writes.
                for (int i = 0; i != count; ++i)
                {
                    m_SavedTasks.Enqueue(m_Tasks.Dequeue());
                }
            }

            while (m_SavedTasks.Count > 0)
            {
                try
                {
                    // A failing task is logged and the loop carries on with the rest.
                    RunTask(m_SavedTasks.Dequeue());
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }

            lock (m_Tasks)
            {
                // Checking the count and waiting under the same lock as AddTask means a task
                // queued during writing is never missed: the loop runs again instead of waiting.
                if (m_Tasks.Count == 0)
                {
                    SaveLoadManager.SaveComplete();
                    m_Thread.IsBackground = true;
                    Monitor.Wait(m_Tasks);
                }
            }
        }
    }

    void RunTask(SaveTask task)
    {
        string path = Path.GetDirectoryName(task.SavePath);

        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);

        // An existing save in the current chapter with the same name and mode is overwritten in
        // place; for example, a second save of the same quest in mode 0 rewrites that save's .bin
        // and data file instead of adding new ones.
        var save = SaveLoadManager.GetSaves().FirstOrDefault(s => s.name == task.SaveName && s.mode == task.Mode);

        var savePath = save == null ? task.SavePath + ".bin" : save.path;
        var saveFile = save == null ? task.SavePath + ".data" : save.file;

        var data = new SaveLoadData(task.SaveName, saveFile, task.Screenshot, task.Mode, BalanceSingleton<ChaptersSettings>.instance.CurrentChapter);

        fsData _serializeData;
        // AssertSuccess throws on a serialization failure, before any file is written.
        m_Serializer.TrySerialize(task.Objects, out _serializeData).AssertSuccess();

        BinaryFormatter bf = new BinaryFormatter();
        using (FileStream fileBin = File.Create(savePath))
            bf.Serialize(fileBin, data.GetMeta());

        using (StreamWriter file = new StreamWriter(saveFile))
            fsJsonPrinter.CompressedJson(_serializeData, file);

        if(m_CloudController != null)
        {
            // Cloud names are the parent folder plus the file name, for example Saves/abc.bin,
            // which CheckCloudSaves resolves against the personal folder.
            string _directoryName = Path.GetFileName(Path.GetDirectoryName(task.SavePath));
            string _fileBin = Path.GetFileName(savePath);
            string _fileJson = Path.GetFileName(saveFile);

            m_CloudController.WriteFile(Path.Combine(_directoryName, _fileBin), File.ReadAllBytes(savePath));
            m_CloudController.WriteFile(Path.Combine(_directoryName, _fileJson), File.ReadAllBytes(saveFile));
        }
    }
}
