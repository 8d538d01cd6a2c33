/*
 * When the book is open, switches it to the economics page and turns on the linked toggle if it is
 * off.
 */
using UnityEngine;
using UnityEngine.UI;

public class Money : MonoBehaviour {
    public Toggle Toggle;

    void Start () {
	
	}

	void Update () {
	
	}

    public void ShowEconomyTab() {
        if (Book.instance.gameObject.activeSelf) {
            Book.instance.OpenEconomicsPage();
            if (!Toggle.isOn)
                Toggle.isOn = true;
        }
    }
}
