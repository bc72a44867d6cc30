// Stand-in for UnityEngine's 3D Physics, RaycastHit, Collider and Rigidbody (not Unity): the ray is answered over the 2D colliders.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using StandIn;

namespace UnityEngine
{
    // Base of the colliders. Only the 2D ones exist here, so a 3D ray reports those.
    public class Collider : Behaviour
    {
    }

    public struct RaycastHit
    {
        internal Collider standInCollider;
        internal Transform standInTransform;
        internal Vector3 standInPoint, standInNormal;
        internal float standInDistance;

        public Vector3 point { get { return standInPoint; } }

        public Vector3 normal { get { return standInNormal; } }

        public float distance { get { return standInDistance; } }

        public Collider collider { get { return standInCollider; } }

        public Transform transform { get { return standInTransform; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        // The nearest collider whose flat shape (in its own xy plane) the ray passes through.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 o = ray.origin, d = ray.direction;
            float best = float.PositiveInfinity;
            foreach (Collider2D c in Physics2DWorld.Colliders)
            {
                if (!Physics2DWorld.IsLive(c, out Rigidbody2D body) || (layerMask & (1 << (c.gameObject.layer & 31))) == 0)
                    continue;
                Transform t = c.transform;
                Vector3 lo = t.InverseTransformPoint(o);
                Vector3 ld = t.InverseTransformPoint(o + d) - lo;
                if (MathF.Abs(ld.z) < 1e-9f)
                    continue;
                // the world and local points move alike along the ray, so s is the world distance
                float s = -lo.z / ld.z;
                if (s < 0f || s > maxDistance || s >= best)
                    continue;
                if (!c.StandInLocalGeo().Contains(new Vector2(lo.x + ld.x * s, lo.y + ld.y * s), 0f))
                    continue;
                Vector3 n = t.TransformPoint(new Vector3(0f, 0f, 1f)) - t.TransformPoint(new Vector3(0f, 0f, 0f));
                float ln = n.magnitude;
                n = ln > 1e-9f ? n * (1f / ln) : d * -1f;
                if (n.x * d.x + n.y * d.y + n.z * d.z > 0f)
                    n = n * -1f;
                best = s;
                hitInfo = new RaycastHit
                {
                    standInCollider = c,
                    standInTransform = body != null ? body.transform : t,
                    standInPoint = o + d * s,
                    standInNormal = n,
                    standInDistance = s
                };
            }
            return hitInfo.standInCollider != null;
        }
    }

    // Moves its transform by its velocity each frame, slowed by drag (no gravity: no 3D ground exists).
    public class Rigidbody : Component
    {
        static readonly List<Rigidbody> all = new List<Rigidbody>();

        [NonSerialized] Vector3 linearVelocity;

        public Vector3 velocity
        {
            get { return linearVelocity; }
            set { linearVelocity = value; }
        }

        public float drag { get; set; }

        internal override void StandInAttached() { all.Add(this); }

        internal override void StandInDetached() { all.Remove(this); }

        [ModuleInitializer]
        internal static void StandInInit()
        {
            Host.BeforeUpdate += StandInStep;
        }

        static void StandInStep()
        {
            float dt = Time.deltaTime;
            if (dt <= 0f)
                return;
            foreach (Rigidbody body in all.ToArray())
            {
                GameObject go = body.gameObject;
                if (go == null || go.standInAsset || !go.activeInHierarchy)
                    continue;
                Vector3 v = body.linearVelocity;
                if (v.x == 0f && v.y == 0f && v.z == 0f)
                    continue;
                body.transform.position = body.transform.position + v * dt;
                body.linearVelocity = v * MathF.Max(0f, 1f - body.drag * dt);
            }
        }
    }
}
