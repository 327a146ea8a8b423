// Stand-in for the Unity engine's Graphics (UnityEngine): Blit copies a texture's GPU pixels into a render texture, scaled
// to its size. The stand-in runs no shaders, so a material's pass draws the source unchanged, and there is no screen to
// draw to.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (dest == null)
            {
                return;
            }
            Color32[] pixels = source.GpuPixels;
            int sw = source.width;
            int sh = source.height;
            int dw = dest.width;
            int dh = dest.height;
            for (int y = 0; y < dh; y++)
            {
                for (int x = 0; x < dw; x++)
                {
                    dest.m_Gpu[y * dw + x] = sw == dw && sh == dh ? pixels[y * sw + x] : (Color32)source.Sample(pixels, sw, sh, (x + 0.5f) / dw, (y + 0.5f) / dh);
                }
            }
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            Blit(source, dest);
        }
    }
}
