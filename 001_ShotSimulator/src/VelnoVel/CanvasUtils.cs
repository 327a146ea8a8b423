using UnityEngine;

namespace VelnoVel
{
    public static class CanvasUtils
    {
        /// <summary>
        /// Draws target above baseObj: target's canvas takes the sorting order of baseObj's canvas
        /// plus plus.
        /// </summary>
        public static void PlusSortOrder(this GameObject baseObj, GameObject target, int plus = 1)
        {
            Canvas baseCanvas = baseObj.GetComponentInParent<Canvas>();
            Canvas targetCanvas = target.GetComponentInChildren<Canvas>();
            targetCanvas.overrideSorting = true;
            targetCanvas.sortingOrder = (baseCanvas ? baseCanvas.sortingOrder : 0) + plus;
        }
    }
}
