/*
 * Keeps the camera's image effects and vSync in step with Unity's quality level, which it polls
 * every frame. Debug builds can also raise the level with Ctrl+Q or lower it with Shift+Q.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class QualityManager : MonoBehaviour
{
    public static bool vSync { get; private set; }

    /// <summary>
    /// Starts at -1, which no quality level equals, so the first Update always applies the effects.
    /// </summary>
    private int m_Current = -1;

    private void Awake()
    { }

    private void Start()
    {
        GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
    }

    private void Update()
    {
        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.Q))
        {
            if (Input.GetKey(KeyCode.LeftControl))
                QualitySettings.IncreaseLevel();
            else if (Input.GetKey(KeyCode.LeftShift))
                QualitySettings.DecreaseLevel();
        }

        var newLevel = QualitySettings.GetQualityLevel();
        if (m_Current != newLevel)
        {
            // Switching quality level can change vSyncCount, so the stored vSync choice is applied
            // again.
            UpdateVSync();

            // Higher levels turn on more effects. Level 2 enables antialiasing and vignette only,
            // and level 3 enables all five. Level 4 drops obscurance and bloom, which need exactly
            // 3.
            GetComponent<Antialiasing>().enabled = newLevel > 0;
            GetComponent<VignetteAndChromaticAberration>().enabled = newLevel > 1;
            GetComponent<ScreenSpaceAmbientOcclusion>().enabled = newLevel > 2;
            GetComponent<ScreenSpaceAmbientObscurance>().enabled = newLevel == 3;
            GetComponent<Bloom>().enabled = newLevel == 3;

            m_Current = newLevel;
        }
	}

    public static void EnableVSync(bool enable)
    {
        vSync = enable;
        UpdateVSync();
    }

    private static void UpdateVSync()
    {
        QualitySettings.vSyncCount = vSync ? 1 : 0;
    }
}
