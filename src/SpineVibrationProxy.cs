/*
 * Vibrates the gamepad for m_Duration whenever the Spine animation on the same object fires an
 * event named "vibration"; the handler is attached to the animation state in Start.
 */
using UnityEngine;
using Spine;

[RequireComponent(typeof(SkeletonAnimation))]
[RequireComponent(typeof(GamepadVibration))]
public class SpineVibrationProxy : MonoBehaviour
{
    private const string EVENT_NAME = "vibration";
    
    private GamepadVibration m_Vibro;

    [SerializeField]
    private float m_Duration = 0.3f;

    void Start()
    {
        m_Vibro = GetComponent<GamepadVibration>();
        GetComponent<SkeletonAnimation>().state.Event += OnEvent;
    }

    void OnEvent(Spine.AnimationState state, int idx, Spine.Event e)
    {
        if (EVENT_NAME.Equals(e.Data.Name))
            {
                m_Vibro.VibrateDuration(m_Duration);
            }
        }
    
}
