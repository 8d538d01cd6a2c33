/*
 * Turns the Toggle on this object off whenever Escape is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class EscapeToggleOff : MonoBehaviour {
	Toggle m_Toggle;

	void Start () {
		m_Toggle = GetComponent<Toggle>();
	}

	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if ((bool)m_Toggle)
				m_Toggle.isOn = false;
		}		
	}
}
