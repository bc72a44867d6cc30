// Stand-in helper for UnityEngine's 2D physics (not Unity): contact manifolds between collider shapes, handed on to Aether.Physics2D.
using System;
using System.Collections.Generic;
using nkast.Aether.Physics2D.Collision;
using nkast.Aether.Physics2D.Collision.Shapes;
using nkast.Aether.Physics2D.Common.Decomposition;
using AVec = nkast.Aether.Physics2D.Common.Vector2;
using AXf = nkast.Aether.Physics2D.Common.Transform;
using AVertices = nkast.Aether.Physics2D.Common.Vertices;
using Vector2 = UnityEngine.Vector2;

namespace StandIn
{
    internal static class Contacts2D
    {
        // Every Aether shape gets this much extra radius, so that shapes resting against each other
        // still yield a manifold; the separations handed out have it taken off again.
        internal const float Skin = 0.005f;
        const int MaxVertices = 8;

        static AVec A(Vector2 v) { return new AVec(v.x, v.y); }

        static Vector2 U(AVec v) { return new Vector2(v.X, v.Y); }

        // Convex Aether pieces of a world shape: polygons for the rings (split where concave), edges for
        // polylines and flat rings, a circle for a lone point.
        internal static List<Shape> Pieces(Geo2D g)
        {
            var list = new List<Shape>();
            float r = g.Radius + Skin;
            foreach (Vector2[] ring in g.Rings)
            {
                if (ring.Length < 3 || MathF.Abs(Geo2D.Area(ring)) < 1e-8f)
                    AddEdges(list, ring, true, r);
                else if (IsConvex(ring))
                    AddConvex(list, ring, r);
                else
                {
                    List<AVertices> parts = null;
                    try
                    {
                        var verts = new AVertices(ring.Length);
                        foreach (Vector2 p in ring)
                            verts.Add(A(p));
                        verts.ForceCounterClockWise();
                        parts = Triangulate.ConvexPartition(verts, TriangulationAlgorithm.Bayazit, true, 0.001f, false);
                    }
                    catch (Exception)
                    {
                        parts = null;
                    }
                    if (parts == null || parts.Count == 0)
                        AddEdges(list, ring, true, r);
                    else
                        foreach (AVertices part in parts)
                        {
                            var pts = new Vector2[part.Count];
                            for (int i = 0; i < pts.Length; i++)
                                pts[i] = U(part[i]);
                            AddConvex(list, pts, r);
                        }
                }
            }
            if (g.Line != null && g.Line.Length == 1)
                list.Add(new CircleShape(r, 0f) { Position = A(g.Line[0]) });
            else if (g.Line != null)
                AddEdges(list, g.Line, false, r);
            return list;
        }

        static bool IsConvex(Vector2[] ring)
        {
            int sign = 0;
            for (int i = 0; i < ring.Length; i++)
            {
                Vector2 a = ring[i], b = ring[(i + 1) % ring.Length], c = ring[(i + 2) % ring.Length];
                float cr = Geo2D.Cross(b - a, c - b);
                if (MathF.Abs(cr) < 1e-9f)
                    continue;
                int s = cr > 0f ? 1 : -1;
                if (sign != 0 && s != sign)
                    return false;
                sign = s;
            }
            return true;
        }

        static void AddConvex(List<Shape> list, Vector2[] pts, float radius)
        {
            // fans of at most MaxVertices corners
            for (int start = 1; start + 1 < pts.Length; start += MaxVertices - 2)
            {
                int count = Math.Min(MaxVertices - 1, pts.Length - start);
                var chunk = new Vector2[count + 1];
                chunk[0] = pts[0];
                Array.Copy(pts, start, chunk, 1, count);
                if (MathF.Abs(Geo2D.Area(chunk)) < 1e-8f)
                    continue;
                var verts = new AVertices(chunk.Length);
                foreach (Vector2 p in chunk)
                    verts.Add(A(p));
                try
                {
                    // a density, so that Aether computes the centroid its separating-axis search starts from
                    list.Add(new PolygonShape(verts, 1f) { Radius = radius });
                }
                catch (Exception)
                {
                    AddEdges(list, chunk, true, radius);
                }
            }
        }

        static void AddEdges(List<Shape> list, Vector2[] pts, bool closed, float radius)
        {
            int n = closed ? pts.Length : pts.Length - 1;
            for (int i = 0; i < n; i++)
            {
                Vector2 a = pts[i], b = pts[(i + 1) % pts.Length];
                if (Geo2D.Len(b - a) < 1e-7f)
                    continue;
                list.Add(new EdgeShape(A(a), A(b)) { Radius = radius });
            }
            if (list.Count == 0 && pts.Length > 0)
                list.Add(new CircleShape(radius, 0f) { Position = A(pts[0]) });
        }

