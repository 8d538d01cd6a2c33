/*
 * On Start, sets the sibling TextMesh once to the LC.T translation of the serialized text, then
 * refits it to width when a WrappedTextMesh is present.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class LocalizedTextMesh : MonoBehaviour {
    [SerializeField]
    string Text;

    [SerializeField]
    bool LocalizeAll;

	void Start() {
        GetComponent<TextMesh>().text = LC.T(Text, LocalizeAll);

        var wTextMesh = GetComponent<WrappedTextMesh>();
	    if (wTextMesh) {
	        wTextMesh.FitToWidth();
	    }

    }
}
