// Stand-in for UnityEngine's Physics2D and RaycastHit2D (not Unity): queries over the live colliders, settings, ignored pairs.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        internal Collider2D standInCollider;
        internal Rigidbody2D standInRigidbody;
        internal Vector2 standInPoint, standInNormal, standInCentroid;
        internal float standInDistance, standInFraction;

        /// <summary>
        /// These properties are read-only here. In Unity, point, normal, centroid, distance and
        /// fraction on RaycastHit2D can also be set.
        /// </summary>
        public Vector2 point { get { return standInPoint; } }

        public Vector2 normal { get { return standInNormal; } }

        // Where the cast shape's centre was at the hit.
        public Vector2 centroid { get { return standInCentroid; } }

        public float distance { get { return standInDistance; } }

        public float fraction { get { return standInFraction; } }

        public Collider2D collider { get { return standInCollider; } }

        public Rigidbody2D rigidbody { get { return standInRigidbody; } }

        // The body's transform when the collider has one, else the collider's.
        public Transform transform
        {
            get
            {
                if (standInRigidbody != null)
                    return standInRigidbody.transform;
                return standInCollider != null ? standInCollider.transform : null;
            }
        }

        public static implicit operator bool(RaycastHit2D hit) { return hit.standInCollider != null; }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        public static bool queriesHitTriggers { get; set; } = true;

        public static bool queriesStartInColliders { get; set; } = true;

        // ---- casts ----

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return First(Cast(null, 0f, origin, direction, distance, layerMask, minDepth, maxDepth));
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Cast(null, 0f, origin, direction, distance, layerMask, minDepth, maxDepth).ToArray();
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return First(Cast(null, 0f, start, end - start, Geo2D.Len(end - start), layerMask, minDepth, maxDepth));
        }

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Cast(null, 0f, start, end - start, Geo2D.Len(end - start), layerMask, minDepth, maxDepth).ToArray();
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return First(Cast(null, MathF.Max(0f, radius), origin, direction, distance, layerMask, minDepth, maxDepth));
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Cast(null, MathF.Max(0f, radius), origin, direction, distance, layerMask, minDepth, maxDepth).ToArray();
        }

        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return First(Cast(Box(origin, size, angle), 0f, origin, direction, distance, layerMask, minDepth, maxDepth));
        }

        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Cast(Box(origin, size, angle), 0f, origin, direction, distance, layerMask, minDepth, maxDepth).ToArray();
        }

        // ---- overlaps ----

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Overlap(point, 0f, layerMask, minDepth, maxDepth).FirstOrDefault();
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Overlap(point, 0f, layerMask, minDepth, maxDepth).ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Overlap(point, MathF.Max(0f, radius), layerMask, minDepth, maxDepth).FirstOrDefault();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Overlap(point, MathF.Max(0f, radius), layerMask, minDepth, maxDepth).ToArray();
        }

        // ---- ignoring ----

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null)
                return;
            if (ignore)
            {
                (collider1.standInIgnored ??= new HashSet<Collider2D>(ReferenceEqualityComparer.Instance)).Add(collider2);
                (collider2.standInIgnored ??= new HashSet<Collider2D>(ReferenceEqualityComparer.Instance)).Add(collider1);
            }
            else
            {
                collider1.standInIgnored?.Remove(collider2);
                collider2.standInIgnored?.Remove(collider1);
            }
        }

        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            return collider1 != null && collider1.standInIgnored != null && collider1.standInIgnored.Contains(collider2);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
                throw new ArgumentOutOfRangeException(nameof(layer1), "Layer numbers must be between 0 and 31.");
            int[] masks = Physics2DWorld.LayerMasks;
            if (ignore)
            {
                masks[layer1] &= ~(1 << layer2);
                masks[layer2] &= ~(1 << layer1);
            }
            else
            {
                masks[layer1] |= 1 << layer2;
                masks[layer2] |= 1 << layer1;
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return (Physics2DWorld.LayerMasks[layer1 & 31] & (1 << (layer2 & 31))) == 0;
        }

        // ---- the query core ----

        static RaycastHit2D First(List<RaycastHit2D> hits) { return hits.Count > 0 ? hits[0] : default; }

        static Geo2D Box(Vector2 centre, Vector2 size, float angle)
        {
            float rad = angle * MathF.PI / 180f, c = MathF.Cos(rad), s = MathF.Sin(rad);
            Vector2 ax = new Vector2(c, s), ay = new Vector2(-s, c);
            float hx = MathF.Abs(size.x) * 0.5f, hy = MathF.Abs(size.y) * 0.5f;
            var g = new Geo2D();
            g.Rings.Add(new[]
            {
                Geo2D.Map(centre, ax, ay, -hx, -hy), Geo2D.Map(centre, ax, ay, hx, -hy),
                Geo2D.Map(centre, ax, ay, hx, hy), Geo2D.Map(centre, ax, ay, -hx, hy)
            });
            return g.Finish();
        }

        // Colliders a query may report: live, on a layer of the mask, at a depth between the bounds.
        static bool Queryable(Collider2D c, int layerMask, float minDepth, float maxDepth, out Rigidbody2D body)
        {
            body = null;
            if (c == null || (c.isTrigger && !queriesHitTriggers) || (layerMask & (1 << (c.gameObject.layer & 31))) == 0)
                return false;
            if (!Physics2DWorld.IsLive(c, out body))
                return false;
            if (minDepth > float.NegativeInfinity || maxDepth < float.PositiveInfinity)
            {
                float z = c.transform.position.z;
                if (z < minDepth || z > maxDepth)
                    return false;
            }
            return true;
        }

        // A ray (shape null, radius 0), a circle (shape null, radius) or a shape moved from origin along
        // direction; hits sorted by distance. Colliders the cast starts in are hit at distance 0 (when
        // queriesStartInColliders) or not at all. A zero direction only finds those.
        static List<RaycastHit2D> Cast(Geo2D shape, float radius, Vector2 origin, Vector2 direction, float distance,
            int layerMask, float minDepth, float maxDepth)
        {
            var hits = new List<RaycastHit2D>();
            float len = Geo2D.Len(direction);
            bool moving = len > 1e-9f;
            Vector2 d = moving ? direction * (1f / len) : new Vector2(0f, 0f);
            float maxT = moving && distance > 0f ? distance : 0f;
            foreach (Collider2D c in Physics2DWorld.Colliders)
            {
                if (!Queryable(c, layerMask, minDepth, maxDepth, out Rigidbody2D body))
                    continue;
                Geo2D g = c.StandInWorldGeo();
                if (g.IsEmpty)
                    continue;
                float t;
                Vector2 point, normal;
                bool startIn = shape == null ? g.Contains(origin, radius) : Geo2D.Overlap(shape, g);
                if (startIn)
                {
                    if (!queriesStartInColliders)
                        continue;
                    t = 0f;
                    point = origin;
                    normal = -d;
                }
                else if (!moving)
                    continue;
                else if (shape == null)
                {
                    if (!Geo2D.Slab(origin, d, g.MinX - radius, g.MinY - radius, g.MaxX + radius, g.MaxY + radius, out float t0, out _)
                        || t0 > maxT || !g.Cast(origin, d, maxT, radius, out t, out point, out normal))
                        continue;
                }
                else if (!Geo2D.Sweep(shape, d, maxT, g, out t, out point, out normal))
                    continue;
                hits.Add(new RaycastHit2D
                {
                    standInCollider = c, standInRigidbody = body,
                    standInPoint = point, standInNormal = normal, standInCentroid = origin + d * t,
                    standInDistance = t, standInFraction = maxT > 0f && !float.IsInfinity(maxT) ? t / maxT : 0f
                });
            }
            return hits.OrderBy(h => h.standInDistance).ToList();
        }

        static IEnumerable<Collider2D> Overlap(Vector2 point, float radius, int layerMask, float minDepth, float maxDepth)
        {
            var found = new List<Collider2D>();
            foreach (Collider2D c in Physics2DWorld.Colliders)
                if (Queryable(c, layerMask, minDepth, maxDepth, out _) && c.StandInWorldGeo().Contains(point, radius))
                    found.Add(c);
            return found;
        }
    }
}
