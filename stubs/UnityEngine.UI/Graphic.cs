// Stand-in for UnityEngine.UI's graphics (Graphic, MaskableGraphic, Image, RawImage, Text), the mesh types
// (VertexHelper, UIVertex), CanvasScaler and the mesh effects: they keep what the game sets. Nothing is drawn, but
// a graphic marked dirty has its mesh rebuilt (OnPopulateMesh) late in the frame, as a canvas does before drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        public int currentVertCount => m_Verts.Count;
        public void Clear() => m_Verts.Clear();
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = m_Verts[i];
        public void SetUIVertex(UIVertex vertex, int i) => m_Verts[i] = vertex;

        /// <summary>Four vertices, clockwise from the lower left corner.</summary>
        internal void AddQuad(Rect r)
        {
            foreach (var p in new[] { r.min, new Vector2(r.xMin, r.yMax), r.max, new Vector2(r.xMax, r.yMin) })
                m_Verts.Add(new UIVertex { position = p });
        }
    }

    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static readonly HashSet<Graphic> s_Dirty = new HashSet<Graphic>();
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set { if (m_Color != value) { m_Color = value; SetVerticesDirty(); } } }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>The nearest enabled canvas above: a graphic without one is not drawn nor hit.</summary>
        internal Canvas canvas => GetComponentsInParent<Canvas>().FirstOrDefault(c => c.enabled);

        public virtual void SetAllDirty() => SetVerticesDirty();
        public virtual void SetVerticesDirty() => s_Dirty.Add(this);
        protected override void OnEnable() => SetAllDirty();

        /// <summary>Rebuilds the meshes of the dirty graphics that a canvas shows (the event system calls it each LateUpdate).</summary>
        internal static void RebuildDirty()
        {
            var dirty = s_Dirty.ToList();
            s_Dirty.Clear();
            foreach (var g in dirty.Where(g => g && g.isActiveAndEnabled && g.canvas))
            {
                try { g.OnPopulateMesh(new VertexHelper()); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// <summary>The fade ends at once: the renderer takes the final alpha.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            vh.AddQuad(rectTransform.rect);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;
        [SerializeField] bool m_PreserveAspect;
        [NonSerialized] Sprite m_OverrideSprite;

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite != value) { m_Sprite = value; SetAllDirty(); } } }
        public Sprite overrideSprite { get => m_OverrideSprite ? m_OverrideSprite : m_Sprite; set { m_OverrideSprite = value; SetAllDirty(); } }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }

        /// <summary>Sizes the rect to the shown sprite's size in pixels.</summary>
        public void SetNativeSize()
        {
            var s = overrideSprite;
            if (s) rectTransform.sizeDelta = s.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set { if (m_Texture != value) { m_Texture = value; SetAllDirty(); } } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [NonSerialized] TextGenerator m_LayoutGenerator;

        public virtual string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                SetVerticesDirty();
            }
        }
        public int fontSize { get => m_FontSize; set { m_FontSize = value; SetAllDirty(); } }
        public float pixelsPerUnit => 1f;
        public TextGenerator cachedTextGeneratorForLayout => m_LayoutGenerator ?? (m_LayoutGenerator = new TextGenerator());

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings { fontSize = m_FontSize, generationExtents = extents };

        public virtual float preferredWidth => cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit;
        public virtual float preferredHeight => cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(rectTransform.rect.size.x, 0))) / pixelsPerUnit;

        /// <summary>A quad for each character (4 vertices), laid out as the TextGenerator measures.</summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
            float w = m_FontSize * 0.5f, h = m_FontSize, x = 0, y = -h;
            foreach (var ch in m_Text)
            {
                if (ch == '\n') { x = 0; y -= h; }
                toFill.AddQuad(new Rect(x, y, ch == '\n' ? 0 : w, m_FontSize));
                if (ch != '\n') x += w;
            }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] float m_MatchWidthOrHeight;
        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set => m_MatchWidthOrHeight = value; }
    }
}

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour { }
    public class Shadow : BaseMeshEffect { }
    /// <summary>The game only switches it on and off as a highlight.</summary>
    public class Outline : Shadow { }
}
