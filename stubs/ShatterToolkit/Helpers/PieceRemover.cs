// Stand-in for the Shatter Toolkit's PieceRemover (ShatterToolkit.Helpers): a piece of generation
// startAtGeneration or later (by its ShatterTool) is destroyed timeDelay seconds after it starts.
using UnityEngine;

namespace ShatterToolkit.Helpers
{
    public class PieceRemover : MonoBehaviour
    {
        public int startAtGeneration = 3;
        public float timeDelay = 5.0f;

        void Start()
        {
            ShatterTool shatterTool = GetComponent<ShatterTool>();
            if (shatterTool != null && shatterTool.Generation >= startAtGeneration) Destroy(gameObject, timeDelay);
        }
    }
}
