/*
 * Lets a broken object remove its own GameObject on request.
 */
using UnityEngine;

namespace ShotSimulator.Target
{
    public class BaseBroken : MonoBehaviour
    {
        public void DestroyBrokenGameObject()
        {
            Destroy(gameObject);
        }
    }
}
