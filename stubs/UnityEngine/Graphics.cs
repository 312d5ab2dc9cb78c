// Stand-in for the Unity engine's textures, cameras, canvas and audio. Textures keep real pixels and
// encode real PNG/JPG bytes (SixLabors.ImageSharp); the renderer is plain: cameras draw nothing, so a
// render target read back with ReadPixels stays blank. Audio plays nothing.
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>Pixels row by row from the bottom left, as in Unity.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new System.ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available");
            colors.CopyTo(pixels, 0);
        }

        /// <summary>Uploads to the graphics card in Unity; the pixels here are already the texture.</summary>
        public void Apply() { }

        /// <summary>Copies the active render target, which the plain renderer leaves blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
                for (int x = 0; x < (int)source.width && destX + x < width; x++)
                    SetPixel(destX + x, destY + y, Color.black);
        }

        public byte[] EncodeToPNG() { return Encode(true); }
        public byte[] EncodeToJPG() { return Encode(false); }

        byte[] Encode(bool png)
        {
            // Image rows go from the top.
            byte[] rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = GetPixel(x, height - 1 - y);
                    int i = (y * width + x) * 4;
                    rgba[i] = ColorUtility.Byte(c.r);
                    rgba[i + 1] = ColorUtility.Byte(c.g);
                    rgba[i + 2] = ColorUtility.Byte(c.b);
                    rgba[i + 3] = ColorUtility.Byte(c.a);
                }
            using (var image = Image.LoadPixelData<Rgba32>(rgba, width, height))
            using (var stream = new MemoryStream())
            {
                if (png) image.SaveAsPng(stream); else image.SaveAsJpeg(stream);
                return stream.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>The renderer is plain: nothing is drawn into the target.</summary>
        public void Render() { }
    }

    public class Canvas : Behaviour { }

    public class AudioSource : Behaviour
    {
        /// <summary>There is no sound here.</summary>
        public void Play() { }
    }
}
