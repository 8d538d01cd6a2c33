/*
 * Counts a stored number of seconds down by game time each frame and shows what is left as
 * two-digit hours and minutes. Saving and loading keep the active flag and the remaining seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BombTimer : MonoBehaviour, SaveLoadHandler {
    public Text Hours;
    public Text Minutes;

    float m_Counter;

    readonly GameTime m_TimeCounter = new GameTime();

    /// <summary>
    /// Starts the countdown in whole hours. For example, a value of 2 gives 7200 seconds. The
    /// write-only setter does not touch the labels; Update refreshes them on the next frame.
    /// </summary>
    public int GameTimeHours {
        set {
            m_TimeCounter.seconds = value * 3600;
            m_Counter = m_TimeCounter.seconds;
        }
    }

    void Update () {
        if (m_Counter > 0) {
            m_Counter -= BehaviourSingleton<TimeManager>.instance.gameTimeDelta;
            // The float counter keeps fractions of a second between frames. Only its truncated
            // whole seconds are handed to m_TimeCounter to format, so 59.9 seconds shows as 00:00.
            m_TimeCounter.seconds = (int)m_Counter;
            Hours.text = string.Format ("{0:00}", m_TimeCounter.hours);
            Minutes.text = string.Format ("{0:00}", m_TimeCounter.minutes);
        } else {
            Hours.text = "00";
            Minutes.text = "00";
        }
    }

    #region SaveLoadHandler implementation
    /// <summary>
    /// The order of values here must match the order in which OnLoad dequeues them: the active flag
    /// first, then the counter.
    /// </summary>
    void SaveLoadHandler.OnSave (Queue<object> data) {
        data.Enqueue(gameObject.activeSelf);
        data.Enqueue(m_Counter);
    }

    void SaveLoadHandler.OnLoad (Queue<object> data) {
        gameObject.SetActive((bool)data.Dequeue());
        m_Counter = (float)data.Dequeue();
    }

    string SaveLoadHandler.HandlerID() {
        return SaveLoadManager.GetUID(gameObject);
    }
    #endregion
}
