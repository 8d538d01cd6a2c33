/*
 * Adds step buttons to the Scrollbar on the same object: Next subtracts one step from its value
 * and Previous adds one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Scrollbar))]
public class ScrollbarWithButtons : MonoBehaviour
{
    public Button Next;
    public Button Previous;

    private Scrollbar m_ScrollBar;

    private float stepSize
    {
        get
        {
            // With numberOfSteps at 5, a step is 1/4 = 0.25, so each click moves exactly one
            // notch; continuous scrollbars step by 0.1.
            if (m_ScrollBar.numberOfSteps > 1)
            {
                return 1.0f / (m_ScrollBar.numberOfSteps - 1);
            }
            else
            {
                return 0.1f;
            }
        }
    }

    void Start()
    {
        m_ScrollBar = GetComponent<Scrollbar>();
        Next.onClick.AddListener(() =>
            {
                m_ScrollBar.value -= stepSize;
            });
        Previous.onClick.AddListener(() =>
            {
                m_ScrollBar.value += stepSize;
            });
    }
}