        // Contact of body piece `b` (moved by `off`) with obstacle piece `a`: the separation of the real
        // surfaces (negative: overlap), the normal from a toward b and up to two contact points.
        // False when the two are apart by more than the skins (or for edge against edge).
        internal static bool Touch(Shape a, Shape b, Vector2 off, out float sep, out Vector2 normal, Vector2[] points, out int count)
        {
            sep = 0f;
            normal = new Vector2(0f, 0f);
            count = 0;
            AXf xa = new AXf(new AVec(0f, 0f), 0f);
            AXf xb = new AXf(A(off), 0f);
            Manifold m = default;
            bool flip = false;
            if (a is PolygonShape pa && b is PolygonShape pb)
                Collision.CollidePolygons(ref m, pa, ref xa, pb, ref xb);
            else if (a is PolygonShape pa2 && b is CircleShape cb)
                Collision.CollidePolygonAndCircle(ref m, pa2, ref xa, cb, ref xb);
            else if (a is CircleShape ca && b is PolygonShape pb2)
            {
                Collision.CollidePolygonAndCircle(ref m, pb2, ref xb, ca, ref xa);
                flip = true;
            }
            else if (a is CircleShape ca2 && b is CircleShape cb2)
                Collision.CollideCircles(ref m, ca2, ref xa, cb2, ref xb);
            else if (a is EdgeShape ea && b is PolygonShape pb3)
                Collision.CollideEdgeAndPolygon(ref m, ea, ref xa, pb3, ref xb);
            else if (a is EdgeShape ea2 && b is CircleShape cb3)
                Collision.CollideEdgeAndCircle(ref m, ea2, ref xa, cb3, ref xb);
            else if (a is PolygonShape pa4 && b is EdgeShape eb)
            {
                Collision.CollideEdgeAndPolygon(ref m, eb, ref xb, pa4, ref xa);
                flip = true;
            }
            else if (a is CircleShape ca4 && b is EdgeShape eb2)
            {
                Collision.CollideEdgeAndCircle(ref m, eb2, ref xb, ca4, ref xa);
                flip = true;
            }
            else
                return false;
            if (m.PointCount == 0)
                return false;

            // The manifold's first shape is b when flipped. All transforms here are pure translations.
            AXf x1 = flip ? xb : xa, x2 = flip ? xa : xb;
            float r1 = flip ? b.Radius : a.Radius, r2 = flip ? a.Radius : b.Radius;
            AVec n;
            sep = float.PositiveInfinity;
            if (m.Type == ManifoldType.Circles)
            {
                AVec p1 = Add(m.LocalPoint, x1.p), p2 = Add(m.Points[0].LocalPoint, x2.p);
                AVec d = new AVec(p2.X - p1.X, p2.Y - p1.Y);
                float len = d.Length();
                n = len > 1e-9f ? new AVec(d.X / len, d.Y / len) : new AVec(0f, 1f);
                sep = len - r1 - r2;
                points[count++] = U(new AVec(p1.X + n.X * (r1 + sep * 0.5f), p1.Y + n.Y * (r1 + sep * 0.5f)));
            }
            else
            {
                // FaceA: the face belongs to the first shape; FaceB: to the second (normal turned round).
                bool faceA = m.Type == ManifoldType.FaceA;
                n = m.LocalNormal;
                AVec plane = Add(m.LocalPoint, faceA ? x1.p : x2.p);
                float rFace = faceA ? r1 : r2, rClip = faceA ? r2 : r1;
                for (int i = 0; i < m.PointCount; i++)
                {
                    AVec clip = Add(m.Points[i].LocalPoint, faceA ? x2.p : x1.p);
                    float dist = (clip.X - plane.X) * n.X + (clip.Y - plane.Y) * n.Y;
                    float s = dist - rFace - rClip;
                    if (s < sep)
                        sep = s;
                    // midway between the two surfaces
                    float back = dist - rFace - s * 0.5f;
                    points[count++] = U(new AVec(clip.X - n.X * back, clip.Y - n.Y * back));
                }
                if (!faceA)
                    n = new AVec(-n.X, -n.Y);
            }
            // n points from the manifold's first shape to its second; we want obstacle (a) toward body (b).
            normal = flip ? new Vector2(-n.X, -n.Y) : U(n);
            sep += 2f * Skin;
            return true;
        }

        static AVec Add(AVec a, AVec b) { return new AVec(a.X + b.X, a.Y + b.Y); }
    }
}
