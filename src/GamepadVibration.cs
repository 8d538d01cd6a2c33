/*
 * Wraps rumble calls on InControl's active device so UI events or scripts can trigger them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InControl;

public class GamepadVibration : MonoBehaviour
{
    [SerializeField] float m_Intensity = 1.0f;

    public void Vibrate()
    {
        InputManager.ActiveDevice.Vibrate(m_Intensity);
    }

    public void VibrateIntensity(float intensity)
    {
        InputManager.ActiveDevice.Vibrate(intensity);
    }

    public void VibrateDuration(float seconds)
    {
        StartCoroutine(VibrateCoroutine(seconds));
    }

    public void StopVibration()
    {
        InputManager.ActiveDevice.StopVibration();
    }

    void OnDestroy()
    {
        StopVibration();
    }

    /// <summary>
    /// Vibrates at m_Intensity for the given seconds of scaled time, then stops; OnDestroy also
    /// stops any rumble still running.
    /// </summary>
    IEnumerator VibrateCoroutine(float seconds)
    {
        Vibrate();
        yield return new WaitForSeconds(seconds);
        StopVibration();
    }
}
