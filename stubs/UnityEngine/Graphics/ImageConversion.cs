// Stand-in for the Unity engine's ImageConversion (UnityEngine): PNG encoding and image decoding of Texture2D, through
// ImageSharp. Images are stored top row first, textures bottom row first.
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            Color32[] pixels = tex.CpuPixels;
            using (Image<Rgba32> image = new Image<Rgba32>(tex.width, tex.height))
            {
                for (int y = 0; y < tex.height; y++)
                {
                    for (int x = 0; x < tex.width; x++)
                    {
                        Color32 c = pixels[y * tex.width + x];
                        image[x, tex.height - 1 - y] = new Rgba32(c.r, c.g, c.b, c.a);
                    }
                }
                using (MemoryStream stream = new MemoryStream())
                {
                    image.SaveAsPng(stream);
                    return stream.ToArray();
                }
            }
        }

        // Replaces the texture's size and pixels with the PNG or JPG image in data; false when data is no image.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            int width;
            int height;
            Color32[] pixels = Decode(data, out width, out height);
            if (pixels == null)
            {
                return false;
            }
            tex.SetImage(width, height, pixels);
            return true;
        }

        internal static Color32[] Decode(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            Image<Rgba32> image;
            try
            {
                // ImageSharp also decodes formats such as BMP and GIF, so LoadImage here accepts
                // data that Unity's LoadImage, which reads PNG and JPG only, would reject.
                image = Image.Load<Rgba32>(data);
            }
            catch (UnknownImageFormatException)
            {
                return null;
            }
            catch (InvalidImageContentException)
            {
                return null;
            }
            using (image)
            {
                width = image.Width;
                height = image.Height;
                Color32[] pixels = new Color32[width * height];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Rgba32 p = image[x, height - 1 - y];
                        pixels[y * width + x] = new Color32(p.R, p.G, p.B, p.A);
                    }
                }
                return pixels;
            }
        }
    }
}
