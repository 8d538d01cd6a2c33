using System.Text;
using UnityEngine;

// Breaks the sibling TextMesh's text into lines of at most m_LineLength characters, at spaces.
[RequireComponent(typeof(TextMesh))]
public class WrappedTextMesh : MonoBehaviour {
    public int m_LineLength = 20;

    public void FitToWidth() {
        var textMesh = GetComponent<TextMesh>();
        var result = new StringBuilder();
        foreach (var paragraph in textMesh.text.Split('\n')) {
            int length = 0;
            if (result.Length > 0) result.Append('\n');
            foreach (var word in paragraph.Split(' ')) {
                if (length > 0 && length + 1 + word.Length > m_LineLength) {
                    result.Append('\n');
                    length = 0;
                } else if (length > 0) {
                    result.Append(' ');
                    length++;
                }
                result.Append(word);
                length += word.Length;
            }
        }
        textMesh.text = result.ToString();
    }
}
