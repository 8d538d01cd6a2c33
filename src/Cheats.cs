/*
 * Debug helpers that toggle fog of war, basement locking and music, and that add items, money and
 * state points. The class also measures frame rate over fixed unscaled-time windows and draws the
 * result at the top left of the screen each GUI pass.
 */
using System.Linq;
using UnityEngine;

public class Cheats : BehaviourSingleton<Cheats> {
    public GameObject Music;

    float m_FpsTimer;
    float m_FpsMeasureFrames;
    float m_DeltaTime;
    float m_Fps;
    /// <summary>
    /// The length in unscaled seconds of one frame-rate sample. Start and OnEnable restart the
    /// window with this value.
    /// </summary>
    public float m_FpsMeasureInterval = .5f;


    void Start() {
        m_FpsTimer = m_FpsMeasureInterval;
    }

    public void RestartScene() {
      
    }
    public void PoliceSearch() {

    }

    /// <summary>
    /// Enables each DarkZoneGameplay before calling Show and calls Hide before disabling it, so the
    /// component is enabled during both calls.
    /// </summary>
    public void OnFogWar(bool check) {
        var gameplaysAll = FindObjectsOfType<DarkZoneGameplay>();
        foreach (var one in gameplaysAll) {
            if (check) {
                one.enabled = true;
                one.Show();
            } else {
                one.Hide();
                one.enabled = false;
            }
        }  
    }

    public void OnBasementLock(bool _check) {
        if (_check) {
            RTSCameraController.instance.BasementLock();
        } else {
            RTSCameraController.instance.BasementUnlock();
        }
    }

    public void OnMusic( bool _value ){
        Music.SetActive (_value);
    }

    public void AddBomb() {
        BehaviourSingleton<Player>.instance.inventory.Add(InventoryItemBase.FindItem("bomb"));

        // FirstOrDefault yields null when no loaded furniture item has the name, and that null is
        // then passed to Add.
        BehaviourSingleton<Player>.instance.inventory.Add(Resources.FindObjectsOfTypeAll<InventoryItemFurniture>().FirstOrDefault(i => { return i.name.Equals("picture"); }));
        BehaviourSingleton<Player>.instance.inventory.Add(Resources.FindObjectsOfTypeAll<InventoryItemFurniture>().FirstOrDefault(i => { return i.name.Equals("piano"); }));
    }

    public void AddMoney() {
        BehaviourSingleton<Funds>.instance.AddMoney(3000);
    }

    public void AddStatePoints() {
        BehaviourSingleton<Funds>.instance.AddStatePoints(100);
    }

    public void DeductionStatePoints() {
    }

    void Update()
    {
        if (m_FpsTimer != 0) {
            // Clamping by the remaining time makes the timer land exactly on zero, so the equality
            // test below can fire. The accumulated time still takes the full frame delta.
            m_FpsTimer -= Mathf.Min(Time.unscaledDeltaTime, m_FpsTimer);
            m_DeltaTime += Time.unscaledDeltaTime;
            ++m_FpsMeasureFrames;
        }

        if (m_FpsTimer == 0) {
            // Divides frames by the time they covered. For example, 30 frames over 0.5 seconds
            // gives 60 fps. Resetting the counters afterwards starts the next window.
            m_Fps = m_FpsMeasureFrames / m_DeltaTime;
               
            m_DeltaTime = 0;
            m_FpsMeasureFrames = 0;
            m_FpsTimer = m_FpsMeasureInterval;
        }

        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.I)) {
            Misc.Modify(Resources.FindObjectsOfTypeAll<InventoryItemBase>(), (it) => {
                BehaviourSingleton<Player>.instance.inventory.Add(it);
            });
        }
    }

    void OnEnable() {
        m_FpsTimer = m_FpsMeasureInterval;
    }

    void OnGUI() {
        int w = Screen.width, h = Screen.height;

        GUIStyle  style  = new GUIStyle();

        // The label height and font size are 2% of the screen height, using integer division. A
        // screen 1080 pixels high gives 21.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;

        // Frame time in milliseconds. For example, 60 fps gives about 16.7 ms. The label turns red
        // below 10 fps and yellow below 30 fps.
        float    msec = 1000 / m_Fps;

        if(m_Fps<10) style.normal.textColor = Color.red;
        else if(m_Fps<30) style.normal.textColor = Color.yellow;
        else style.normal.textColor = Color.white;

        string   text = string.Format("{0:0.} fps {1:0.0} ms", m_Fps, msec);

        GUI.Label(rect, text , style);
    }
}
