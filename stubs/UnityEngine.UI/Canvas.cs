// Stand-in for UnityEngine.Canvas, CanvasRenderer and the TextGenerator that Text measures with:
// they keep what is set; nothing is drawn.
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField] int m_SortingOrder;
        /// <summary>A canvas with a higher order is on top of the others (for UI raycasts).</summary>
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        /// <summary>A screen-space canvas covers the screen.</summary>
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
    }

    public sealed class CanvasRenderer : Component
    {
        [SerializeField] float m_Alpha = 1;
        public void SetAlpha(float alpha) => m_Alpha = alpha;
        public float GetAlpha() => m_Alpha;
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
        /// <summary>A width above zero wraps the lines at it.</summary>
        public Vector2 generationExtents;
    }

    /// <summary>Measures text as if each character were half the font size wide and each line the font size high; rich-text tags take no room.</summary>
    public sealed class TextGenerator
    {
        static readonly Regex s_Tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

        static string[] Lines(string text, TextGenerationSettings s)
        {
            float charWidth = s.fontSize * 0.5f;
            int max = s.generationExtents.x > 0 ? Mathf.Max(1, (int)(s.generationExtents.x / charWidth)) : int.MaxValue;
            return s_Tags.Replace(text ?? "", "").Split('\n').SelectMany(l => Wrap(l, max)).ToArray();
        }

        static string[] Wrap(string line, int max)
        {
            if (line.Length <= max) return new[] { line };
            int cut = line.LastIndexOf(' ', max);
            if (cut <= 0) cut = max;
            return new[] { line.Substring(0, cut) }.Concat(Wrap(line.Substring(cut).TrimStart(), max)).ToArray();
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings) => Lines(str, settings).Max(l => l.Length) * settings.fontSize * 0.5f;
        public float GetPreferredHeight(string str, TextGenerationSettings settings) => Lines(str, settings).Length * settings.fontSize;
    }
}
