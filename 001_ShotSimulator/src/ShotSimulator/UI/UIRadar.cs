using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ShotSimulator.UI
{
    /// <summary>
    /// Radar chart of a drill's metrics: one spoke per GraphData, clockwise from the top. The
    /// filled polygon reaches along each spoke as far as its Rate (0 at the centre, 1 at the rim
    /// of the rect), and a copy of labelTemplate past each tip shows the spoke's description.
    /// </summary>
    public class UIRadar : MaskableGraphic
    {
        public Text labelTemplate;
        /// <summary>
        /// How far beyond the rim the labels stand.
        /// </summary>
        public float labelOffset = 40f;

        private GraphData[] m_Datas = new GraphData[0];
        private readonly List<Text> m_Labels = new List<Text>();

        private float Radius => Mathf.Min(rectTransform.rect.width, rectTransform.rect.height) / 2;

        public void RefeshRadarGraph(GraphData[] datas)
        {
            m_Datas = datas;
            foreach (var label in m_Labels)
            {
                Destroy(label.gameObject);
            }
            m_Labels.Clear();

            for (int i = 0; i < datas.Length; i++)
            {
                Text label = Instantiate(labelTemplate, transform);
                label.gameObject.SetActive(true);
                label.text = datas[i]._desc;
                label.rectTransform.localPosition = rectTransform.rect.center + SpokeDirection(i) * (Radius + labelOffset);
                m_Labels.Add(label);
            }
            SetVerticesDirty();
        }

        private Vector2 SpokeDirection(int index)
        {
            float angle = (90 - 360f * index / m_Datas.Length) * Mathf.Deg2Rad;
            return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        }

        /// <summary>
        /// A fan of triangles from the centre through the tip of every spoke.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            UIVertex vertex = UIVertex.simpleVert;
            vertex.color = color;
            vertex.position = rectTransform.rect.center;
            vh.AddVert(vertex);
            for (int i = 0; i < m_Datas.Length; i++)
            {
                vertex.position = rectTransform.rect.center + SpokeDirection(i) * (Radius * m_Datas[i].Rate);
                vh.AddVert(vertex);
            }
            for (int i = 0; i < m_Datas.Length; i++)
            {
                vh.AddTriangle(0, i + 1, (i + 1) % m_Datas.Length + 1);
            }
        }
    }
}
