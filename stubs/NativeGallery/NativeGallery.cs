// Stand-in for the NativeGallery plugin (yasirkula, global namespace): this machine has no gallery, so picking
// an image answers at once that none was picked (a null path). LoadImageAtPath loads an image file into a
// Texture2D, scaled down (keeping its aspect) so its longer side is at most maxSize (<= 0: no limit); null where
// the file is missing or no image.
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public delegate void MediaPickCallback(string path);

    public static void GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        callback?.Invoke(null);
    }

    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
    {
        if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath)) return null;
        Texture2D source = new Texture2D(2, 2);
        if (!source.LoadImage(File.ReadAllBytes(imagePath))) return null;
        int longer = Mathf.Max(source.width, source.height);
        if (maxSize <= 0 || longer <= maxSize) return source;

        int width = Mathf.Max(1, source.width * maxSize / longer);
        int height = Mathf.Max(1, source.height * maxSize / longer);
        Color[] from = source.GetPixels();
        Color[] to = new Color[width * height];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                to[y * width + x] = from[(y * source.height / height) * source.width + x * source.width / width];
            }
        }
        Texture2D scaled = new Texture2D(width, height);
        scaled.SetPixels(to);
        scaled.Apply();
        return scaled;
    }
}
