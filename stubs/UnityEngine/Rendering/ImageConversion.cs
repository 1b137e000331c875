// Stand-in for Unity's ImageConversion: Texture2D.LoadImage (PNG/JPG) and EncodeToPNG, rows flipped to Unity's bottom-up order.
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public static partial class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch { return false; }
            if (img == null || img.Data == null) return false;
            tex.SetRgba(img.Data, img.Width, img.Height);
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            var rgba = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var p = tex.pixels[(h - 1 - y) * w + x];
                    int d = (y * w + x) * 4;
                    rgba[d] = p.r; rgba[d + 1] = p.g; rgba[d + 2] = p.b; rgba[d + 3] = p.a;
                }
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WritePng(rgba, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
    }
}
