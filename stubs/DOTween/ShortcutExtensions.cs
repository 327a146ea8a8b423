// Stand-in for DOTween's Transform shortcuts (DG.Tweening.ShortcutExtensions, Demigiant): DO* methods that
// tween a Transform's position, scale or rotation from its value when the tween starts to the end value.
// DOLocalRotate turns each Euler angle the short way round; DOLocalPath moves through the waypoints (after
// the start position) at an even speed, on straight lines or a Catmull-Rom curve.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(duration, target, () =>
            {
                Vector3 start = target.position;
                return t => target.position = start + (endValue - start) * t;
            });
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.position.x, v =>
            {
                Vector3 p = target.position;
                p.x = v;
                target.position = p;
            }, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.localPosition.x, v =>
            {
                Vector3 p = target.localPosition;
                p.x = v;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.localPosition.y, v =>
            {
                Vector3 p = target.localPosition;
                p.y = v;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(duration, target, () =>
            {
                Vector3 start = target.localScale;
                return t => target.localScale = start + (endValue - start) * t;
            });
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.localScale.x, v =>
            {
                Vector3 p = target.localScale;
                p.x = v;
                target.localScale = p;
            }, endValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(duration, target, () =>
            {
                Vector3 start = target.localEulerAngles;
                Vector3 change = new Vector3(ShortAngle(endValue.x - start.x), ShortAngle(endValue.y - start.y), ShortAngle(endValue.z - start.z));
                return t => target.localEulerAngles = start + change * t;
            });
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear)
        {
            return new Tweener(duration, target, () =>
            {
                List<Vector3> points = new List<Vector3> { target.localPosition };
                points.AddRange(path);
                List<Vector3> samples = pathType == PathType.CatmullRom ? CatmullRomSamples(points) : points;
                float[] lengths = new float[samples.Count];
                for (int i = 1; i < samples.Count; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(samples[i - 1], samples[i]);
                return t => target.localPosition = PointAtDistance(samples, lengths, Mathf.Clamp01(t) * lengths[lengths.Length - 1]);
            });
        }

        // The angle difference brought into -180..180.
        static float ShortAngle(float delta)
        {
            delta %= 360f;
            if (delta > 180f) delta -= 360f;
            else if (delta < -180f) delta += 360f;
            return delta;
        }

        // Points along the Catmull-Rom curve through every point (the end points repeat as outer controls).
        static List<Vector3> CatmullRomSamples(List<Vector3> points)
        {
            // The curve is always cut into a fixed 16 straight pieces per segment, where DOTween's
            // DOLocalPath takes a resolution argument for this.
            const int steps = 16;
            List<Vector3> samples = new List<Vector3> { points[0] };
            for (int i = 0; i < points.Count - 1; i++)
            {
                Vector3 p0 = points[Mathf.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Mathf.Min(i + 2, points.Count - 1)];
                for (int s = 1; s <= steps; s++)
                {
                    float u = (float)s / steps;
                    samples.Add(0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u)
                        + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u)));
                }
            }
            return samples;
        }

        static Vector3 PointAtDistance(List<Vector3> samples, float[] lengths, float distance)
        {
            for (int i = 1; i < samples.Count; i++)
            {
                if (lengths[i] < distance) continue;
                float segment = lengths[i] - lengths[i - 1];
                return Vector3.Lerp(samples[i - 1], samples[i], segment > 0f ? (distance - lengths[i - 1]) / segment : 1f);
            }
            return samples[samples.Count - 1];
        }
    }
}
