/*
 * Spins the Rigidbody about axis at angularVelocity degrees per second through MoveRotation.
 */
using UnityEngine;

namespace ShatterToolkit.Examples
{
    [RequireComponent(typeof(Rigidbody))]
    public class RotateRigidbody : MonoBehaviour
    {
        public Vector3 axis = Vector3.up;
        public float angularVelocity = 7.0f;
        protected Rigidbody rb;

        public void Start()
        {
            rb = GetComponent<Rigidbody>();
        }

        public void FixedUpdate()
        {
            // At 7°/s and a 0.02 s step this is 0.14° per tick; right-multiplying applies it about
            // the body's local axis.
            Quaternion rotation = Quaternion.AngleAxis(angularVelocity * Time.fixedDeltaTime, axis);
            rb.MoveRotation(rb.rotation * rotation);
        }
    }
}
