// Stand-in for the Unity engine's WebCamTexture (UnityEngine): a camera that plays the image files (PNG, JPG, BMP...) of the
// folder named by the environment variable UNITY_WEBCAM_FOLDER, in file name order, looping. It is the one device, named
// after the folder. While playing, each frame of the engine brings the next picture; its size is the picture's size. A
// picture file written anew while the camera plays is read again, as a camera sees the scene in front of it change.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class WebCamTexture : Texture
    {
        private static readonly Dictionary<string, (DateTime, Texture2D)> s_Frames = new Dictionary<string, (DateTime, Texture2D)>();

        private int m_StartFrame;
        private readonly List<string> m_Files = new List<string>();

        public WebCamTexture(int requestedWidth, int requestedHeight) : this(null, requestedWidth, requestedHeight, 30)
        {
        }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) : this(deviceName, requestedWidth, requestedHeight, 30)
        {
        }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = string.IsNullOrEmpty(deviceName) && devices.Length > 0 ? devices[0].name : deviceName;
            this.requestedFPS = requestedFPS;
            m_Width = requestedWidth;
            m_Height = requestedHeight;
        }

        private static string Folder
        {
            get { return Environment.GetEnvironmentVariable("UNITY_WEBCAM_FOLDER"); }
        }

        public static WebCamDevice[] devices
        {
            get
            {
                string folder = Folder;
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                {
                    return new WebCamDevice[0];
                }
                return new[] { new WebCamDevice(Path.GetFileName(Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar))) };
            }
        }

        public string deviceName { get; set; }

        public float requestedFPS { get; set; }

        public bool isPlaying { get; private set; }

        // True in every frame after Play while playing: each frame brings a new picture.
        public bool didUpdateThisFrame
        {
            get { return isPlaying && Time.frameCount > m_StartFrame; }
        }

        // Starts the camera on the pictures the folder holds now.
        public void Play()
        {
            if (isPlaying)
            {
                return;
            }
            isPlaying = true;
            m_StartFrame = Time.frameCount;
            m_Files.Clear();
            if (devices.Length > 0 && devices[0].name == deviceName)
            {
                foreach (string file in Directory.GetFiles(Folder))
                {
                    if (LoadFrame(file) != null)
                    {
                        m_Files.Add(file);
                    }
                }
                m_Files.Sort(StringComparer.Ordinal);
            }
        }

        public void Stop()
        {
            isPlaying = false;
        }

        // The picture of the current frame, or none when the folder holds no picture of this device.
        private Texture2D CurrentFrame
        {
            get
            {
                if (!isPlaying || m_Files.Count == 0)
                {
                    return null;
                }
                return LoadFrame(m_Files[Math.Max(0, Time.frameCount - m_StartFrame - 1) % m_Files.Count]);
            }
        }

        private static Texture2D LoadFrame(string file)
        {
            DateTime written = File.GetLastWriteTimeUtc(file);
            if (!s_Frames.TryGetValue(file, out (DateTime written, Texture2D frame) loaded) || loaded.written != written)
            {
                loaded = (written, new Texture2D(0, 0));
                if (!loaded.frame.LoadImage(File.ReadAllBytes(file)))
                {
                    loaded.frame = null;
                }
                s_Frames[file] = loaded;
            }
            return loaded.frame;
        }

        public override int width
        {
            get { return CurrentFrame != null ? CurrentFrame.width : m_Width; }
        }

        public override int height
        {
            get { return CurrentFrame != null ? CurrentFrame.height : m_Height; }
        }

        internal override Color32[] GpuPixels
        {
            get
            {
                Texture2D frame = CurrentFrame;
                if (frame != null)
                {
                    return frame.CpuPixels;
                }
                if (m_Gpu.Length != m_Width * m_Height)
                {
                    m_Gpu = new Color32[m_Width * m_Height];
                }
                return m_Gpu;
            }
        }

        public Color[] GetPixels()
        {
            Color32[] pixels = GpuPixels;
            Color[] colors = new Color[pixels.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = pixels[i];
            }
            return colors;
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])GpuPixels.Clone();
        }
    }
}
