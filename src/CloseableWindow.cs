/*
 * Lets a UI window take part in the shared CloseableWindowsStack. AddToStack registers it and,
 * with a gamepad, selects its first interactable control not tagged "Unselectable" so navigation
 * has a starting point. RemoveFromStack clears selection and unregisters. Closing is routed
 * through OnEscape, which Awake guarantees is non-null.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

[AddComponentMenu("UI/Closeable Window")]
public class CloseableWindow : MonoBehaviour
{
	public UnityEvent OnEscape;

	[SerializeField]
	private bool m_BlockSceneUI;

	/// <summary>
	/// Exposes the inspector flag m_BlockSceneUI read-only.
	/// </summary>
	public bool BlockSceneUi => m_BlockSceneUI;

	void Awake()
	{
		if (OnEscape == null)
			OnEscape = new UnityEvent();
	}

	public void AddToStack()
	{
		BehaviourSingleton<CloseableWindowsStack>.instance.Add(this);
		// Selection is cleared first so focus never stays on a control in the window underneath.
		EventSystem.current.SetSelectedGameObject(null);

		if (InputService.IsGamepad())
		{
			Selectable first = GetComponentsInChildren<Selectable>()
				.Where(s => s.IsInteractable() && !s.CompareTag("Unselectable"))
				.FirstOrDefault();
			if (first != null)
				EventSystem.current.SetSelectedGameObject(first.gameObject);
		}
	}

	public void RemoveFromStack()
	{
		EventSystem.current.SetSelectedGameObject(null);
		BehaviourSingleton<CloseableWindowsStack>.instance.Remove(this);
	}
}
