/*
 * Keeps one persistent component that, on Start, calls the native executeAPI function of the
 * plugin library with the game ID string, logging an error if the call throws.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class DmmController : MonoBehaviour, IServiceController
{
    [DllImport("plugin", EntryPoint = "executeAPI", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    private static extern void DRM(string a);

    public static DmmController Instance { get { return s_instance ?? new GameObject("DmmController").AddComponent<DmmController>(); } }

    static DmmController s_instance = null;

    const string GAME_ID = "YOUR_DMM_GAME_ID";


    void Start()
    {
        // A second instance destroys its own GameObject, so only the first instance makes the
        // native call.
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        
        s_instance = this;

        DontDestroyOnLoad(gameObject);

        try
        {
            DRM(GAME_ID);
        }
        catch (Exception)
        {
            Debug.LogError("DMM not initializated!");
        }
    }
}
