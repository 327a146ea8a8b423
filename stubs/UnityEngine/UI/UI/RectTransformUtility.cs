// Stand-in for the Unity engine's RectTransformUtility (UnityEngine): conversions between screen points and RectTransform rectangles.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // A screen point as a ray: through the camera, or straight into the screen for an overlay canvas (no camera).
        private static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            if (cam != null)
            {
                return cam.ScreenPointToRay(screenPos);
            }
            return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
        }

        // Where the screen point's ray meets the plane of the rectangle, in the rectangle's local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Canvas.FitScreenAbove(rect);
            Ray ray = ScreenPointToRay(cam, screenPoint);
            Vector3 normal = rect.rotation * -Vector3.forward;
            float denominator = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denominator) < 1e-6f)
            {
                return false;
            }
            float distance = Vector3.Dot(rect.position - ray.origin, normal) / denominator;
            if (distance < 0f)
            {
                return false;
            }
            localPoint = rect.InverseTransformPoint(ray.GetPoint(distance));
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            return cam.WorldToScreenPoint(worldPoint);
        }

        // The bounds of child's rectangle and of every rectangle under it, in root's local space.
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            RectTransform[] rects = child.GetComponentsInChildren<RectTransform>();
            if (rects.Length == 0)
            {
                return new Bounds(Vector3.zero, Vector3.zero);
            }
            Bounds b = new Bounds(root.InverseTransformPoint(rects[0].TransformPoint(rects[0].rect.min)), Vector3.zero);
            foreach (RectTransform rt in rects)
            {
                Rect r = rt.rect;
                Vector2[] corners = { r.min, new Vector2(r.xMin, r.yMax), r.max, new Vector2(r.xMax, r.yMin) };
                foreach (Vector2 corner in corners)
                {
                    b.Encapsulate(root.InverseTransformPoint(rt.TransformPoint(corner)));
                }
            }
            return b;
        }
    }
}
