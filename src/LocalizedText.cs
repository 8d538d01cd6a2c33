/*
 * A UI Text whose stored text is a source string translated through LC.T, with the translation
 * cached until the language changes or the text is set. Inline icon tags are each replaced by one
 * '@' before the mesh is built. The quad made for that character is then collapsed, and a child
 * Image with the tag's name is placed over it. base.text keeps the untranslated source, while
 * layout sizes are measured on the translated, tag-replaced string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;


[AddComponentMenu("UI/Localized Text")]
public class LocalizedText : Text {

    public bool localizeAllMatches = false;

    private struct Icon {
        public Image Image;
        public Vector2 Scale;
        public Vector2 Offset;
        public int VertexIndex;
    }

    /// <summary>
    /// Rebuilt by UpdateIcons from the current translation, one entry per resolved tag in text
    /// order.
    /// </summary>
    private readonly List<Icon> m_Icons = new List<Icon>();
    /// <summary>
    /// Matches a self-closing tag with a quoted name, such as &lt;icon name="x"/&gt;; group 1 is
    /// the name.
    /// </summary>
    private static readonly Regex m_IconTag = new Regex(@"<icon\s+name=""([^""]+)""\s*\/>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
    private string cachedLocalizedText;

    public string savableText { get { return base.text; } }

    public string localizedText {
        get {
            // An empty translation counts as not cached, so it is translated again on every read.
            if (string.IsNullOrEmpty(cachedLocalizedText)) {
                cachedLocalizedText = LC.T(base.text, localizeAllMatches);
            }
            return cachedLocalizedText;
        }
    }

    public override string text {
        // Each tag becomes exactly one glyph, which the vertex index arithmetic in UpdateIcons
        // depends on.
        get { return m_IconTag.Replace(localizedText, "@"); }
        set {
            base.text = value;
            UpdateText();
        }
    }

    public override float preferredWidth {
        get {
            var settings = GetGenerationSettings(Vector2.zero);
            // Divided by pixelsPerUnit to turn generator pixels into layout units.
            return cachedTextGeneratorForLayout.GetPreferredWidth(text, settings)/pixelsPerUnit;
        }
    }

    public override float preferredHeight {
        get {
            var settings = GetGenerationSettings(new Vector2(rectTransform.rect.size.x, 0.0f));
            return cachedTextGeneratorForLayout.GetPreferredHeight(text, settings)/pixelsPerUnit;
        }
    }

    protected override void OnEnable() {
        base.OnEnable();

        // Drops any translation cached before the component was disabled; the handler is
        // subscribed only while enabled.
        UpdateText();
        Localization.OnLocalizationChange += UpdateText;
    }

    protected override void OnDisable() {
        base.OnDisable();

        Localization.OnLocalizationChange -= UpdateText;
    }

    void UpdateText() {
        // Clearing the cache forces LC.T on the next read; SetAllDirty then rebuilds layout and
        // mesh.
        cachedLocalizedText = null;
        SetAllDirty();
    }

    public override void SetVerticesDirty() {
        base.SetVerticesDirty();

        // Icon entries and image sizes are refreshed on every vertex invalidation, including ones
        // from TextIconSettings.OnValidate.
        UpdateIcons();
    }

    protected override void OnPopulateMesh(VertexHelper toFill) {
        var tempText = savableText;
        // The translated, tag-replaced text is swapped in only for mesh generation; restoring it
        // afterwards keeps the source string in base.text for saving.
        m_Text = text;

        base.OnPopulateMesh(toFill);

        m_Text = tempText;
        UpdateIcons();
        UIVertex vert = new UIVertex();

        // Assumes four vertices per glyph, with VertexIndex the last vertex of the '@' quad. The
        // image is anchored at that vertex plus half its size plus the offset. Vertices
        // firstVertex+1 through idx are then moved onto firstVertex's position, so the '@' quad
        // shrinks to a point and is not drawn.
        m_Icons.Modify(icon => {
            var idx = icon.VertexIndex;
            var firstVertex = idx - 3;
            var rt = icon.Image.rectTransform;
            var size = rt.sizeDelta;
            // Icons whose vertex lies past the generated vertex count are skipped.
            if (idx < toFill.currentVertCount) {
                toFill.PopulateUIVertex(ref vert, idx);

                rt.anchoredPosition = new Vector2(vert.position.x + size.x/2, vert.position.y + size.y/2) +
                                      icon.Offset;

                toFill.PopulateUIVertex(ref vert, firstVertex);
                Vector3 pos = vert.position;

                for (var i = idx; i > firstVertex; i--) {
                    toFill.PopulateUIVertex(ref vert, idx);
                    vert.position = pos;

                    toFill.SetUIVertex(vert, i);
                }
            }
        });
    }

    void UpdateIcons() {
        m_Icons.Clear();
        var images = GetComponentsInChildren<Image>();
        // Lookup by GameObject name; when several child images share a name, the first found is
        // used.
        var imagesByName = images.GroupBy(img => img.name).ToDictionary(k => k.Key, k => k.First());

        int offset = 0;
        int i = 1;
        foreach (Match m in m_IconTag.Matches(localizedText)) {
            var name = m.GetStringValue(1);
            // Tags with no matching child image are logged and produce no icon.
            if (string.IsNullOrEmpty(name) || !imagesByName.ContainsKey(name)) {
                Debug.LogError("Can't get image with name " + name);
                continue;
            }

            var image = imagesByName[name];

            var iconSetting = image.GetComponent<TextIconSettings>();

            // Maps the tag's index in the tagged text to the replaced text. Example: 'ab<icon
            // name="x"/>c<icon name="y"/>' puts the first tag at 2, giving vertex 2*4+3 = 11. That
            // tag is 16 characters long, so offset becomes 15. The second tag at 19 then gives
            // (19-15)*4+3 = 19, the fourth vertex of the fifth glyph.
            var icon = new Icon
                       {
				Image = image,
				Scale = iconSetting == null ? Vector2.one : iconSetting.scale,
				Offset = iconSetting == null ? Vector2.zero : iconSetting.offset,
				VertexIndex = (m.Index - offset) * 4 + 3
			};

            // Size is the font size scaled per axis: fontSize 20 with scale (1.5, 1) gives 30 by
            // 20.
            icon.Image.rectTransform.sizeDelta = icon.Scale*fontSize;

            m_Icons.Add(icon);

            // Each tag shrinks to one character, so later indices shift back by its length minus
            // one.
            offset += m.Length - 1;
            i++;
        }
    }
}
