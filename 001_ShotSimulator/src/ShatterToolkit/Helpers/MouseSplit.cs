/*
 * Turns a left-button drag into a cutting plane: on release it samples points along the dragged
 * line, and the first ray that hits gets a Split message with one plane.
 */
using UnityEngine;

namespace ShatterToolkit.Helpers
{
    public class MouseSplit : MonoBehaviour
    {
        public int raycastCount = 5;
        protected bool started;
        protected Vector3 start;
        protected Vector3 end;

        public void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                start = Input.mousePosition;
                started = true;
            }
            
            // started keeps a release with no recorded press from splitting.
            if (Input.GetMouseButtonUp(0) && started)
            {
                end = Input.mousePosition;
                Camera camera = Camera.main;
                Vector3 delta = camera.ScreenToWorldPoint(new Vector3(end.x, end.y, camera.nearClipPlane)) - camera.ScreenToWorldPoint(new Vector3(start.x, start.y, camera.nearClipPlane));
                for (int i = 0; i < raycastCount; ++i)
                {
                    // With 5 rays the fractions are 0, 0.2, 0.4, 0.6 and 0.8, so end itself is
                    // never sampled.
                    Ray ray = camera.ScreenPointToRay(Vector3.Lerp(start, end, (float)i / (float)raycastCount));
                    RaycastHit hitInfo;
                    if (Physics.Raycast(ray, out hitInfo))
                    {
                        // The plane contains both the drag direction and the ray, passing through
                        // the hit point.
                        Plane plane = new Plane(Vector3.Normalize(Vector3.Cross(delta, ray.direction)), hitInfo.point);
                        hitInfo.collider.SendMessage("Split", new Plane[1] { plane }, SendMessageOptions.DontRequireReceiver);
                        break;
                    }
                }
                started = false;
            }
        }
    }
}
