/*
 * Makes a UI Text act like a link. Pointer enter recolours the text, may show an underline image
 * and switches the game cursor. Pointer exit or disabling undoes these, and a click fires OnClick.
 * m_Overed records whether the hover changes are applied.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class HyperLink : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {

	public Image m_Line;
	public bool m_ShowLine;
	public UnityEngine.Events.UnityEvent OnClick;
	public Color m_OverColor = Color.white;
	public GameCursors.Types m_CursorType;

	private RectTransform	m_TextRectTransform;
	private RectTransform	m_LineRectTransform;
	private Text			m_Text;
	private Color 			m_OriginalColor;

	private bool			m_Overed;

	void Start(){
		m_TextRectTransform = GetComponent<RectTransform>();
		m_Text = GetComponent<Text>();

		m_OriginalColor = m_Text.color;

		if (m_Line != null){
			m_LineRectTransform = m_Line.GetComponent<RectTransform>();
			// The underline is only visible while hovered, so it takes the hover colour.
			m_Line.color = m_OverColor;
			m_Line.gameObject.SetActive(false);
		}
	}

	void Update () {

		if (m_LineRectTransform != null){
			Vector2 newSize = m_TextRectTransform.sizeDelta;
			// Width follows the text and height stays the line's own, so the underline spans the
			// text.
			newSize = new Vector2(newSize.x, m_LineRectTransform.sizeDelta.y);
			m_LineRectTransform.sizeDelta = newSize;
		}
	}

	void IPointerExitHandler.OnPointerExit (PointerEventData eventData)
	{
		// Uses OnDisable's restore so that exiting and being disabled while hovered reset the same
		// state.
		OnDisable();
	}

	void IPointerEnterHandler.OnPointerEnter (PointerEventData eventData)
	{
		if (m_Line != null){
			m_Line.gameObject.SetActive(m_ShowLine);
		}
		m_Text.color = m_OverColor;
		GameCursors.instance.SetCursor(m_CursorType);

		m_Overed = true;
	}

	void IPointerClickHandler.OnPointerClick (PointerEventData eventData)
	{
		OnClick.Invoke();
	}

	void IPointerDownHandler.OnPointerDown (PointerEventData eventData)
	{
	}

	void IPointerUpHandler.OnPointerUp (PointerEventData eventData)
	{
	}
	
	void OnDisable(){
		// This guard stops an unhovered link from resetting the cursor.
		if (m_Overed){
			if (m_Line != null){
				m_Line.gameObject.SetActive(false);
			}
			m_Text.color = m_OriginalColor;
			GameCursors.instance.SetCursor(GameCursors.Types.Default);
			m_Overed = false;
		}
	}
}
