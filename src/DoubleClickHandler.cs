/*
 * Invokes m_Event only when a click arrives with a click count of exactly two. A third quick click
 * reports three and does not fire it again. Awake creates the event when none was assigned.
 */
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine;

public class DoubleClickHandler : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public UnityEvent m_Event;

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData){
        if(eventData.clickCount == 2){
            m_Event.Invoke();
        }
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData){
 
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData){
 
    }

    void Awake () {
        if(m_Event == null){
            m_Event = new UnityEvent();
        }
    }
}
