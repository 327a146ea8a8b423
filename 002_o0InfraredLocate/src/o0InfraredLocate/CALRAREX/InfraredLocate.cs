using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using o0InfraredLocate.UnityTool;
using UnityEngine;

namespace o0InfraredLocate.CALRAREX
{
    /// <summary>
    /// Finds the infrared spots in the camera frames: connected areas of pixels at or above the
    /// brightness threshold, inside the camera's area check if it has one, the largest first. In single-spot mode slot 0 holds the largest; in
    /// two-spot mode two slots are filled and each keeps following its spot from frame to frame.
    /// Holds the aim-centre offsets the caller applies to the positions.
    /// </summary>
    public class InfraredLocate
    {
        private readonly o0InfraredCameraHandler cameraHandler;
        private readonly ScreenMap screen;
        private readonly UnityTimeChecker timeChecker;
        /// <summary>The camera's area check (ScreenLocate's PixelCheaker); spots outside it are dropped.</summary>
        private readonly IPixelCheaker pixelCheaker;
        private float brightnessThreshold = 0.8f;

        public InfraredSpot[] InfraredSpotBuffer { get; } = { new InfraredSpot(), new InfraredSpot() };
        public bool bSinglePoint { get; private set; } = true;
        public Vector2 CameraLocationOffset { get; private set; }
        public Vector2 UVOffset { get; private set; }
        /// <summary>The bright areas of the last frame searched.</summary>
        public List<PixelSpotArea> DebugAreas { get; private set; }

        public InfraredLocate(o0InfraredCameraHandler cameraHandler, ScreenMap screen)
        {
            this.cameraHandler = cameraHandler;
            this.screen = screen;
            timeChecker = new UnityTimeChecker();
            pixelCheaker = cameraHandler.GetComponentInChildren<IPixelCheaker>();
        }

        public void SetSinglePoint(bool value) => bSinglePoint = value;

        public bool IsSinglePoint() => bSinglePoint;

        /// <summary>Brightness (0..1) a pixel needs to belong to a spot.</summary>
        public void SetBrightnessThreshold(float value) => brightnessThreshold = value;

        public void SetCameraLocationOffset(Vector2 value) => CameraLocationOffset = value;

        public void SetUVOffset(Vector2 value) => UVOffset = value;

        public void ResetCenterOffset()
        {
            CameraLocationOffset = Vector2.zero;
            UVOffset = Vector2.zero;
        }

        /// <summary>
        /// Offset of a point from the screen centre: in camera pixels for "CameraLocation", else
        /// in screen units (0..1). In single-spot mode it becomes the offset in effect at once.
        /// </summary>
        public Vector2 GetCenterOffset(Vector2 point, string type)
        {
            if (type == "CameraLocation")
            {
                var cameraOffset = point - screen.TransformToCamera(new Vector2(0.5f, 0.5f) * screen.UVSize);
                if (bSinglePoint) CameraLocationOffset = cameraOffset;
                return cameraOffset;
            }
            var uvOffset = point - new Vector2(0.5f, 0.5f);
            if (bSinglePoint) UVOffset = uvOffset;
            return uvOffset;
        }

        /// <summary>
        /// Takes one camera frame (rows from the bottom, CameraWidth × CameraHeight pixels). While
        /// the time check is not active no spot is found.
        /// </summary>
        public void InfraredUpdate(Color[] pixels)
        {
            if (!timeChecker.IsActive())
            {
                foreach (var spot in InfraredSpotBuffer)
                {
                    spot.Clear();
                }
                DebugAreas = null;
                return;
            }
            LocateSpots(pixels);
        }

        private void LocateSpots(Color[] pixels)
        {
            DebugAreas = FindAreas(pixels, cameraHandler.CameraWidth, cameraHandler.CameraHeight);
            var found = DebugAreas.Where(a => pixelCheaker == null || !pixelCheaker.OutArea2D(a.Centre.o0Vector(), cameraHandler.CameraSize))
                .OrderByDescending(a => a.Pixels0.Count).Take(bSinglePoint ? 1 : 2).Select(a => a.Centre).ToList();
            var slots = new Vector2?[InfraredSpotBuffer.Length];
            if (bSinglePoint)
            {
                if (found.Count > 0) slots[0] = found[0];
            }
            else
            {
                // A spot within the tracking distance of a slot's last place stays in that slot.
                for (int i = 0; i < slots.Length && found.Count > 0; i++)
                {
                    var last = InfraredSpotBuffer[i].CameraLocation;
                    if (!last.HasValue) continue;
                    var nearest = found.OrderBy(c => Vector2.Distance(c, last.Value)).First();
                    if (Vector2.Distance(nearest, last.Value) <= InfraredSpot.MinVerifyLength)
                    {
                        slots[i] = nearest;
                        found.Remove(nearest);
                    }
                }
                // New spots fill the free slots from the right of the image to the left.
                foreach (var centre in found.OrderByDescending(c => c.x))
                {
                    var free = System.Array.FindIndex(slots, s => !s.HasValue);
                    slots[free] = centre;
                }
            }
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].HasValue) InfraredSpotBuffer[i].Set(slots[i].Value, screen);
                else InfraredSpotBuffer[i].Clear();
            }
        }

        /// <summary>
        /// Groups the pixels at or above the threshold into 8-connected areas.
        /// </summary>
        private List<PixelSpotArea> FindAreas(Color[] pixels, int width, int height)
        {
            var brightness = new float[pixels.Length];
            Parallel.For(0, pixels.Length, i => brightness[i] = pixels[i].Brightness());
            bool Bright(int x, int y) => x >= 0 && y >= 0 && x < width && y < height && brightness[x + y * width] >= brightnessThreshold;

            var areas = new List<PixelSpotArea>();
            var visited = new bool[pixels.Length];
            var stack = new Stack<int>();
            for (int start = 0; start < width * height; start++)
            {
                if (visited[start] || brightness[start] < brightnessThreshold) continue;
                var area = new PixelSpotArea();
                visited[start] = true;
                stack.Push(start);
                while (stack.Count > 0)
                {
                    int index = stack.Pop(), x = index % width, y = index / width;
                    area.Add(x, y, brightness[index], !Bright(x - 1, y) || !Bright(x + 1, y) || !Bright(x, y - 1) || !Bright(x, y + 1));
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        for (int dx = -1; dx <= 1; dx++)
                        {
                            if (Bright(x + dx, y + dy) && !visited[x + dx + (y + dy) * width])
                            {
                                visited[x + dx + (y + dy) * width] = true;
                                stack.Push(x + dx + (y + dy) * width);
                            }
                        }
                    }
                }
                areas.Add(area);
            }
            return areas;
        }
    }
}
