/*
 * Per-icon scale and offset that LocalizedText reads when laying out inline icons. Editing them in
 * the inspector marks the parent LocalizedText's vertices dirty, which rebuilds its icons.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class TextIconSettings : MonoBehaviour {
    [SerializeField]
    private Vector2 m_Scale = Vector2.one;

    [SerializeField]
    private Vector2 m_Offset = Vector2.zero;

    public Vector2 scale { get { return m_Scale; } }
    public Vector2 offset { get { return m_Offset; } }

    void OnValidate() {
        var text = GetComponentInParent<LocalizedText>();
        if (text) {
            text.SetVerticesDirty();
        }
    }
}
