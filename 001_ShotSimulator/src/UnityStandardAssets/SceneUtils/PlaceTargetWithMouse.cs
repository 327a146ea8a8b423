using UnityEngine;


namespace UnityStandardAssets.SceneUtils
{
    public class PlaceTargetWithMouse : MonoBehaviour
    {
        public float surfaceOffset = 1.5f;
        public GameObject setTargetOn;              // use an object which implements a SetTarget function to receive this component's transform as the new target


        private void Update()
        {
            if (!Input.GetMouseButtonDown (0)) {
                return;
            }
            RaycastHit hit;
            if (!Physics.Raycast (Camera.main.ScreenPointToRay (Input.mousePosition), out hit)) {          // shoot a raycast from the camera to find the object being clicked
                return;
            }
            // Sits the object off the hit surface along its normal. With 1.5, a hit on flat ground
            // puts it 1.5 units above the hit point.
            transform.position = hit.point + hit.normal * surfaceOffset;        // place this object on the surface of the object hit, with an optional offset
            if (setTargetOn != null) {          // if an object was specified to receive the message to change target, fire that message
                // Delivered by method name. The receiver needs a SetTarget method that accepts a
                // Transform.
                setTargetOn.SendMessage ("SetTarget", transform);
            }
        }
    }
}
