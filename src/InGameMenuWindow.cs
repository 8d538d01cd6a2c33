/*
 * Pause menu that pauses time, focuses itself and joins the closeable stack when shown, and
 * reverses that when closed. The new-game button loads the current chapter's game scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameMenuWindow : MonoBehaviour
{
	public Button m_ContinueButton;
	public Button m_NewGameButton;

	bool m_IsLegendShown;

	public void Show()
	{
		// Showing an already active menu would pause, push and raise the layer a second time, so
		// it returns early.
		if (gameObject.activeSelf)
		{
			return;
		}
		gameObject.SetActive(true);
		BehaviourSingleton<TimeManager>.instance.Pause(true);
		GuiManager.instance.FocusCenter(GetComponent<WindowOutline>());
		GetComponent<CloseableWindow>().AddToStack();
		GuiManager.instance.IncLayer();
	}

	void Start()
	{
		m_ContinueButton.gameObject.SetActive(true);
		m_NewGameButton.gameObject.SetActive(false);
	}

	public void OnNewGameButtonPressed()
	{
		BalanceSingleton<ChaptersSettings>.instance.CurrentSettings.LoadSceneAsync(ChapterSettings.SceneTypes.Game);
	}

	public void OnCloseButtonPressed()
	{
		if (!gameObject.activeSelf)
		{
			return;
		}
		gameObject.SetActive(false);
		BehaviourSingleton<TimeManager>.instance.Pause(false);
		GuiManager.instance.CloseMiddle(GetComponent<WindowOutline>());
		GetComponent<CloseableWindow>().RemoveFromStack();
	}
}
