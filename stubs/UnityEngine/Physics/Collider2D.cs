// Stand-in for UnityEngine's 2D colliders (not Unity): Collider2D and its shapes, PhysicsMaterial2D, Collision2D, ContactPoint2D.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Derives from Collider here, so a Collider2D is a Collider in this stub; Unity's Collider2D
    /// derives from Behaviour and is not a Collider.
    /// </summary>
    public class Collider2D : Collider
    {
        Vector2 colliderOffset;
        bool standInShaped;   // shape set (by code or from the sprite); copied by Instantiate

        [NonSerialized] int standInVersion;
        [NonSerialized] Geo2D standInGeo;
        [NonSerialized] int standInGeoVersion = -1;
        [NonSerialized] Vector3 standInKey0, standInKeyX, standInKeyY;
        [NonSerialized] List<nkast.Aether.Physics2D.Collision.Shapes.Shape> standInPieces;
        [NonSerialized] Geo2D standInPiecesOf;
        [NonSerialized] internal HashSet<Collider2D> standInIgnored;
        [NonSerialized] internal readonly List<Collider2D> standInTouching = new List<Collider2D>();

        public Vector2 offset
        {
            get { return colliderOffset; }
            set { colliderOffset = value; StandInShapeChanged(); }
        }

        public bool isTrigger { get; set; }

        public bool usedByEffector { get; set; }

        public PhysicsMaterial2D sharedMaterial { get; set; }

        // The Rigidbody2D on this GameObject or the nearest parent.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null)
                        return body;
                }
                return null;
            }
        }

        // World-space box of the shape as it is now.
        public Bounds bounds
        {
            get
            {
                Geo2D g = StandInWorldGeo();
                Vector3 p = transform.position;
                if (g.IsEmpty)
                    return new Bounds(p, new Vector3(0f, 0f, 0f));
                return new Bounds(new Vector3((g.MinX + g.MaxX) * 0.5f, (g.MinY + g.MaxY) * 0.5f, p.z),
                                  new Vector3(g.MaxX - g.MinX, g.MaxY - g.MinY, 0f));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            return Physics2DWorld.IsLive(this, out _) && StandInWorldGeo().Contains(point, 0f);
        }

        // From the contacts of the last physics step.
        public bool IsTouching(Collider2D collider)
        {
            foreach (Collider2D other in standInTouching)
                if (other == collider && other != null)
                    return true;
            return false;
        }

        public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers)
        {
            foreach (Collider2D other in standInTouching)
                if (other != null && (layerMask & (1 << other.gameObject.layer)) != 0)
                    return true;
            return false;
        }

        // ---- stand-in internals ----

        internal void StandInShapeChanged()
        {
            standInVersion++;
            standInShaped = true;
        }

        // Adds this collider's shape to g, local points mapped by p0 + x * ax + y * ay.
        internal virtual void StandInShape(Geo2D g, Vector2 p0, Vector2 ax, Vector2 ay) { }

        // Takes the size of the sprite on the same GameObject, as a collider added to a sprite does.
        internal virtual void StandInFitSprite(Bounds sprite) { }

        internal static float StandInScale(Vector2 ax, Vector2 ay) { return MathF.Max(Geo2D.Len(ax), Geo2D.Len(ay)); }

        // The shape in world space, rebuilt when the transform or the shape changed.
        internal Geo2D StandInWorldGeo()
        {
            Transform t = transform;
            Vector3 k0 = t.TransformPoint(new Vector3(0f, 0f, 0f));
            Vector3 kx = t.TransformPoint(new Vector3(1f, 0f, 0f));
            Vector3 ky = t.TransformPoint(new Vector3(0f, 1f, 0f));
            if (standInGeo != null && standInGeoVersion == standInVersion && Same(k0, standInKey0) && Same(kx, standInKeyX) && Same(ky, standInKeyY))
                return standInGeo;
            var g = new Geo2D();
            StandInShape(g, new Vector2(k0.x, k0.y), new Vector2(kx.x - k0.x, kx.y - k0.y), new Vector2(ky.x - k0.x, ky.y - k0.y));
            standInGeo = g.Finish();
            standInGeoVersion = standInVersion;
            standInKey0 = k0;
            standInKeyX = kx;
            standInKeyY = ky;
            return standInGeo;
        }

        // The shape in the collider's own space (for the 3D ray stand-in).
        internal Geo2D StandInLocalGeo()
        {
            var g = new Geo2D();
            StandInShape(g, new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f));
            return g.Finish();
        }

        // Aether pieces of this collider's world shape g (for the body-against-obstacle contacts).
        internal List<nkast.Aether.Physics2D.Collision.Shapes.Shape> StandInPieces(Geo2D g)
        {
            if (standInPieces == null || standInPiecesOf != g)
            {
                standInPieces = Contacts2D.Pieces(g);
                standInPiecesOf = g;
            }
            return standInPieces;
        }

        static bool Same(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }

        internal override void StandInAttached()
        {
            Physics2DWorld.Colliders.Add(this);
            if (standInShaped)
                return;
            standInShaped = true;
            SpriteRenderer renderer = GetComponent<SpriteRenderer>();
            if (renderer != null && renderer.sprite != null)
                StandInFitSprite(renderer.sprite.bounds);
        }

        internal override void StandInDetached()
        {
            Physics2DWorld.Colliders.Remove(this);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        Vector2 boxSize = new Vector2(1f, 1f);
        float boxEdgeRadius;

        public Vector2 size
        {
            get { return boxSize; }
            set { boxSize = value; StandInShapeChanged(); }
        }

        public float edgeRadius
        {
            get { return boxEdgeRadius; }
            set { boxEdgeRadius = value; StandInShapeChanged(); }
        }

        internal override void StandInShape(Geo2D g, Vector2 p0, Vector2 ax, Vector2 ay)
        {
            float hx = boxSize.x * 0.5f, hy = boxSize.y * 0.5f, ox = offset.x, oy = offset.y;
            g.Rings.Add(new[]
            {
                Geo2D.Map(p0, ax, ay, ox - hx, oy - hy), Geo2D.Map(p0, ax, ay, ox + hx, oy - hy),
                Geo2D.Map(p0, ax, ay, ox + hx, oy + hy), Geo2D.Map(p0, ax, ay, ox - hx, oy + hy)
            });
            g.Radius = boxEdgeRadius * StandInScale(ax, ay);
        }

        internal override void StandInFitSprite(Bounds sprite)
        {
            size = new Vector2(sprite.size.x, sprite.size.y);
            offset = new Vector2(sprite.center.x, sprite.center.y);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        float circleRadius = 0.5f;

        public float radius
        {
            get { return circleRadius; }
            set { circleRadius = value; StandInShapeChanged(); }
        }

        internal override void StandInShape(Geo2D g, Vector2 p0, Vector2 ax, Vector2 ay)
        {
            g.Line = new[] { Geo2D.Map(p0, ax, ay, offset.x, offset.y) };
            g.Radius = circleRadius * StandInScale(ax, ay);
        }

        internal override void StandInFitSprite(Bounds sprite)
        {
            radius = MathF.Max(sprite.extents.x, sprite.extents.y);
            offset = new Vector2(sprite.center.x, sprite.center.y);
        }
    }

    public enum CapsuleDirection2D
    {
        Vertical = 0,
        Horizontal = 1
    }

    public class CapsuleCollider2D : Collider2D
    {
        Vector2 capsuleSize = new Vector2(0.5f, 1f);
        CapsuleDirection2D capsuleDirection = CapsuleDirection2D.Vertical;

        public Vector2 size
        {
            get { return capsuleSize; }
            set { capsuleSize = value; StandInShapeChanged(); }
        }

        public CapsuleDirection2D direction
        {
            get { return capsuleDirection; }
            set { capsuleDirection = value; StandInShapeChanged(); }
        }

        // A segment along the capsule's direction, rounded by half its width (all in world units).
        internal override void StandInShape(Geo2D g, Vector2 p0, Vector2 ax, Vector2 ay)
        {
            bool vertical = capsuleDirection == CapsuleDirection2D.Vertical;
            float lx = Geo2D.Len(ax), ly = Geo2D.Len(ay);
            Vector2 axis = vertical ? ay : ax;
            float axisLen = vertical ? ly : lx;
            float length = MathF.Abs(vertical ? capsuleSize.y * ly : capsuleSize.x * lx);
            float width = MathF.Abs(vertical ? capsuleSize.x * lx : capsuleSize.y * ly);
            Vector2 centre = Geo2D.Map(p0, ax, ay, offset.x, offset.y);
            float half = MathF.Max(0f, length * 0.5f - width * 0.5f);
            g.Radius = width * 0.5f;
            if (half <= 0f || axisLen < 1e-9f)
                g.Line = new[] { centre };
            else
            {
                Vector2 step = axis * (half / axisLen);
                g.Line = new[] { centre - step, centre + step };
            }
        }

        internal override void StandInFitSprite(Bounds sprite)
        {
            size = new Vector2(sprite.size.x, sprite.size.y);
            offset = new Vector2(sprite.center.x, sprite.center.y);
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        // Replaced whole on every change (never changed in place), so copies never share edits.
        Vector2[][] paths = new Vector2[0][];

        public int pathCount
        {
            get { return paths.Length; }
            set
            {
                var next = new Vector2[Math.Max(0, value)][];
                for (int i = 0; i < next.Length; i++)
                    next[i] = i < paths.Length ? paths[i] : new Vector2[0];
                paths = next;
                StandInShapeChanged();
            }
        }

        // The first path; setting it leaves that one path.
        public Vector2[] points
        {
            get { return paths.Length > 0 ? (Vector2[])paths[0].Clone() : new Vector2[0]; }
            set
            {
                paths = new[] { value == null ? new Vector2[0] : (Vector2[])value.Clone() };
                StandInShapeChanged();
            }
        }

        public Vector2[] GetPath(int index)
        {
            if (index < 0 || index >= paths.Length)
                throw new ArgumentOutOfRangeException(nameof(index), "Path " + index + " does not exist.");
            return (Vector2[])paths[index].Clone();
        }

        public void SetPath(int index, Vector2[] points)
        {
            if (index < 0 || index >= paths.Length)
                throw new ArgumentOutOfRangeException(nameof(index), "Path " + index + " does not exist.");
            var next = (Vector2[][])paths.Clone();
            next[index] = points == null ? new Vector2[0] : (Vector2[])points.Clone();
            paths = next;
            StandInShapeChanged();
        }

        internal override void StandInShape(Geo2D g, Vector2 p0, Vector2 ax, Vector2 ay)
        {
            foreach (Vector2[] path in paths)
            {
                if (path.Length == 0)
                    continue;
                var ring = new Vector2[path.Length];
                for (int i = 0; i < ring.Length; i++)
                    ring[i] = Geo2D.Map(p0, ax, ay, path[i].x + offset.x, path[i].y + offset.y);
                g.Rings.Add(ring);
            }
        }

        // Instantiate skips the nested arrays (Unity can't serialize those), so the paths are copied here.
        internal override void StandInCopyFrom(Component source, Func<object, object> remap)
        {
            base.StandInCopyFrom(source, remap);
            paths = ((PolygonCollider2D)source).paths;
            StandInShapeChanged();
        }

        // The outline of the sprite's rectangle.
        internal override void StandInFitSprite(Bounds sprite)
        {
            // When fitting a polygon collider to a sprite, Unity outlines the sprite's physics
            // shape; this stub uses only the sprite's bounding rectangle, as four corners in
            // counter-clockwise order from min.
            Vector3 min = sprite.min, max = sprite.max;
            points = new[] { new Vector2(min.x, min.y), new Vector2(max.x, min.y), new Vector2(max.x, max.y), new Vector2(min.x, max.y) };
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        Vector2[] edgePoints = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        float edgeRadiusValue;

        public Vector2[] points
        {
            get { return (Vector2[])edgePoints.Clone(); }
            set
            {
                edgePoints = value == null ? new Vector2[0] : (Vector2[])value.Clone();
                StandInShapeChanged();
            }
        }

        public int pointCount { get { return edgePoints.Length; } }

        public float edgeRadius
        {
            get { return edgeRadiusValue; }
            set { edgeRadiusValue = value; StandInShapeChanged(); }
        }

        internal override void StandInShape(Geo2D g, Vector2 p0, Vector2 ax, Vector2 ay)
        {
            if (edgePoints.Length == 0)
                return;
            var line = new Vector2[edgePoints.Length];
            for (int i = 0; i < line.Length; i++)
                line[i] = Geo2D.Map(p0, ax, ay, edgePoints[i].x + offset.x, edgePoints[i].y + offset.y);
            g.Line = line;
            g.Radius = edgeRadiusValue * StandInScale(ax, ay);
        }
    }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D() { }

        public PhysicsMaterial2D(string name) { this.name = name; }

        public float friction { get; set; } = 0.4f;

        public float bounciness { get; set; }
    }

    /// <summary>
    /// Carries only the point, normal, separation and the two colliders, while Unity's
    /// ContactPoint2D also gives the impulses, the relative velocity and the rigidbodies.
    /// </summary>
    public struct ContactPoint2D
    {
        internal Vector2 standInPoint, standInNormal;
        internal float standInSeparation;
        internal Collider2D standInCollider, standInOtherCollider;

        public Vector2 point { get { return standInPoint; } }

        // Points from the other collider toward this one.
        public Vector2 normal { get { return standInNormal; } }

        public float separation { get { return standInSeparation; } }

        public Collider2D collider { get { return standInCollider; } }

        public Collider2D otherCollider { get { return standInOtherCollider; } }
    }

    // What a collision message carries, seen from the receiving collider (otherCollider).
    public class Collision2D
    {
        internal Collider2D standInCollider, standInOtherCollider;
        internal Rigidbody2D standInRigidbody, standInOtherRigidbody;
        internal ContactPoint2D[] standInContacts;
        internal Vector2 standInRelativeVelocity;

        public Collider2D collider { get { return standInCollider; } }

        public Collider2D otherCollider { get { return standInOtherCollider; } }

        public Rigidbody2D rigidbody { get { return standInRigidbody; } }

        public Rigidbody2D otherRigidbody { get { return standInOtherRigidbody; } }

        // The incoming object: its body's when it has one, else its collider's.
        public GameObject gameObject
        {
            get
            {
                if (standInRigidbody != null)
                    return standInRigidbody.gameObject;
                return standInCollider != null ? standInCollider.gameObject : null;
            }
        }

        public Transform transform
        {
            get
            {
                if (standInRigidbody != null)
                    return standInRigidbody.transform;
                return standInCollider != null ? standInCollider.transform : null;
            }
        }

        public ContactPoint2D[] contacts { get { return standInContacts; } }

        public Vector2 relativeVelocity { get { return standInRelativeVelocity; } }
    }
}
