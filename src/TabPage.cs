/*
 * Groups the TabPages found under the same parent. Selecting one activates its content and
 * selected image and deselects every other page. Each page fires OnSelected or OnDeselected
 * whenever its state is set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;

public class TabPage : BaseBehaviour {

	public Button m_Button;
	public bool m_HideButtonOnSelect;
	public Image m_SelectedButtonImage;
	public GameObject m_Content;
	public bool m_Selected;

	public UnityEvent OnSelected;
	public UnityEvent OnDeselected;

	TabPage[] m_OtherPages;
	bool m_Initiated;

	void Start () {
		Init ();
	}

	void OnEnable () {
		Init ();
	}

	/// <summary>
	/// Runs only once, on whichever of Start or OnEnable comes first. Other pages are gathered at
	/// that moment through the parent's GetComponentsInChildren, which returns only active
	/// components, so pages inactive then are never deselected by this one.
	/// </summary>
	void Init ()
	{
		if (!m_Initiated) {
			m_Button.onClick.AddListener (OnButtonClick);
			m_OtherPages = transform.parent.GetComponentsInChildren<TabPage> ()
				.Where(p => !p.Equals(this)).ToArray();
			ChangeState (m_Selected);
			m_Initiated = true;
		}
	}

	public void SetSelected ()
	{
		SetSelected (true);
	}

	/// <summary>
	/// Passing false deselects only this page and leaves the others unchanged.
	/// </summary>
	public void SetSelected (bool val)
	{
		if (val) {
			OnButtonClick ();
			return;
		}

		ChangeState (false);
	}

	public bool selected {
		get { return m_Selected; }
	}

	public void OnButtonClick ()
	{
		ChangeState (true);

		if (m_OtherPages != null) {
			foreach (var page in m_OtherPages) {
				page.ChangeState (false);
			}
		}
	}

	/// <summary>
	/// The events fire on every call, even when the state does not change.
	/// </summary>
	void ChangeState (bool val)
	{
		m_Content.SetActive (val);
		m_SelectedButtonImage.gameObject.SetActive (val);
		m_Selected = val;
		if (val) {
			OnSelected.Invoke ();
		} else {	
			OnDeselected.Invoke ();
		}
	}

}
