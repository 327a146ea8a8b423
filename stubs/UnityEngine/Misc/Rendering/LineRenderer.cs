// Stand-in for the Unity engine's LineRenderer (UnityEngine): a line through points, with widths and colours at its ends.
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        [field: SerializeField]
        public Color startColor { get; set; } = Color.white;

        [field: SerializeField]
        public Color endColor { get; set; } = Color.white;

        [field: SerializeField]
        public float startWidth { get; set; } = 1f;

        [field: SerializeField]
        public float endWidth { get; set; } = 1f;

        // Growing the count keeps the points there are and adds points at the origin.
        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

        // Sets the first points, as many as given up to positionCount.
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        }
    }
}
