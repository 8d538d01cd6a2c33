/*
 * Draws outlines for a camera's image. OutlineSpriteEffect objects register while visible, and
 * pointer-selected objects are listed through static wrappers that go to the one instance set in
 * Awake. Any change sets a dirty flag, and before the next render Refresh rebuilds a command
 * buffer that draws the registered renderers and masked copies of the selected renderers into the
 * camera target. OnRenderImage runs that buffer and a two-pass blur, while Update pulses the
 * selection colour over time.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Linq;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class OutlineSpriteRenderer : MonoBehaviour
{
    /// <summary>
    /// Starting count of mask materials; Refresh grows the array one slot at a time when a frame
    /// needs more.
    /// </summary>
    static readonly int m_MaskMaterialsSize=30;
    public Color Color;
    public float BlurSize = 1;
    Material m_OutlineMaterial;

    public static OutlineSpriteRenderer instance { get; private set; }
    /// <summary>
    /// Each static wrapper does nothing while there is no live instance, so callers need no null
    /// checks.
    /// </summary>
    public static void Select(GameObject _obj)
    {
        if (instance)
        {
            instance.SelectObject(_obj);
        }
    }
    public static void Unselect(GameObject _obj)
    {
        if (instance)
        {
            instance.UnselectObject(_obj);
        }
    }
    public static void Add(OutlineSpriteEffect _obj)
    {
        if (instance)
        {
            instance.AddObj(_obj);
        }
    }
    public static void Rem(OutlineSpriteEffect _obj)
    {
        if (instance)
        {
            instance.RemObj(_obj);
        }
    }

    /// <summary>
    /// The list keeps every selected object, but the single field holds only the latest one, and
    /// unselecting any object clears that field.
    /// </summary>
    void SelectObject(GameObject _obj)
    {
        m_SelectedObject = _obj;
        m_ObjectsForSelect.Add(_obj);
        m_NeedRefresh = true;
    }
    void UnselectObject(GameObject _obj)
    {
        m_ObjectsForSelect.Remove(_obj);
        m_SelectedObject = null;
        m_NeedRefresh = true;
    }
    void AddObj(OutlineSpriteEffect _obj)
    {
        if (m_Objects.Contains(_obj))
        {
            return;
        }
        m_Objects.Add(_obj);
        m_NeedRefresh = true;
    }
    void RemObj(OutlineSpriteEffect _obj)
    {
        m_Objects.Remove(_obj);
        m_NeedRefresh = true;
    }

    void Awake()
    {
        instance = this;
        // When the last input type switches to mouse, all selections are dropped; the this check
        // skips the handler once the component is destroyed, since the handler can outlive it.
        InputService.action.OnLastInputTypeChanged += (InControl.BindingSourceType inputType) => 
        {
            if (this && InputService.IsMouse())
            {
                m_ObjectsForSelect.Clear();
                m_SelectedObject = null;
            }
        };
    }
    void Update()
    {
        if (m_OutlineMaterial != null)
        {
            // Ping-pongs m_CurrentTime between 0 and Seconds using unscaled time, so the pulse
            // keeps going when the time scale is zero; the bounds are clamped before the step, so
            // the value can pass a bound by one frame's delta before it turns.
            if (m_CurrentTime < 0)
            {
                m_CurrentTime = 0;
                m_Direction = 1;
            }
            else if (m_CurrentTime > Seconds)
            {
                m_CurrentTime = Seconds;
                m_Direction = -1;
            }
            m_CurrentTime += Time.unscaledDeltaTime * m_Direction;
            // With Seconds at 2 and m_CurrentTime at 0.5, InverseLerp gives 0.25, so the colour is
            // a quarter of the way from ColorMin to ColorMax.
            m_OutlineMaterial.SetColor("_SelectionColor", Color.Lerp(ColorMin, ColorMax, Mathf.InverseLerp(0, Seconds, m_CurrentTime)));
        }
    }

    ///////////// Рендер /////////////
    [ImageEffectOpaque]
    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        // When no buffer has been built yet, or there is nothing to outline, the image is copied
        // through unchanged.
        if (CommandBuffer == null || (m_Objects.Count == 0 && m_SelectedObject == null))
        {
            Graphics.Blit(src, dest);
        }
        else
        {
            if (!m_OutlineMaterial)
            {
                m_OutlineMaterial = new Material(OutlineShader);
            }
            Graphics.Blit(src, dest);
            Graphics.ExecuteCommandBuffer(CommandBuffer);

            // The blur runs in two passes: pass 0 offsets horizontally by BlurSize pixels in UV
            // units (for example 1/1920 for BlurSize 1 on a 1920-wide screen) into the temporary
            // texture, and pass 1 offsets vertically into dest.
            RenderTexture temporary = RenderTexture.GetTemporary(-1, -1);
            m_OutlineMaterial.SetColor("_Color", Color);
            m_OutlineMaterial.SetVector("offsets", new Vector4(BlurSize / Screen.width, 0, 0, 0));
            Graphics.Blit(src, temporary, m_OutlineMaterial, 0);
            m_OutlineMaterial.SetVector("offsets", new Vector4(0f, BlurSize / Screen.height, 0f, 0f));
            Graphics.Blit(temporary, dest, m_OutlineMaterial, 1);
            RenderTexture.ReleaseTemporary(temporary);
        }
    }

    bool IsValidLayer(GameObject _obj)
    {
        // Bit test of the object's layer against the mask: layer 8 gives 1 << 8 = 256, and that
        // bit must be set in SelectionMask.
        return ((1 << _obj.layer) & SelectionMask.value) != 0;
    }

    [Header("Selection Effect")]
    public LayerMask SelectionMask;
    public Color ColorMin;
    public Color ColorMax;
    public float Seconds;
    public float Cutout;

    List<GameObject> m_ObjectsForSelect=new List<GameObject>();
    List<OutlineSpriteEffect> m_Objects=new List<OutlineSpriteEffect>();
    GameObject m_SelectedObject;
    Material[] m_MaskMaterialsBuffer;
    float m_CurrentTime;
    int m_Direction=1;
    public CommandBuffer CommandBuffer { get; private set; }

    public Shader OutlineShader;
    public Shader GreenMaskShader;

    /// <summary>
    /// Rebuilds the whole buffer from the current lists; renderer changes made after the last
    /// rebuild are not seen until some call sets m_NeedRefresh again.
    /// </summary>
    void Refresh()
    {
        if (CommandBuffer == null)
        {
            CommandBuffer = new CommandBuffer();
            CommandBuffer.name = "OutlineEffect";
        }
        else
        {
            CommandBuffer.Clear();
        }
        CommandBuffer cb = CommandBuffer;
        cb.SetRenderTarget(BuiltinRenderTextureType.CameraTarget);
        // Clears colour only, to black, and keeps depth.
        cb.ClearRenderTarget(false, true, Color.black);

        // _SkeletonMask is 1 only around the registered-effect draws, which use submesh 0 and
        // shader pass 2.
        cb.SetGlobalFloat("_SkeletonMask", 1);
        foreach (OutlineSpriteEffect obj in m_Objects)
        {
            foreach (Renderer r in obj.GetRenderes())
            {
                cb.DrawRenderer(r, r.sharedMaterial, 0, 2);
            }

        }
        cb.SetGlobalFloat("_SkeletonMask", 0);
        // Masked draws happen only while a selected object is set, but they cover every object in
        // the selection list.
        if (m_SelectedObject != null)
        {
            int i;
            // создание материалов масок
            if (m_MaskMaterialsBuffer==null)
            {
                m_MaskMaterialsBuffer = new Material[m_MaskMaterialsSize];
                for (i = 0; i < m_MaskMaterialsSize; i++)
                {
                    m_MaskMaterialsBuffer[i] = new Material(GreenMaskShader);
                }
            }

            List<Renderer> renderers = new List<Renderer>();
            foreach (GameObject obj in m_ObjectsForSelect)
            {
                renderers.AddRange(obj.GetComponentsInChildren<Renderer>());
            }

            i = 0;
            cb.SetGlobalFloat("_Cutout", Cutout);
            foreach (Renderer r in renderers)
            {
                // Skips destroyed, disabled or off-mask renderers, as well as submeshes with no
                // material or no main texture.
                if (r && r.enabled && IsValidLayer(r.gameObject))
                {
                    for (int j = 0; j < r.sharedMaterials.Length; j++)
                    {
                        if (r.sharedMaterials[j] == null || r.sharedMaterials[j].mainTexture == null)
                        {
                            continue;
                        }
                        // Each recorded draw gets its own material because the buffer runs later
                        // and reads the material state at that point; sharing one material would
                        // give every draw the last texture set.
                        if (i == m_MaskMaterialsBuffer.Length)
                        {
                            System.Array.Resize(ref m_MaskMaterialsBuffer, i + 1);
                            m_MaskMaterialsBuffer[i] = new Material(GreenMaskShader);
                        }
                        m_MaskMaterialsBuffer[i].mainTexture = r.sharedMaterials[j].mainTexture;
                        cb.DrawRenderer(r, m_MaskMaterialsBuffer[i++], j);
                    }
                }
            }
        }
    }
    bool m_NeedRefresh;
    void OnPreRender()
    {
        // Rebuilding once before rendering handles any number of changes made during the frame
        // with a single rebuild.
        if (m_NeedRefresh)
        {
            m_NeedRefresh = false;
            Refresh();
        }
    }
}
