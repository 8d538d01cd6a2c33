/*
 * Shows the navigation arrows while the left trigger is held and no GUI is active, placing them at
 * the screen position of a point offset (1, 1, 0) from the player; releasing the trigger hides
 * them.
 */
using Controller;
using UnityEngine;

public class NavigationArrows : MonoBehaviour
{
    public GameObject m_Arrows;

    private bool m_Shown;
    private Vector3 m_Delta;

    void Start()
    {
        m_Delta = new Vector3(1f, 1f, 0);
    }

    void Update()
    {
        if (InputService.action.LeftTrigger && !GuiManager.instance.IsActivated())
        {
            m_Arrows.SetActive(true);
            var screenPos = Camera.main.WorldToScreenPoint(Player.instance.transform.position + m_Delta);
            m_Arrows.transform.position = new Vector3(screenPos.x, screenPos.y, 0);
        }
        else if (InputService.action.LeftTrigger.WasReleased)
        {
            m_Arrows.SetActive(false);

        }
    }
}
