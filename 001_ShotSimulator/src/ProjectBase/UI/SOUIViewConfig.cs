/*
 * Asset describing one UI view: its name, prefab asset, layer, cache rule, and covering and
 * refresh flags. UIManager indexes these assets by viewName.
 */
using UnityEngine;

namespace ProjectBase.UI
{
    [CreateAssetMenu(menuName = "ScriptableObject/UI view config")]
    public class SOUIViewConfig : ScriptableObject
    {

        public string viewName;
        public UIViewLayer viewLayer;
        public UIViewCacheScheme cacheScheme;
        public string assetName;
        public bool coverScreen;
        public bool alwaysUpdate;
        public bool unique = true;
    }
}
