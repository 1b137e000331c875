// Stand-in for Unity's Texture, Texture2D (real pixels, origin bottom-left) and RenderTexture (blank: nothing is drawn).
using System;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point = 0, Bilinear = 1 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public partial class Texture : Object
    {
        internal int w, h;
        internal Color32[] pixels = new Color32[0];
        public int width => w;
        public int height => h;
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;

        internal void Allocate(int width, int height)
        {
            w = Math.Max(0, width); h = Math.Max(0, height);
            pixels = new Color32[w * h];
        }
    }

    public partial class Texture2D : Texture
    {
        TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            name = "";
            format = textureFormat;
            Allocate(width, height);
        }

        int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Repeat) return ((v % size) + size) % size;
            return v < 0 ? 0 : v >= size ? size - 1 : v;
        }

        public Color GetPixel(int x, int y) => w == 0 || h == 0 ? new Color(0, 0, 0, 0) : (Color)pixels[Wrap(y, h) * w + Wrap(x, w)];
        /// <summary>
        /// Coordinates outside the texture are dropped here, whereas Unity clamps or repeats them
        /// according to wrapMode.
        /// </summary>
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = c; }
        public Color[] GetPixels() => Array.ConvertAll(pixels, p => (Color)p);
        public void SetPixels(Color[] colors)
        {
            if (colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i];
        }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, pixels.Length);
        }
        /// <summary>
        /// Does nothing here, since the pixels already live in the array, whereas Unity uploads
        /// them to the GPU.
        /// </summary>
        public void Apply() { }

        // RGBA rows from the top, as image files hold them.
        internal void SetRgba(byte[] rgba, int width, int height)
        {
            format = TextureFormat.RGBA32;
            Allocate(width, height);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int s = ((h - 1 - y) * w + x) * 4;
                    pixels[y * w + x] = new Color32(rgba[s], rgba[s + 1], rgba[s + 2], rgba[s + 3]);
                }
        }

        public void LoadRawTextureData(byte[] data)
        {
            if (data.Length < pixels.Length * 4) throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0, s = 0; i < pixels.Length; i++, s += 4)
                pixels[i] = format == TextureFormat.ARGB32 ? new Color32(data[s + 1], data[s + 2], data[s + 3], data[s]) : new Color32(data[s], data[s + 1], data[s + 2], data[s + 3]);
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            var rt = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j, dx = destX + i, dy = destY + j;
                    if (dx < 0 || dy < 0 || dx >= w || dy >= h) continue;
                    bool inside = rt != null && sx >= 0 && sy >= 0 && sx < rt.w && sy < rt.h;
                    // With no active RenderTexture, Unity reads the screen, but here every pixel
                    // becomes transparent black. A RenderTexture's own pixels stay blank because
                    // nothing draws into them.
                    pixels[dy * w + dx] = inside ? rt.pixels[sy * rt.w + sx] : new Color32(0, 0, 0, 0);
                }
        }
    }

    public partial class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { name = ""; Allocate(width, height); }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite { name = "", texture = texture, rect = rect };
        }
    }
}
