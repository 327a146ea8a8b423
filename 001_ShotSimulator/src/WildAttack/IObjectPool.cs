/*
 * Object pool contract to initialise, fetch a GameObject and recycle everything.
 */
using UnityEngine;

namespace WildAttack
{
    public interface IObjectPool
    {
        void Init();
        GameObject GetGameObject();
        void RecycleAll();
    }
}
