// Stand-in for the Unity engine's RenderTexture (UnityEngine): a texture drawn into on the GPU (by Graphics.Blit), read back
// by Texture2D.ReadPixels while it is the active one. Temporary ones are pooled by size.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> s_Pool = new List<RenderTexture>();

        public static RenderTexture active { get; set; }

        private RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            m_Gpu = new Color32[width * height];
        }

        // A free pooled texture of that size, or a new one.
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            RenderTexture texture = s_Pool.Find(t => t.width == width && t.height == height);
            if (texture != null)
            {
                s_Pool.Remove(texture);
                return texture;
            }
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_Pool.Contains(temp))
            {
                s_Pool.Add(temp);
            }
        }
    }
}
