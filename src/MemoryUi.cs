/*
 * Debug-build memory overlay: draws total allocated memory in whole megabytes as red text near the
 * top left. Pressing M forces a full garbage collection.
 */
using UnityEngine;

using UnityEngine.Profiling;

using System;


public class MemoryUi : MonoBehaviour {
    const int MB = 1024 * 1024;

    void OnGUI() {
        if (Debug.isDebugBuild) {
            string text = getAvailableRAM();
            GUIStyle style = new GUIStyle(GUI.skin.label);
            style.normal.textColor = Color.red;
            Vector2 size = GUI.skin.label.CalcSize(new GUIContent(text));
            Rect r = new Rect(new Vector2(0, 20), size);
            GUI.Label(r, text, style);
        }
    }

    void Update() {
        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.M)) {
            // The second collection reclaims objects that were only released once their finalizers
            // ran.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }

    static string getAvailableRAM() {
        // Integer division drops the remainder: 1.5 MB shows as 1MB.
        return (Profiler.GetTotalAllocatedMemory()/MB) + "MB";
    }
}
