/*
 * Two directions, Horizontal and Vertical; Horizontal is zero.
 */
using UnityEngine;

namespace ShotSimulator.UI.Extend
{
    [AddComponentMenu("UI/Effects/Gradient")]
    public enum Dir
    {
        Horizontal,
        Vertical,
    }
}
