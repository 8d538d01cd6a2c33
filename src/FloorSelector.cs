/*
 * Shows a gamepad-only floor picker pinned over the player's screen position. Show opens it with
 * the player's floor selected. Update moves the selection one button per stick push, to the
 * nearest button above or below. Action1 sends the player to the chosen floor and Action2 keeps
 * the current one; both then call Hide. Hide clears the selection and deactivates the container,
 * and any mouse input hides the picker.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using InControl;
using UnityEngine.SceneManagement;


public class FloorSelector : BehaviourSingleton<FloorSelector>
{
    /// <summary>
    /// When set, Show does nothing.
    /// </summary>
    public bool Lock = false;

    [SerializeField] private Button[] m_Buttons;
    [SerializeField] private Image[] m_Images;
    [SerializeField] private GameObject m_Container;

    public bool Shown { get; private set; }

    private int m_CurrentFloor = -1;
    /// <summary>
    /// True once a stick push has been used. Navigation is ignored until the stick returns to zero,
    /// so one push moves one step.
    /// </summary>
    private bool m_MoveY = true;


    private void Awake()
    {
        Shown = false;
    }

    private void Update()
    {
        if (InputService.IsMouse())
            Hide(false);

        if (!Shown)
            return;

        // Re-pinned every frame so the picker follows the player as the camera or the player
        // moves.
        var pos = Camera.main.WorldToScreenPoint(Player.instance.transform.position);
        m_Container.transform.position = new Vector3(pos.x, pos.y, 0);

        if (!m_MoveY && InputService.action.LeftStickY)
        {
            var up = InputService.action.LeftStickY > 0.5f;
            var down = InputService.action.LeftStickY < -0.5f;
            if (!up && !down)
                return;

            var newFloor = -1;
            var mindist = float.MaxValue;

            if (m_CurrentFloor == -1)
                Select(Player.instance.GetFloorNumber());

            // Picks the nearest button by local y in the pushed direction. For example, with the
            // current button at y 100, others at 200 and 300, and the stick up, the dists are -100
            // and -200, so the button at 200 wins.
            for (int i = 0; i < m_Buttons.Length; i++)
            {
                if (m_CurrentFloor != -1 && m_CurrentFloor != i)
                {
                    var dist = m_Buttons[m_CurrentFloor].transform.localPosition.y - m_Buttons[i].transform.localPosition.y;
                    if (up && dist > 0) continue;
                    if (down && dist < 0) continue;

                    if (Math.Abs(mindist) > Math.Abs(dist))
                    {
                        newFloor = i;
                        mindist = Math.Abs(dist);
                    }
                }
            }

            if (newFloor != -1 && newFloor != m_CurrentFloor)
            {
                Select(newFloor);
                m_MoveY = true;
            }
            return;
        }

        if (InputService.action.Action1.WasPressed)
        {
            Player.instance.MoveToFloor(m_CurrentFloor);
            Hide(false);
            return;
        }

        if(InputService.action.Action2.WasPressed)
        {
            Player.instance.MoveToFloor(Player.instance.GetFloorNumber());
            Hide(false);
            return;
        }

        if (m_MoveY && InputService.action.LeftStickY == 0)
            m_MoveY = false;
    }

    public void Show()
    {
        if (InputService.IsMouse() || Lock)
            return;

        m_Container.SetActive(true);

        var pos = Camera.main.WorldToScreenPoint(Player.instance.transform.position);
        m_Container.transform.position = new Vector3(pos.x, pos.y, 0);

        foreach (var img in m_Images)
            img.gameObject.SetActive(false);

        if(m_CurrentFloor == -1)
        {
            Select(Player.instance.GetFloorNumber());
            m_Images[Player.instance.GetFloorNumber()].gameObject.SetActive(true);
        }

        // Set so that a stick already held when the picker opens does not move the selection at
        // once.
        m_MoveY = true;
        Shown = true;
    }

    public void Hide(bool changeFloor = false)
    {
        if (InputService.IsMouse() && !Shown)
            return;

        if (changeFloor)
        {
            if (Player.instance.GetFloorNumber() != m_CurrentFloor)
                Player.instance.MoveToFloor(m_CurrentFloor);
        }

        m_CurrentFloor = -1;
        EventSystem.current.SetSelectedGameObject(null);
        m_Container.SetActive(false);

        // Shown is reset one frame later through Misc.NextFrame, so it stays true for the rest of
        // the current frame.
        Misc.NextFrame(this, () => Shown = false);
    }

    private void Select(int id)
    {
        m_CurrentFloor = id;
        m_Buttons[id].Select();
    }
}
