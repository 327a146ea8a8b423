// Stand-in for the Unity engine's Rigidbody (UnityEngine): a body's mass, velocities and settings, as plain state. There is
// no simulation: forces and torques change the velocities (as one physics step would for Force and Acceleration) and
// nothing moves the body by itself.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        [field: SerializeField]
        public float mass { get; set; } = 1f;

        public Vector3 velocity { get; set; }

        public Vector3 angularVelocity { get; set; }

        [field: SerializeField]
        public float angularDrag { get; set; } = 0.05f;

        [field: SerializeField]
        public bool useGravity { get; set; } = true;

        [field: SerializeField]
        public bool isKinematic { get; set; }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void MoveRotation(Quaternion rot)
        {
            rotation = rot;
        }

        private Vector3 VelocityChange(Vector3 amount, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Impulse:
                    return amount / mass;
                case ForceMode.VelocityChange:
                    return amount;
                case ForceMode.Acceleration:
                    return amount * Time.fixedDeltaTime;
                default:
                    return amount * Time.fixedDeltaTime / mass;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                velocity += VelocityChange(force, mode);
            }
        }

        // The torque is taken about a unit inertia on every axis.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                angularVelocity += VelocityChange(torque, mode);
            }
        }

        // A push away from the explosion, fading to nothing at its radius, plus upwardsModifier lifting the push's origin.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 origin = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 offset = transform.position - origin;
            float distance = offset.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
            {
                return;
            }
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce(offset.normalized * explosionForce * falloff, mode);
        }
    }
}
