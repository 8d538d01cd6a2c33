/*
 * Plays a list of vibration steps each time the object is enabled, and stops vibration when it is
 * disabled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


[RequireComponent(typeof(GamepadVibration))]
public class VibrateOnEnable : MonoBehaviour {

    [Serializable]
    private struct VibrateSettings
    {
        public float Intensity;
        public float Duration;
    }

    private GamepadVibration m_Vibrate;

    [SerializeField]
    private List<VibrateSettings> m_Settings = new List<VibrateSettings>();

    private int m_Current = 0;

    void Awake()
    {
        m_Vibrate = GetComponent<GamepadVibration>();
    }

    void OnEnable()
    {
        // Resets to the first step so that every enable replays the whole list.
        m_Current = 0;
        StartCoroutine(Vibrate());
    }

    void OnDisable()
    {
        m_Vibrate.StopVibration();
    }



    /// <summary>
    /// Holds each step's intensity for its duration, in order, then stops; an empty list stops at
    /// once. Example: (0.5, 0.2) then (1, 0.1) gives 0.5 for 0.2 s, then 1 for 0.1 s.
    /// WaitForSeconds uses scaled time.
    /// </summary>
    private IEnumerator Vibrate()
    {
        while (m_Current < m_Settings.Count)
        {
            var set = m_Settings[m_Current];
            m_Vibrate.VibrateIntensity(set.Intensity);

            yield return new WaitForSeconds(set.Duration);

            m_Current++;
        }

        m_Vibrate.StopVibration();
    }
}
