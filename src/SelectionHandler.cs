/*
 * Forwards EventSystem select and deselect callbacks to two UnityEvents set in the Inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class SelectionHandler : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    public UnityEvent m_SelectEvent;

    public UnityEvent m_DeselectEvent;

    void ISelectHandler.OnSelect(BaseEventData eventData)
    {
        m_SelectEvent.Invoke();
    }

    void IDeselectHandler.OnDeselect(BaseEventData eventData)
    {
        m_DeselectEvent.Invoke();
    }


    /// <summary>
    /// Creates empty events when none are assigned, so the handlers can call Invoke without a null
    /// check.
    /// </summary>
    void Awake()
    {
        if (m_SelectEvent == null){
            m_SelectEvent = new UnityEvent();
        }

        if (m_DeselectEvent == null){
            m_DeselectEvent = new UnityEvent();
        }
    }
}
