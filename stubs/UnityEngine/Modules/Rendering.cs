// Stand-in for Unity's cameras, renderers, materials, meshes, particles and the Rendering namespace.
// Nothing is drawn: drawing calls (Graphics, CommandBuffer, Gizmos) have nothing to do; what the game sets is
// kept and given back, and the camera's projection is exact so screen and world points convert both ways.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1 }

    /// <summary>A perspective camera looking along its transform's forward axis; the whole screen is its viewport.</summary>
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_Enabled = new List<Camera>();
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public DepthTextureMode depthTextureMode;
        float? m_Aspect;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => s_Enabled.FirstOrDefault(c => c && c.isActiveAndEnabled && c.CompareTag("MainCamera"));
        void OnEnable() => s_Enabled.Add(this);
        void OnDisable() => s_Enabled.Remove(this);

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect { get => m_Aspect ?? (float)pixelWidth / pixelHeight; set => m_Aspect = value; }

        float HalfH => Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfH * l.z, w = h * aspect;
            return new Vector3((l.x / w + 1) * pixelWidth / 2, (l.y / h + 1) * pixelHeight / 2, l.z);
        }
        /// <summary>The screen point's z is the depth in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float h = HalfH * s.z, w = h * aspect;
            var l = new Vector3((s.x * 2 / pixelWidth - 1) * w, (s.y * 2 / pixelHeight - 1) * h, s.z);
            return transform.position + transform.rotation * l;
        }
        public Ray ScreenPointToRay(Vector3 s)
        {
            var near = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
            return new Ray(near, near - transform.position);
        }
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);

        /// <summary>Drawing only: nothing renders, so the buffer is never run.</summary>
        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer) { }
    }

    public static class Graphics
    {
        // Drawing only: there are no pixels to copy.
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
        public static void ExecuteCommandBuffer(CommandBuffer buffer) { }
    }

    public static class Gizmos
    {
        // Editor drawing only: nothing to draw.
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();
        public static Shader Find(string name) => s_Found.TryGetValue(name, out var s) && s ? s : s_Found[name] = new Shader { name = name };
        public static int PropertyToID(string name) => s_Ids.TryGetValue(name, out var id) ? id : s_Ids[name] = s_Ids.Count + 1;
    }

    public class Material : Object
    {
        Dictionary<string, Vector4> m_Values = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            m_Values = new Dictionary<string, Vector4>(source.m_Values);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }
        Material() { }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => m_Textures.TryGetValue("_MainTex", out var t) ? t : null; set => m_Textures["_MainTex"] = value; }
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public Color GetColor(string name) => m_Values.TryGetValue(name, out var v) ? (Color)v : Color.white;
        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        public Vector4 GetVector(string name) => m_Values.TryGetValue(name, out var v) ? v : default;
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];
        public Bounds bounds { get; set; }
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        /// <summary>Setting the triangles recalculates the bounds, as in Unity.</summary>
        public int[] triangles { get => (int[])m_Triangles.Clone(); set { m_Triangles = (int[])(value ?? new int[0]).Clone(); if (m_Triangles.Length > 0) RecalculateBounds(); } }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
        /// <summary>Normals only matter for lighting, which nothing draws.</summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[1];
        bool m_Instanced;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material sharedMaterial { get => m_Materials.FirstOrDefault(); set { m_Materials = new[] { value }; m_Instanced = false; } }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])value.Clone(); m_Instanced = false; } }
        /// <summary>Reading it first gives the renderer its own copies of its materials, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced)
                {
                    m_Materials = m_Materials.Select(m => m != null ? new Material(m) { name = m.name + " (Instance)" } : null).ToArray();
                    m_Instanced = true;
                }
                return m_Materials.FirstOrDefault();
            }
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer
    {
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
    }

    /// <summary>Only its clock runs: there are no particles.</summary>
    public sealed class ParticleSystem : Component
    {
        public float time;
        public void Simulate(float t, bool withChildren, bool restart)
        {
            if (restart) time = 0;
            time += t;
            if (withChildren)
                foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Simulate(t, false, restart);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum CameraEvent { BeforeImageEffectsOpaque = 12 }
    public enum BuiltinRenderTextureType { CameraTarget = 2 }

    public struct RenderTargetIdentifier
    {
        readonly int m_Id;
        RenderTargetIdentifier(int id) { m_Id = id; }
        public static implicit operator RenderTargetIdentifier(int nameId) => new RenderTargetIdentifier(nameId);
        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(-(int)type);
    }

    /// <summary>A list of drawing commands: with nothing to draw, recording them has no effect.</summary>
    public class CommandBuffer
    {
        public string name { get; set; }
        public void Clear() { }
        public void GetTemporaryRT(int nameID, int width, int height) { }
        public void ReleaseTemporaryRT(int nameID) { }
        public void SetRenderTarget(RenderTargetIdentifier rt) { }
        public void SetRenderTarget(RenderTargetIdentifier color, RenderTargetIdentifier depth) { }
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex = 0, int shaderPass = -1) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material) { }
        public void SetGlobalFloat(string name, float value) { }
    }
}
