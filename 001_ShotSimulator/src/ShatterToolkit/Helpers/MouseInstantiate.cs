/*
 * On each left click, spawns prefabToInstantiate at the point under the cursor on the main camera
 * and launches it along the view ray.
 */
using UnityEngine;

namespace ShatterToolkit.Helpers
{
    public class MouseInstantiate : MonoBehaviour
    {
        public GameObject prefabToInstantiate;
        public float speed = 7.0f;

        public void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (prefabToInstantiate != null)
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    Rigidbody rigidbody = Object.Instantiate(prefabToInstantiate, ray.origin, Quaternion.identity).GetComponent<Rigidbody>();
                    // A prefab without a Rigidbody is spawned but left without velocity.
                    if (rigidbody != null)
                    {
                        rigidbody.velocity = ray.direction * speed;
                    }
                }
            }
        }
    }
}
