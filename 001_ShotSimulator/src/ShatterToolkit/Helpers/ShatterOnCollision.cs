/*
 * Shatters this object at the contact point when it collides hard enough, once cooldownTime has
 * passed since it was created.
 */
using UnityEngine;

namespace ShatterToolkit.Helpers
{
    public class ShatterOnCollision : MonoBehaviour
    {
        public float requiredVelocity = 1.0f;
        public float cooldownTime = 0.5f;
        protected float timeSinceInstantiated = 0.0f;

        public void Update()
        {
            timeSinceInstantiated += Time.deltaTime;
        }

        public void OnCollisionEnter(Collision collision)
        {
            // Collisions in the first cooldownTime seconds are ignored, whatever their speed.
            if (timeSinceInstantiated >= cooldownTime)
            {
                if (collision.relativeVelocity.magnitude >= requiredVelocity)
                {
                    foreach (ContactPoint contactPoint in collision.contacts)
                    {
                        // Only the first contact against the colliding collider is used, and the
                        // method returns after sending.
                        if (contactPoint.otherCollider == collision.collider)
                        {
                            contactPoint.thisCollider.SendMessage("Shatter", contactPoint.point, SendMessageOptions.DontRequireReceiver);
                            return;
                        }
                    }
                }
            }
        }
    }
}
