/*
 * Forwards pointer enter and exit over this element to a ToolTipContent, which handles the delay,
 * fading and placement. The content is moved under SceneGui so it draws outside this element's
 * hierarchy. It is hidden when this object is disabled and destroyed with it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ToolTip : MonoBehaviour, 
    IPointerEnterHandler, 
    IPointerExitHandler {

    public ToolTipContent m_Content;

    public string text {
        get { return m_Content.text; }
        set { m_Content.text = LC.T(value); }
    }

    void Start () {
        // Passing false keeps the content's local layout values when it is reparented.
        m_Content.transform.SetParent(SceneGui.instance.transform , false);
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        m_Content.OnPointerEnter();
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        m_Content.OnPointerExit();
    }

    public void Show()
    {
        m_Content.OnPointerEnter();
    }

    public void Hide()
    {
        m_Content.OnPointerExit();
    }

    public void OnDisable()
    {
        m_Content.OnPointerExit();
    }

    /// <summary>
    /// After Start the content is no longer a child of this object, so it has to be destroyed
    /// explicitly here.
    /// </summary>
    void OnDestroy()
    {
        Destroy(m_Content.gameObject);
    }
}
