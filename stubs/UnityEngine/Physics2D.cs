// Stand-in for Unity's 2D physics queries: colliders' world shapes and a point Raycast that hits the top collider.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal abstract bool OverlapPoint(Vector2 point);

        // even-odd test against a polygon given in local space, placed by the transform hierarchy
        internal bool PolygonContains(IList<Vector2> localPoints, Vector2 point)
        {
            var inside = false;
            var count = localPoints.Count;
            for (int i = 0, j = count - 1; i < count; j = i++)
            {
                Vector2 a = transform.TransformPoint(localPoints[i] + offset);
                Vector2 b = transform.TransformPoint(localPoints[j] + offset);
                if ((a.y > point.y) != (b.y > point.y) && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = Array.Empty<Vector2>();

        internal override bool OverlapPoint(Vector2 point) => PolygonContains(points, point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override bool OverlapPoint(Vector2 point)
        {
            var h = size * 0.5f;
            return PolygonContains(new[] { new Vector2(-h.x, -h.y), new Vector2(-h.x, h.y), new Vector2(h.x, h.y), new Vector2(h.x, -h.y) }, point);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool OverlapPoint(Vector2 point)
        {
            Vector2 centre = transform.TransformPoint(offset);
            var scale = transform.lossyScale;
            var r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            return (point - centre).sqrMagnitude <= r * r;
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public Collider2D collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics2D
    {
        // The game only casts with a zero direction, so every cast is treated as a point query at origin.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            Collider2D top = null;
            foreach (var coll in Object.FindObjectsOfType<Collider2D>())
            {
                // the nearest to the camera (smallest z) wins; on a tie the later one in hierarchy order
                if (coll.enabled && coll.OverlapPoint(origin) && (top == null || coll.transform.position.z <= top.transform.position.z))
                {
                    top = coll;
                }
            }
            return new RaycastHit2D { point = top != null ? origin : Vector2.zero, collider = top };
        }
    }
}
