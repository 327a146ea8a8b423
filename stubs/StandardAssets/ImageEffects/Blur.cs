// Stand-in for Unity Standard Assets' Blur image effect (UnityStandardAssets.ImageEffects): a camera's blur
// settings as plain state (nothing is rendered); more iterations blur more, enabled switches it.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour
    {
        public int iterations = 3;
    }
}
