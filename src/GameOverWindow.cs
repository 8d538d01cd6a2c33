/*
 * Pauses time and displays the given text in a window; the exit and restart handlers do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverWindow : MonoBehaviour
{
	public Text m_Text;

	public void Show(string text)
	{
		BehaviourSingleton<TimeManager>.instance.Pause(true);
		gameObject.SetActive(true);
		m_Text.text = text;
	}

	void Start()
	{
	}

	public void OnExit()
	{
	}

	public void OnRestart()
	{
	}
}
