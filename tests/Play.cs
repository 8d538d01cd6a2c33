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

    protected Play()
    {
        if (Directory.Exists(Home)) Directory.Delete(Home, true);
        // What a new process would start with: no settings read yet, the default keys.
        typeof(SaveLoadManager.UserSettings).GetField("gameSettings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Dictionary<string, object>());
        typeof(KB).TypeInitializer.Invoke(null, null);
        Debug.Output = null;
        Debug.Messages.Clear();
        Host.Boot(Home);
    }

    public void Dispose() => UnityEngine.EngineLoop.Reset();

    protected string Run(params string[] lines) => string.Concat(lines.Select(Host.Run));
    protected static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    protected static string[] Errors => Debug.Messages.Where(m => m.type == LogType.Error || m.type == LogType.Exception).Select(m => m.message).ToArray();
}
