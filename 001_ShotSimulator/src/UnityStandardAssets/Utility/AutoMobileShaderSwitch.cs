using System;
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class AutoMobileShaderSwitch : MonoBehaviour
    {
        /// <summary>
        /// Pairs of shaders, each pairing an original with its replacement.
        /// </summary>
        [SerializeField] private ReplacementList m_ReplacementList;                        // The list of shader replacements


        [Serializable]
        public class ReplacementDefinition
        {
            public Shader original;                                       // The original shader type. Can be null
            public Shader replacement;                                    // The replacement Shader
        }

        [Serializable]
        public class ReplacementList
        {
            // This is a utility class used to define a list of replacement shaders
            public ReplacementDefinition[] items = new ReplacementDefinition[0];   // The item in the list
        }


        private void OnEnable()
        {
           
        }
    }
}
