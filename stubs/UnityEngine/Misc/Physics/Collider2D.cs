// Stand-in for the Unity engine's Collider2D (UnityEngine): a 2D area of an object: its RectTransform's rectangle for a UI
// object, else a unit box around its position, scaled by the object's scale.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal bool OverlapPoint(Vector2 point)
        {
            if (transform is RectTransform rect)
            {
                return rect.rect.Contains(rect.InverseTransformPoint(point));
            }
            Vector3 local = transform.InverseTransformPoint(point);
            return Mathf.Abs(local.x) <= 0.5f && Mathf.Abs(local.y) <= 0.5f;
        }
    }
}
