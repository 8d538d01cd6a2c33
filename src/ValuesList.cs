/*
 * Carousel selector over a list of GameObjects in which only the current one is active. The
 * Previous and Next buttons, or gamepad left and right while this list's GamepadSelectable has
 * focus, move the index by one. SetCurrentElement clamps the index and refreshes visibility and
 * button state. Elements can be added from a prefab or cleared all at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ValuesList : MonoBehaviour
{
    public Button PreviousButton;
    public Button NextButton;
    public GameObject ValuePrefab;
    public GameObject[] Values;


    bool m_IsStick;
    GamepadSelectable m_Selectable;

    void Start()
    {
        PreviousButton.onClick.AddListener(() => 
            { 
                SetCurrentElement(currentIndex - 1);
            });

        NextButton.onClick.AddListener(() =>
            { 
                SetCurrentElement(currentIndex + 1);
            });

        m_Selectable = GetComponentInParent<GamepadSelectable>();

        UpdateButtons();
    }

    public void SetCurrentElement(GameObject element)
    {
        // Elements that are not in Values are ignored.
        var index = Array.IndexOf(Values, element);
        if (index != -1)
        {
            SetCurrentElement(index);
        }
    }

    public void SetCurrentElement(int index)
    {
        // With no values the clamp is Clamp(index, 0, -1) = -1, so currentIndex becomes -1 and
        // currentObject must not be read.
        currentIndex = Mathf.Clamp(index, 0, valuesCount - 1);

        Values.ModifyIndexed((v, i) => v.SetActive(i == currentIndex));

        UpdateButtons();
    }

    public void AddElement(GameObject element)
    {
        List<GameObject> elements = new List<GameObject>();
        elements.AddRange(Values);
        elements.Add(element);
        Values = elements.ToArray();
        // Reapplying the index hides the new element unless the list was empty: after ClearValues,
        // currentIndex is -1, which clamps to 0 and shows the first element added.
        SetCurrentElement(currentIndex);
    }

    public GameObject AddPrefabElement()
    {
        if (!ValuePrefab)
        {
            Debug.LogError("value prefab is empty");
            return null;
        }

        GameObject element = Instantiate(ValuePrefab);
        // The new element is parented beside the prefab and keeps its local layout, because
        // worldPositionStays is false.
        element.transform.SetParent(ValuePrefab.transform.parent, false);
        AddElement(element);

        return element;
    }

    public void ClearValues()
    {
        Values.ToList().ForEach(o => 
            { 
                o.SetActive(false); 
                Destroy(o); 
            });
        Values = new List<GameObject>().ToArray();
        SetCurrentElement(0);
    }

    public int currentIndex { get; private set; }
    public GameObject currentObject { get { return Values[currentIndex]; } }
    public int valuesCount { get { return Values.Length; } }

    void UpdateButtons()
    {
        // Both buttons are disabled when the list is empty; otherwise Previous is disabled at the
        // first element and Next at the last.
        PreviousButton.interactable = valuesCount > 0 && currentIndex != 0;
        NextButton.interactable = valuesCount > 0 && currentIndex != valuesCount - 1;
    }

    void Update()
    {
        if (InputService.IsGamepad() == false)
        {
            return;
        }

        if (GuiManager.instance.CurrentSelectable != m_Selectable)
        {
            return;
        }

        if (InputService.action.LeftStick.WasReleased || 
            InputService.action.DPad.WasReleased)
        {
            // Releasing the stick or D-pad re-arms the move so that each push steps once;
            // m_IsStick starts false, so a push before any release does nothing.
            m_IsStick = true;
        }
        else if (InputService.action.LeftStickLeft > 0.2f ||
            InputService.action.DPadLeft > 0.2f)
        {
            if (m_IsStick)
            {
                SetCurrentElement(currentIndex - 1);
                m_IsStick = false;
            }
        }
        else if (InputService.action.LeftStickRight > 0.2f ||
            InputService.action.DPadRight > 0.2f) 
        {
            if (m_IsStick)
            {
                SetCurrentElement(currentIndex + 1);
                m_IsStick = false;
            }
        }
    }
}
