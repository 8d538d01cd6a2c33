/*
 * Keeps the window on the closeable stack exactly while it is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(CloseableWindow))]
public class SimpleCloseableWindow : MonoBehaviour
{
	void OnEnable()
	{
		GetComponent<CloseableWindow>().AddToStack();
	}

	void OnDisable()
	{
		GetComponent<CloseableWindow>().RemoveFromStack();
	}
}
