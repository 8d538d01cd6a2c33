/*
 * Shows and hides a confirmation dialog that pauses the game. Show activates it, pauses time,
 * pushes it on the closeable stack and focuses it, and Close undoes each of those steps.
 * ExitToMainMenu unpauses time before calling the level's ApplicationQuit.
 */
using UnityEngine;

public class ExitConfirmationWindow : MonoBehaviour
{
	WindowOutline m_WindowOutline;

	void Awake()
	{
		m_WindowOutline = GetComponent<WindowOutline>();
	}

	void Update()
	{
	}

	public void Show()
	{
		gameObject.SetActive(true);
		BehaviourSingleton<TimeManager>.instance.Pause(true);
		GetComponent<CloseableWindow>().AddToStack();
		GuiManager.instance.FocusCenter(m_WindowOutline);
	}

	public void Close()
	{
		gameObject.SetActive(false);
		BehaviourSingleton<TimeManager>.instance.Pause(false);
		GetComponent<CloseableWindow>().RemoveFromStack();
		GuiManager.instance.CloseMiddle(m_WindowOutline);
	}

	public void ExitToMainMenu()
	{
		GuiManager.instance.CloseMiddle(m_WindowOutline);
		BehaviourSingleton<TimeManager>.instance.Pause(false);
		BehaviourSingleton<Level>.instance.ApplicationQuit();
	}
}
