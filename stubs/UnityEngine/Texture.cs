// Stand-in for the engine's textures (renderer, not rebuilt): pixels kept in memory, bottom row
// first as in Unity; PNG files are written and read for real through StbImageWriteSharp and
// StbImageSharp. A RenderTexture holds what a camera drew, which is nothing: it stays clear.
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        internal readonly Color[] pixels;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public static RenderTexture active { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;
        private readonly bool opaque;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored here; Unity builds mipmap levels when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            opaque = textureFormat == TextureFormat.RGB24;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        /// <summary>
        /// Empty here, since pixels are read straight from memory; Unity uploads the changed pixels
        /// to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>Copies the source rect of the active RenderTexture to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            // With no active RenderTexture this stub gives clear pixels; Unity reads from the
            // screen instead.
            var from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    Color color = from != null && sx < from.width && sy < from.height ? from.pixels[sy * from.width + sx] : Color.clear;
                    if (opaque) color.a = 1f;
                    SetPixel(destX + x, destY + y, color);
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[(height - 1 - y) * width + x];
                    int at = (y * width + x) * 4;
                    data[at] = Byte(c.r);
                    data[at + 1] = Byte(c.g);
                    data[at + 2] = Byte(c.b);
                    data[at + 3] = Byte(c.a);
                }
            }
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        /// <summary>Decodes PNG or JPG data; the texture takes the image's size.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (System.Exception)
            {
                return false;
            }
            width = image.Width;
            height = image.Height;
            pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int at = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color(image.Data[at] / 255f, image.Data[at + 1] / 255f, image.Data[at + 2] / 255f, image.Data[at + 3] / 255f);
                }
            }
            return true;
        }

        private static byte Byte(float value) => (byte)Mathf.RoundToInt(Mathf.Clamp01(value) * 255f);
    }
}
