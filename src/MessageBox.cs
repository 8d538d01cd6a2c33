/*
 * Reuses the one message_box object found under the scene GUI. Show fills in its text, stacks it
 * above the current top closeable and focuses it. Close tears that down before calling the
 * optional callback with the result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour
{
	Action<bool> m_CloseCallback;
	bool m_Result;

	public Text m_Text;
	public GameObject m_CloseButton;
	public WindowOutline m_WindowOutline;

	public static MessageBox Show(string text)
	{
		var messageBox = BehaviourSingleton<SceneGui>.instance.FindChildObject("message_box").GetComponent<MessageBox>();
		messageBox.m_Text.text = text;
		messageBox.m_CloseButton.SetActive(false);
		messageBox.gameObject.SetActive(true);
		messageBox.GetComponent<CloseableWindow>().AddToStack();
		// The parent outline is set only when another closeable is open.
		if (GuiManager.instance.m_Closeable.Count > 0)
		{
			messageBox.m_WindowOutline.ParentOutline = GuiManager.instance.m_Closeable.Peek();
		}
		GuiManager.instance.IncLayer();
		GuiManager.instance.FocusCenter(messageBox.m_WindowOutline);
		return messageBox;
	}

	public static MessageBox Show(string text, Action<bool> closeCallback)
	{
		var messageBox = Show(text);
		messageBox.m_CloseButton.SetActive(true);
		messageBox.m_CloseCallback = closeCallback;

		return messageBox;
	}

	public static MessageBox Show(string text, Action closeCallback)
	{
		var messageBox = Show(text);
		// The parameterless callback ignores the result and leaves the close button hidden.
		messageBox.m_CloseCallback = (unused_ok) => { closeCallback(); };

		return messageBox;
	}

	public void Close(bool ok)
	{
		m_Result = ok;
		GetComponent<CloseableWindow>().RemoveFromStack();
		GuiManager.instance.CloseMiddle();
		gameObject.SetActive(false);
		// The callback runs after the box is hidden, so it may show a message box again.
		OnClose();
	}

	void OnEnable()
	{
		m_Result = false;
	}

	void OnClose()
	{
		if (m_CloseCallback != null)
		{
			var closeCallbackTemp = m_CloseCallback;
			closeCallbackTemp(m_Result);
			// Cleared only if the callback didn't install a new one by reopening the box.
			if (closeCallbackTemp.Equals(m_CloseCallback))
			{
				m_CloseCallback = null;
			}
			// HACK: if we open another message box in CloseCallback!
		}
	}
}
