using UnityEngine;

namespace ShotSimulator.Tests;

// The archery scenes the tests once built here are the Player's now (Player/Scenes.Archery*.cs); what is left is the
// node maker that HomeTests' profile page still uses.
static class GameScenes
{
    /// <summary>Makes the object at path under parent (each missing segment a new object) and adds the components.</summary>
    public static GameObject Node(Transform parent, string path, params Type[] components)
    {
        GameObject go = null;
        foreach (string name in path.Split('/'))
        {
            Transform found = parent ? parent.Find(name) : null;
            go = found ? found.gameObject : new GameObject(name);
            if (!found && parent) go.transform.SetParent(parent, false);
            parent = go.transform;
        }
        foreach (Type c in components) go.AddComponent(c);
        return go;
    }
}
