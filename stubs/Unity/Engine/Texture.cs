// Stand-in for Unity's Texture, Texture2D, TextureFormat, WebCamTexture and WebCamDevice: pixels kept
// in memory (Color32, bottom-left origin), PNG/JPEG through StbImageSharp and StbImageWriteSharp, and a
// camera that gives a blank frame. Nothing is uploaded or drawn.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        // Row by row from the bottom row up, as Unity stores them.
        [System.NonSerialized]
        Color32[] pixels;

        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color32[width * height];
        }

        /// <summary>
        /// Decodes PNG or JPEG bytes and takes the image's size. Returns false when the bytes are not
        /// an image, leaving the texture as it was.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            width = image.Width;
            height = image.Height;
            pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                // The decoded rows run from the top, so row y from the bottom is row height - 1 - y.
                int source = (height - 1 - y) * width * 4;
                for (int x = 0; x < width; x++)
                {
                    int i = source + x * 4;
                    pixels[y * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            byte[] data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                int target = (height - 1 - y) * width * 4;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    int i = target + x * 4;
                    data[i] = c.r;
                    data[i + 1] = c.g;
                    data[i + 2] = c.b;
                    data[i + 3] = c.a;
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Takes a new size, with blank pixels.
        /// </summary>
        public bool Reinitialize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
            return true;
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }

        public Color[] GetPixels()
        {
            Color[] colors = new Color[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                colors[i] = pixels[i];
            }
            return colors;
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = colors[i];
            }
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            Array.Copy(colors, pixels, pixels.Length);
        }

        // There is no GPU copy to update.
        public void Apply()
        {
        }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    /// <summary>
    /// A camera with no picture: the devices are named by the UNITY_CAMERAS setting (comma-separated,
    /// "Front,Back" when unset) and the frame is blank, of the asked size.
    /// </summary>
    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices
        {
            get
            {
                string[] names = (Environment.GetEnvironmentVariable("UNITY_CAMERAS") ?? "Front,Back").Split(',');
                WebCamDevice[] result = new WebCamDevice[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    result[i].name = names[i].Trim();
                }
                return result;
            }
        }

        public string deviceName { get; set; }

        public bool isPlaying { get; private set; }

        public WebCamTexture(int requestedWidth, int requestedHeight, int requestedFPS)
        {
            width = requestedWidth;
            height = requestedHeight;
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
