using System.Collections.Generic;
using UnityEngine;
using VelnoVel;

/// <summary>
/// The prefabs the scenes build from code, by name, loaded once from Resources "Prefabs/Views/".
/// </summary>
public class SceneResourceManager : Singleton<SceneResourceManager>
{
    private readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

    public GameObject GetPrefab(string name)
    {
        if (!_prefabs.TryGetValue(name, out GameObject prefab) || !prefab)
        {
            prefab = Resources.Load<GameObject>("Prefabs/Views/" + name);
            _prefabs[name] = prefab;
        }
        return prefab;
    }
}
