/*
 * Pops up a message window found lazily under the OverlappingWindows object. Showing it pauses
 * time, closes every other stacked window and focuses it, and closing it triggers the arrest end
 * game.
 */
using UnityEngine;
using UnityEngine.UI;

public class FiredWindow : MonoBehaviour
{
	public Text Message;
	static FiredWindow instance;

	public static void Show(int id)
	{
		if (instance == null)
		{
			// The true argument lets the search find the window while it is still inactive.
			instance = GameObject.Find("OverlappingWindows").GetComponentInChildren<FiredWindow>(true);
		}
		instance.ShowWindow(id);
	}

	void ShowWindow(int id)
	{
		gameObject.SetActive(true);
		Message.text = LC.T(id);
		BehaviourSingleton<TimeManager>.instance.Pause(true);
		BehaviourSingleton<CloseableWindowsStack>.instance.CloseAllWindows();
		GetComponent<CloseableWindow>().AddToStack();
		GuiManager.instance.IncLayer();
		GuiManager.instance.FocusCenter(GetComponent<WindowOutline>());
	}

	public void Close()
	{
		EndGameController.instance.Arrest();
		gameObject.SetActive(false);
		GuiManager.instance.CloseMiddle();
		GetComponent<CloseableWindow>().RemoveFromStack();
	}
}
