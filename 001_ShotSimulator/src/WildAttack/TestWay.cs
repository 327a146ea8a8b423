/*
 * Sets up one waypoint marker: Init names it from zero-based group and point indices, places it at
 * height 30, scales and colours it, moves it to the "WayPoint" layer, then drops it onto the
 * ground found by a downward raycast.
 */
using UnityEngine;

namespace WildAttack
{
    public class TestWay : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {

        }
        public void Init(int i, int k, Vector2 pos, Color color)
        {
            // Indices are shown one-based, so group 0, point 0 is named "wayPoint1_1".
            gameObject.name = string.Format("wayPoint{0}_{1}", i + 1, k + 1);
            transform.position = new Vector3(pos.x, 30, pos.y);
            transform.localScale = Vector3.one * 2;
            // The shared material is set to white for all users, and the .material access then
            // gives this renderer its own copy with the group colour.
            transform.GetComponent<Renderer>().sharedMaterial.color = Color.white;
            transform.GetComponent<Renderer>().material.color = color;
            gameObject.layer = LayerMask.NameToLayer("WayPoint");
            Ray ray = new Ray(new Vector3(transform.position.x, 30, transform.position.z), -transform.up);
            RaycastHit hit = new RaycastHit();
            // The ray runs 100 units down from height 30 and hits only the "Plane" layer; on a
            // miss the marker stays at height 30.
            bool result = Physics.Raycast(ray, out hit, 100f, 1 << LayerMask.NameToLayer("Plane"));
            if (result == true)
            {
                transform.position = hit.point;
            }
        }
        // Update is called once per frame
        void Update()
        {

        }
    }
}
