// Stand-in for Unity's Texture, Texture2D (real pixels, origin bottom-left) and RenderTexture (blank: nothing is drawn).
using System;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RGBAFloat = 20 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public partial class Texture : Object
    {
        internal int w, h;
        internal Color32[] pixels = new Color32[0];
        public int width => w;
        public int height => h;
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
        public int anisoLevel = 1;

        internal void Allocate(int width, int height)
        {
            w = Math.Max(0, width); h = Math.Max(0, height);
            pixels = new Color32[w * h];
        }
    }

    public partial class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }
        public bool isReadable => true;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            name = "";
            format = textureFormat;
            Allocate(width, height);
        }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

        int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Repeat) return ((v % size) + size) % size;
            return v < 0 ? 0 : v >= size ? size - 1 : v;
        }

        public Color GetPixel(int x, int y) => w == 0 || h == 0 ? new Color(0, 0, 0, 0) : (Color)pixels[Wrap(y, h) * w + Wrap(x, w)];
        public Color GetPixelBilinear(float u, float v) => GetPixel(Mathf.FloorToInt(u * w), Mathf.FloorToInt(v * h));
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = c; }
        public Color[] GetPixels()
        {
            var r = new Color[pixels.Length];
            for (int i = 0; i < r.Length; i++) r[i] = pixels[i];
            return r;
        }
        public Color[] GetPixels(int x, int y, int bw, int bh)
        {
            var r = new Color[bw * bh];
            for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) r[j * bw + i] = pixels[(y + j) * w + x + i];
            return r;
        }
        public void SetPixels(Color[] colors)
        {
            if (colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i];
        }
        public void SetPixels(int x, int y, int bw, int bh, Color[] colors)
        {
            for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) SetPixel(x + i, y + j, colors[j * bw + i]);
        }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, pixels.Length);
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        public bool Reinitialize(int width, int height) { Allocate(width, height); return true; }
        public bool Reinitialize(int width, int height, TextureFormat f, bool mipChain) { format = f; return Reinitialize(width, height); }
        public bool Resize(int width, int height) => Reinitialize(width, height);
        public bool Resize(int width, int height, TextureFormat f, bool mipChain) => Reinitialize(width, height, f, mipChain);

        internal void SetRgba(byte[] rgba, int width, int height, bool flip)
        {
            format = TextureFormat.RGBA32;
            Allocate(width, height);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int s = ((flip ? h - 1 - y : y) * w + x) * 4;
                    pixels[y * w + x] = new Color32(rgba[s], rgba[s + 1], rgba[s + 2], rgba[s + 3]);
                }
        }

        public void LoadRawTextureData(byte[] data)
        {
            int bpp = format == TextureFormat.Alpha8 ? 1 : format == TextureFormat.RGB24 ? 3 : 4;
            if (data.Length < pixels.Length * bpp) throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < pixels.Length; i++)
            {
                int s = i * bpp;
                switch (format)
                {
                    case TextureFormat.Alpha8: pixels[i] = new Color32(255, 255, 255, data[s]); break;
                    case TextureFormat.RGB24: pixels[i] = new Color32(data[s], data[s + 1], data[s + 2], 255); break;
                    case TextureFormat.ARGB32: pixels[i] = new Color32(data[s + 1], data[s + 2], data[s + 3], data[s]); break;
                    case TextureFormat.BGRA32: pixels[i] = new Color32(data[s + 2], data[s + 1], data[s], data[s + 3]); break;
                    default: pixels[i] = new Color32(data[s], data[s + 1], data[s + 2], data[s + 3]); break;
                }
            }
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var rt = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j, dx = destX + i, dy = destY + j;
                    if (dx < 0 || dy < 0 || dx >= w || dy >= h) continue;
                    bool inside = rt != null && sx >= 0 && sy >= 0 && sx < rt.w && sy < rt.h;
                    pixels[dy * w + dx] = inside ? rt.pixels[sy * rt.w + sx] : new Color32(0, 0, 0, 0);
                }
        }
    }

    public partial class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;
        public RenderTexture(int width, int height, int depth) { name = ""; this.depth = depth; Allocate(width, height); }
        public bool Create() => true;
        public bool IsCreated() => true;
        public void Release() { }
        internal void Clear(Color c)
        {
            Color32 k = c;
            for (int i = 0; i < pixels.Length; i++) pixels[i] = k;
        }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite { name = "", texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }
}
