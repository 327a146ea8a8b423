using UnityEngine;

namespace ShotSimulator.Screen
{
    /// <summary>
    /// Holds the screen settings of the Shot Simulator: brightness and saturation, which the
    /// ScreenEffect on the main camera applies (1 leaves the image as it is), and the colour the
    /// drills give their targets, picked by index from the settings toggles.
    /// </summary>
    public class ScreenEffectManager : MonoSingleton<ScreenEffectManager>
    {
        /// <summary>
        /// Target colours in the order of the target colour toggles.
        /// </summary>
        private readonly Color[] m_TargetColors = { Color.yellow, Color.cyan, Color.magenta, Color.white };

        private int m_TargetColorIndex;

        private ScreenEffect m_ScreenEffect;

        /// <summary>
        /// Finds the scene's ScreenEffect, or puts one on the main camera.
        /// </summary>
        public override void InitManager()
        {
            m_ScreenEffect = FindObjectOfType<ScreenEffect>();
            if (m_ScreenEffect == null)
            {
                m_ScreenEffect = Camera.main.gameObject.AddComponent<ScreenEffect>();
            }
        }

        public float GetBrightness()
        {
            return m_ScreenEffect.brightness;
        }

        public void SetBrightness(float value)
        {
            m_ScreenEffect.brightness = value;
        }

        public float GetSaturation()
        {
            return m_ScreenEffect.saturation;
        }

        public void SetSaturation(float value)
        {
            m_ScreenEffect.saturation = value;
        }

        public int GetTargetColorIndex()
        {
            return m_TargetColorIndex;
        }

        public void SetTargetColorIndex(int index)
        {
            m_TargetColorIndex = index;
        }

        public Color GetTargetColor()
        {
            return m_TargetColors[m_TargetColorIndex];
        }
    }
}
