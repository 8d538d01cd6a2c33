// Stand-in for Unity's texture, sprite and font assets. A Texture2D keeps real pixels (origin bottom-left, as in
// Unity) and encodes JPEG and decodes JPEG or PNG through the StbImage packages; nothing is drawn, so the screen that
// ReadPixels reads is black.
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; format = textureFormat;
            m_Pixels = new Color32[width * height];
        }
        Texture2D() : this(2, 2) { }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color; }
        public Color GetPixel(int x, int y) => m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            var bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            var top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(bottom, top, fy);
        }
        /// <summary>Copies from the screen, which is black: nothing is drawn.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
        }
        /// <summary>The pixels are the texture's already: there is no graphics card to upload them to.</summary>
        public void Apply() { }

        public byte[] EncodeToJPG(int quality = 75)
        {
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WriteJpg(Rows(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
                return ms.ToArray();
            }
        }
        /// <summary>Replaces size and pixels with a decoded JPEG or PNG; false when the data is no image.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (System.Exception) { return false; }
            width = img.Width; height = img.Height; format = TextureFormat.RGBA32;
            m_Pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    m_Pixels[y * width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                }
            return true;
        }

        // RGBA bytes, top row first, as image files store them.
        byte[] Rows()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = m_Pixels[y * width + x]; int i = ((height - 1 - y) * width + x) * 4;
                    data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = format == TextureFormat.RGB24 ? (byte)255 : c.a;
                }
            return data;
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_Free = new List<RenderTexture>();
        RenderTexture(int w, int h) { width = w; height = h; }

        /// <summary>A size of -1 is the screen's.</summary>
        public static RenderTexture GetTemporary(int width, int height)
        {
            if (width < 0) width = Screen.width;
            if (height < 0) height = Screen.height;
            var rt = s_Free.Find(r => r && r.width == width && r.height == height);
            if (rt == null) return new RenderTexture(width, height);
            s_Free.Remove(rt);
            return rt;
        }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp && !s_Free.Contains(temp)) s_Free.Add(temp); }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>In pixels from the rect's corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds((rect.size / 2 - pivot) / pixelsPerUnit, rect.size / pixelsPerUnit);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }

    public class Font : Object { }
}
