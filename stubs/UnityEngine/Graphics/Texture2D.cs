// Stand-in for the Unity engine's Texture2D (UnityEngine): a readable texture. Its pixels are kept as 8-bit RGBA, rows from
// the bottom; GetPixels/SetPixels work on the CPU copy and Apply uploads it to the GPU copy that Blit and the UI see.
using System;
using Unity.Collections;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        // The CPU copy, what GetPixels and SetPixels read and write.
        private Color32[] m_Cpu;

        // The texture whose GPU pixels an external texture shows.
        private Texture m_External;

        // A blank placeholder, as Resources gives for art.
        private Texture2D() : this(0, 0)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = width;
            m_Height = height;
            format = textureFormat;
            m_Cpu = new Color32[width * height];
            m_Gpu = new Color32[width * height];
        }

        public TextureFormat format { get; private set; }

        // A texture that shows the pixels of the texture behind the native handle.
        public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipChain, bool linear, IntPtr nativeTex)
        {
            Texture2D texture = new Texture2D(width, height, format, mipChain, linear);
            texture.m_External = FromNativePtr(nativeTex);
            return texture;
        }

        internal override Color32[] GpuPixels
        {
            get
            {
                if (m_External != null && m_External.width == m_Width && m_External.height == m_Height)
                {
                    return m_External.GpuPixels;
                }
                return m_Gpu;
            }
        }

        public Color[] GetPixels()
        {
            return GetPixels(0);
        }

        // The texture keeps no mipmaps, so level 0 is the only one.
        public Color[] GetPixels(int miplevel)
        {
            if (miplevel != 0)
            {
                throw new ArgumentException("Invalid mip level " + miplevel + ": the texture has one level.");
            }
            Color[] colors = new Color[m_Cpu.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = m_Cpu[i];
            }
            return colors;
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])m_Cpu.Clone();
        }

        // The CPU pixels themselves: writes to the array change the texture.
        public NativeArray<T> GetPixelData<T>(int mipLevel) where T : struct
        {
            if (typeof(T) != typeof(Color32) || mipLevel != 0)
            {
                throw new ArgumentException("The stand-in keeps mip level 0 of 8-bit RGBA pixels, read as Color32.");
            }
            return new NativeArray<T>((T[])(object)m_Cpu);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
            {
                m_Cpu[y * m_Width + x] = color;
            }
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, m_Width, m_Height, colors);
        }

        // A block of blockWidth x blockHeight pixels, rows from the bottom, at (x, y).
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    SetPixel(x + col, y + row, colors[row * blockWidth + col]);
                }
            }
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length < m_Cpu.Length)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            Array.Copy(colors, m_Cpu, m_Cpu.Length);
        }

        // The pixel bytes in the texture's format: R, G, B, A for RGBA32; A, R, G, B for ARGB32.
        public byte[] GetRawTextureData()
        {
            byte[] data = new byte[m_Cpu.Length * 4];
            for (int i = 0; i < m_Cpu.Length; i++)
            {
                Color32 c = m_Cpu[i];
                if (format == TextureFormat.ARGB32)
                {
                    data[i * 4] = c.a;
                    data[i * 4 + 1] = c.r;
                    data[i * 4 + 2] = c.g;
                    data[i * 4 + 3] = c.b;
                }
                else
                {
                    data[i * 4] = c.r;
                    data[i * 4 + 1] = c.g;
                    data[i * 4 + 2] = c.b;
                    data[i * 4 + 3] = c.a;
                }
            }
            return data;
        }

        public void LoadRawTextureData(byte[] data)
        {
            if (data.Length < m_Cpu.Length * 4)
            {
                throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            }
            for (int i = 0; i < m_Cpu.Length; i++)
            {
                m_Cpu[i] = format == TextureFormat.ARGB32
                    ? new Color32(data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3], data[i * 4])
                    : new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
            }
        }

        // Copies a rectangle of the active render texture (rows from the bottom) into the CPU pixels at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture active = RenderTexture.active;
            if (active == null)
            {
                Debug.LogError("ReadPixels: no RenderTexture is active, and the stand-in has no screen to read.");
                return;
            }
            Color32[] pixels = active.GpuPixels;
            for (int row = 0; row < (int)source.height; row++)
            {
                for (int col = 0; col < (int)source.width; col++)
                {
                    int sx = (int)source.x + col;
                    int sy = (int)source.y + row;
                    int dx = destX + col;
                    int dy = destY + row;
                    if (sx >= 0 && sy >= 0 && sx < active.width && sy < active.height && dx < m_Width && dy < m_Height)
                    {
                        m_Cpu[dy * m_Width + dx] = pixels[sy * active.width + sx];
                    }
                }
            }
        }

        // Uploads the CPU pixels to the GPU copy.
        public void Apply()
        {
            if (m_Gpu.Length == m_Cpu.Length)
            {
                Array.Copy(m_Cpu, m_Gpu, m_Cpu.Length);
            }
            else
            {
                m_Gpu = (Color32[])m_Cpu.Clone();
            }
        }

        // Replaces size and pixels with a decoded image, on both copies.
        internal void SetImage(int width, int height, Color32[] pixels)
        {
            m_Width = width;
            m_Height = height;
            m_Cpu = pixels;
            m_Gpu = (Color32[])pixels.Clone();
        }

        internal Color32[] CpuPixels
        {
            get { return m_Cpu; }
        }
    }
}
