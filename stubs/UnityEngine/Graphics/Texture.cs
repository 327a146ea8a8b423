// Stand-in for the Unity engine's Texture (UnityEngine): the base of the textures. Each holds the RGBA pixels that the GPU
// would see, in Unity's order (rows from the bottom), and a native handle that names it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        private static readonly Dictionary<IntPtr, WeakReference<Texture>> s_Handles = new Dictionary<IntPtr, WeakReference<Texture>>();
        private static int s_NextHandle;

        private IntPtr m_Handle;

        internal int m_Width;
        internal int m_Height;

        // The pixels as the GPU sees them (what Graphics.Blit and the UI read).
        internal Color32[] m_Gpu = new Color32[0];

        public virtual int width
        {
            get { return m_Width; }
        }

        public virtual int height
        {
            get { return m_Height; }
        }

        [field: SerializeField]
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        [field: SerializeField]
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

        // The GPU pixels of the current image: width * height of them.
        internal virtual Color32[] GpuPixels
        {
            get { return m_Gpu; }
        }

        // A handle unique to this texture; Texture2D.CreateExternalTexture finds the texture by it.
        public IntPtr GetNativeTexturePtr()
        {
            if (m_Handle == IntPtr.Zero)
            {
                m_Handle = new IntPtr(++s_NextHandle);
                s_Handles[m_Handle] = new WeakReference<Texture>(this);
            }
            return m_Handle;
        }

        internal static Texture FromNativePtr(IntPtr handle)
        {
            return s_Handles.TryGetValue(handle, out WeakReference<Texture> reference) && reference.TryGetTarget(out Texture texture) ? texture : null;
        }

        // Samples the texture at uv (0..1 from the bottom left): the nearest pixel for Point filtering, else the bilinear
        // mix of the four around it; edges are clamped.
        internal Color Sample(Color32[] pixels, int w, int h, float u, float v)
        {
            float x = u * w - 0.5f;
            float y = v * h - 0.5f;
            if (filterMode == FilterMode.Point)
            {
                return pixels[Mathf.Clamp(Mathf.RoundToInt(y), 0, h - 1) * w + Mathf.Clamp(Mathf.RoundToInt(x), 0, w - 1)];
            }
            int x0 = Mathf.Clamp(Mathf.FloorToInt(x), 0, w - 1);
            int y0 = Mathf.Clamp(Mathf.FloorToInt(y), 0, h - 1);
            int x1 = Mathf.Min(x0 + 1, w - 1);
            int y1 = Mathf.Min(y0 + 1, h - 1);
            float tx = Mathf.Clamp01(x - x0);
            float ty = Mathf.Clamp01(y - y0);
            Color bottom = Mix(pixels[y0 * w + x0], pixels[y0 * w + x1], tx);
            Color top = Mix(pixels[y1 * w + x0], pixels[y1 * w + x1], tx);
            return Mix(bottom, top, ty);
        }

        private static Color Mix(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }
}
