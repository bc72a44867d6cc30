// Stand-in helper for UnityEngine's 2D physics (not Unity): the plain geometry of a collider's shape and the tests on it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    // One collider's shape in world (or local) space: solid rings (closed polygons), an open polyline
    // (a lone point is a circle's centre) and a radius that rounds all of it (circle, capsule, edge radius).
    internal sealed class Geo2D
    {
        internal readonly List<Vector2[]> Rings = new List<Vector2[]>();
        internal Vector2[] Line;
        internal float Radius;

        // Every core segment: ring edges and polyline pieces (a lone point is a segment of length 0).
        internal Vector2[] SegA = Array.Empty<Vector2>();
        internal Vector2[] SegB = Array.Empty<Vector2>();
        internal float MinX, MinY, MaxX, MaxY;   // bounding box, radius included

        internal bool IsEmpty { get { return SegA.Length == 0; } }

        // p0 + x * ax + y * ay: a local point through the transform's (affine) xy part.
        internal static Vector2 Map(Vector2 p0, Vector2 ax, Vector2 ay, float x, float y)
        {
            return new Vector2(p0.x + ax.x * x + ay.x * y, p0.y + ax.y * x + ay.y * y);
        }

        // Builds the segment lists and the bounding box once rings, line and radius are set.
        internal Geo2D Finish()
        {
            var a = new List<Vector2>();
            var b = new List<Vector2>();
            foreach (Vector2[] ring in Rings)
                for (int i = 0; i < ring.Length; i++)
                {
                    a.Add(ring[i]);
                    b.Add(ring[(i + 1) % ring.Length]);
                }
            if (Line != null)
            {
                if (Line.Length == 1)
                {
                    a.Add(Line[0]);
                    b.Add(Line[0]);
                }
                for (int i = 0; i + 1 < Line.Length; i++)
                {
                    a.Add(Line[i]);
                    b.Add(Line[i + 1]);
                }
            }
            SegA = a.ToArray();
            SegB = b.ToArray();
            MinX = MinY = float.PositiveInfinity;
            MaxX = MaxY = float.NegativeInfinity;
            foreach (Vector2 p in SegA)
                Grow(p);
            foreach (Vector2 p in SegB)
                Grow(p);
            if (IsEmpty)
                MinX = MinY = MaxX = MaxY = 0f;
            MinX -= Radius; MinY -= Radius; MaxX += Radius; MaxY += Radius;
            return this;
        }

        void Grow(Vector2 p)
        {
            if (p.x < MinX) MinX = p.x;
            if (p.y < MinY) MinY = p.y;
            if (p.x > MaxX) MaxX = p.x;
            if (p.y > MaxY) MaxY = p.y;
        }

        // ---- small vector helpers ----

        internal static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }

        internal static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        internal static float Len(Vector2 a) { return MathF.Sqrt(a.x * a.x + a.y * a.y); }

        internal static Vector2 Closest(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float l2 = Dot(ab, ab);
            if (l2 <= 1e-12f)
                return a;
            float t = Dot(p - a, ab) / l2;
            t = t < 0f ? 0f : (t > 1f ? 1f : t);
            return a + ab * t;
        }

        internal static float Area(Vector2[] ring)
        {
            float s = 0f;
            for (int i = 0; i < ring.Length; i++)
                s += Cross(ring[i], ring[(i + 1) % ring.Length]);
            return s * 0.5f;
        }

        // ---- point tests ----

        static bool InRing(Vector2[] r, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = r.Length - 1; i < r.Length; j = i++)
                if ((r[i].y > p.y) != (r[j].y > p.y)
                    && p.x < (r[j].x - r[i].x) * (p.y - r[i].y) / (r[j].y - r[i].y) + r[i].x)
                    inside = !inside;
            return inside;
        }

        internal bool InsideRings(Vector2 p)
        {
            if (p.x < MinX || p.x > MaxX || p.y < MinY || p.y > MaxY)
                return false;
            foreach (Vector2[] ring in Rings)
                if (ring.Length >= 3 && InRing(ring, p))
                    return true;
            return false;
        }

        // Distance from p to the core segments (not counting the radius).
        internal float CoreDistance(Vector2 p, out Vector2 closest, out int seg)
        {
            float best = float.PositiveInfinity;
            closest = p;
            seg = -1;
            for (int i = 0; i < SegA.Length; i++)
            {
                Vector2 q = Closest(p, SegA[i], SegB[i]);
                float d = Len(p - q);
                if (d < best)
                {
                    best = d;
                    closest = q;
                    seg = i;
                }
            }
            return best;
        }

        // Whether p lies in the shape grown by `extra`.
        internal bool Contains(Vector2 p, float extra)
        {
            if (IsEmpty || p.x < MinX - extra || p.x > MaxX + extra || p.y < MinY - extra || p.y > MaxY + extra)
                return false;
            if (InsideRings(p))
                return true;
            float r = Radius + extra;
            return r > 0f && CoreDistance(p, out _, out _) <= r;
        }

        // ---- casts ----

        // Slab test: the interval of t in which o + d * t lies in the box.
        internal static bool Slab(Vector2 o, Vector2 d, float minX, float minY, float maxX, float maxY, out float t0, out float t1)
        {
            t0 = float.NegativeInfinity;
            t1 = float.PositiveInfinity;
            if (!SlabAxis(o.x, d.x, minX, maxX, ref t0, ref t1) || !SlabAxis(o.y, d.y, minY, maxY, ref t0, ref t1))
                return false;
            return t0 <= t1 && t1 >= 0f;
        }

        static bool SlabAxis(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (MathF.Abs(d) < 1e-12f)
                return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            if (a > b)
            {
                float s = a; a = b; b = s;
            }
            if (a > t0) t0 = a;
            if (b < t1) t1 = b;
            return true;
        }

        // First t >= 0 where the ray o + d t (d of length 1) meets segment ab, or -1.
        static float RaySeg(Vector2 o, Vector2 d, Vector2 a, Vector2 b)
        {
            Vector2 s = b - a;
            float den = Cross(d, s);
            if (MathF.Abs(den) < 1e-12f)
            {
                if (MathF.Abs(Cross(a - o, d)) > 1e-6f)
                    return -1f;
                float ta = Dot(a - o, d), tb = Dot(b - o, d);
                if (ta < 0f && tb < 0f)
                    return -1f;
                if (ta < 0f || tb < 0f)
                    return 0f;
                return MathF.Min(ta, tb);
            }
            float t = Cross(a - o, s) / den;
            float u = Cross(a - o, d) / den;
            return t >= 0f && u >= 0f && u <= 1f ? t : -1f;
        }

        static float RayCircle(Vector2 o, Vector2 d, Vector2 c, float r)
        {
            Vector2 m = o - c;
            float b = Dot(m, d), cc = Dot(m, m) - r * r;
            if (cc > 0f && b > 0f)
                return -1f;
            float disc = b * b - cc;
            if (disc < 0f)
                return -1f;
            float t = -b - MathF.Sqrt(disc);
            return t < 0f ? 0f : t;
        }

        static float RayCapsule(Vector2 o, Vector2 d, Vector2 a, Vector2 b, float r)
        {
            float best = Pick(-1f, RayCircle(o, d, a, r));
            Vector2 e = b - a;
            float le = Len(e);
            if (le > 1e-9f)
            {
                best = Pick(best, RayCircle(o, d, b, r));
                Vector2 n = new Vector2(-e.y, e.x) * (r / le);
                best = Pick(best, RaySeg(o, d, a + n, b + n));
                best = Pick(best, RaySeg(o, d, a - n, b - n));
            }
            return best;
        }

        static float Pick(float best, float t)
        {
            return t >= 0f && (best < 0f || t < best) ? t : best;
        }

        // A ray (extra = 0) or a circle of radius `extra` moving from o along d (length 1) up to maxT, for a
        // start outside the grown shape: the first touch, the point on this shape's surface and its normal.
        internal bool Cast(Vector2 o, Vector2 d, float maxT, float extra, out float t, out Vector2 point, out Vector2 normal)
        {
            t = 0f;
            point = normal = new Vector2(0f, 0f);
            float r = Radius + extra;
            float best = -1f;
            int bi = -1;
            for (int i = 0; i < SegA.Length; i++)
            {
                float ti = r > 0f ? RayCapsule(o, d, SegA[i], SegB[i], r) : RaySeg(o, d, SegA[i], SegB[i]);
                if (ti >= 0f && (bi < 0 || ti < best))
                {
                    best = ti;
                    bi = i;
                }
            }
            if (bi < 0 || best > maxT)
                return false;
            Vector2 c = o + d * best;
            Vector2 q = Closest(c, SegA[bi], SegB[bi]);
            Vector2 n = c - q;
            float ln = Len(n);
            if (ln > 1e-5f)
                n = n * (1f / ln);
            else
            {
                Vector2 e = SegB[bi] - SegA[bi];
                n = new Vector2(-e.y, e.x);
                float le = Len(n);
                n = le > 1e-9f ? n * (1f / le) : -d;
                if (Dot(n, d) > 0f)
                    n = -n;
            }
            t = best;
            normal = n;
            point = q + n * Radius;
            return true;
        }

        // ---- shape against shape ----

        // Closest points of segments ab and cd, and their distance (0 when they cross).
        static float SegSeg(Vector2 a, Vector2 b, Vector2 c, Vector2 d, out Vector2 p, out Vector2 q)
        {
            Vector2 r = b - a, s = d - c;
            float den = Cross(r, s);
            if (MathF.Abs(den) > 1e-12f)
            {
                float t = Cross(c - a, s) / den, u = Cross(c - a, r) / den;
                if (t >= 0f && t <= 1f && u >= 0f && u <= 1f)
                {
                    p = q = a + r * t;
                    return 0f;
                }
            }
            float best = Len(a - (q = Closest(a, c, d)));
            p = a;
            Vector2 x = Closest(b, c, d);
            float dist = Len(b - x);
            if (dist < best)
            {
                best = dist; p = b; q = x;
            }
            x = Closest(c, a, b);
            dist = Len(c - x);
            if (dist < best)
            {
                best = dist; p = x; q = c;
            }
            x = Closest(d, a, b);
            dist = Len(d - x);
            if (dist < best)
            {
                best = dist; p = x; q = d;
            }
            return best;
        }

        // Gap between shape a moved by `offA` and shape b (0 when they overlap or touch), with the nearest
        // surface points pa (on a, moved) and pb (on b).
        internal static float Distance(Geo2D a, Vector2 offA, Geo2D b, out Vector2 pa, out Vector2 pb)
        {
            pa = pb = offA;
            if (a.IsEmpty || b.IsEmpty)
                return float.PositiveInfinity;
            // a core point of one inside a ring of the other
            if (b.Rings.Count > 0)
                for (int i = 0; i < a.SegA.Length; i++)
                {
                    Vector2 v = a.SegA[i] + offA;
                    if (b.InsideRings(v) || b.InsideRings(v = a.SegB[i] + offA))
                    {
                        pa = pb = v;
                        return 0f;
                    }
                }
            if (a.Rings.Count > 0)
                for (int i = 0; i < b.SegA.Length; i++)
                {
                    Vector2 v = b.SegA[i];
                    if (a.InsideRings(v - offA) || a.InsideRings((v = b.SegB[i]) - offA))
                    {
                        pa = pb = v;
                        return 0f;
                    }
                }
            float best = float.PositiveInfinity;
            for (int i = 0; i < a.SegA.Length; i++)
                for (int j = 0; j < b.SegA.Length; j++)
                {
                    float dist = SegSeg(a.SegA[i] + offA, a.SegB[i] + offA, b.SegA[j], b.SegB[j], out Vector2 p, out Vector2 q);
                    if (dist < best)
                    {
                        best = dist; pa = p; pb = q;
                    }
                }
            float gap = best - a.Radius - b.Radius;
            if (best > 1e-9f)
            {
                Vector2 dir = (pb - pa) * (1f / best);
                pa = pa + dir * a.Radius;
                pb = pb - dir * b.Radius;
            }
            return gap > 0f ? gap : 0f;
        }

        internal static bool BoxesApart(Geo2D a, Vector2 offA, Geo2D b, float margin)
        {
            return a.MinX + offA.x > b.MaxX + margin || a.MaxX + offA.x < b.MinX - margin
                || a.MinY + offA.y > b.MaxY + margin || a.MaxY + offA.y < b.MinY - margin;
        }

        internal static bool Overlap(Geo2D a, Geo2D b)
        {
            Vector2 zero = new Vector2(0f, 0f);
            return !BoxesApart(a, zero, b, 0f) && Distance(a, zero, b, out _, out _) <= 0f;
        }

        // Shape q moving along d (length 1) up to maxT against shape g, for a start apart from g: the
        // first touch (conservative advancement on the distance), the point on g and g's normal there.
        internal static bool Sweep(Geo2D q, Vector2 d, float maxT, Geo2D g, out float t, out Vector2 point, out Vector2 normal)
        {
            t = 0f;
            point = normal = new Vector2(0f, 0f);
            float hx = (q.MaxX - q.MinX) * 0.5f, hy = (q.MaxY - q.MinY) * 0.5f;
            Vector2 c = new Vector2((q.MinX + q.MaxX) * 0.5f, (q.MinY + q.MaxY) * 0.5f);
            if (!Slab(c, d, g.MinX - hx, g.MinY - hy, g.MaxX + hx, g.MaxY + hy, out float t0, out float t1) || t0 > maxT)
                return false;
            float end = MathF.Min(maxT, t1);
            t = MathF.Max(0f, t0);
            Vector2 lastN = -d;
            for (int i = 0; i < 64 && t <= end; i++)
            {
                float gap = Distance(q, d * t, g, out Vector2 pa, out Vector2 pb);
                if (gap > 1e-6f)
                    lastN = (pa - pb) * (1f / Len(pa - pb));
                if (gap <= 1e-4f)
                {
                    point = pb;
                    normal = lastN;
                    return true;
                }
                t += gap;
            }
            return false;
        }
    }
}
