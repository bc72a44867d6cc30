// Stand-in engine helper (not Unity): the quaternion and vector arithmetic the Transform stand-in composes with.
using System;
using UnityEngine;

namespace StandIn
{
    /// <summary>
    /// Does quaternion and vector arithmetic in double precision and rounds each result to float:
    /// the Hamilton product, normalize and inverse (a near-zero quaternion gives the identity),
    /// rotating a vector, and converting between quaternions and Euler angles in Unity's z, x, y
    /// order. Angles read back from a quaternion are wrapped into [0, 360).
    /// </summary>
    internal static class TMath
    {
        const double Deg = Math.PI / 180.0;

        public static Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

        public static Vector3 Sub(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        // v divided by s per axis; a zero scale gives zero on that axis
        public static Vector3 InverseScale(Vector3 s, Vector3 v)
        {
            return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
        }

        public static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Quaternion Normalize(Quaternion q)
        {
            double n = Math.Sqrt((double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w);
            if (n < 1e-12)
                return new Quaternion(0f, 0f, 0f, 1f);
            return new Quaternion((float)(q.x / n), (float)(q.y / n), (float)(q.z / n), (float)(q.w / n));
        }

        public static Quaternion Inverse(Quaternion q)
        {
            double n = (double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w;
            if (n < 1e-12)
                return new Quaternion(0f, 0f, 0f, 1f);
            return new Quaternion((float)(-q.x / n), (float)(-q.y / n), (float)(-q.z / n), (float)(q.w / n));
        }

        public static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            // v' = v + 2w(u x v) + 2 u x (u x v)
            double ux = q.x, uy = q.y, uz = q.z, w = q.w;
            double tx = 2 * (uy * v.z - uz * v.y);
            double ty = 2 * (uz * v.x - ux * v.z);
            double tz = 2 * (ux * v.y - uy * v.x);
            return new Vector3(
                (float)(v.x + w * tx + (uy * tz - uz * ty)),
                (float)(v.y + w * ty + (uz * tx - ux * tz)),
                (float)(v.z + w * tz + (ux * ty - uy * tx)));
        }

        static Quaternion Axis(double angleDeg, double x, double y, double z)
        {
            double h = angleDeg * Deg * 0.5;
            double s = Math.Sin(h);
            return new Quaternion((float)(x * s), (float)(y * s), (float)(z * s), (float)Math.Cos(h));
        }

        // Unity's order: z first, then x, then y (about the fixed axes)
        public static Quaternion Euler(Vector3 e)
        {
            return Mul(Axis(e.y, 0, 1, 0), Mul(Axis(e.x, 1, 0, 0), Axis(e.z, 0, 0, 1)));
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double n = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
            if (n < 1e-12)
                return new Quaternion(0f, 0f, 0f, 1f);
            return Axis(angle, axis.x / n, axis.y / n, axis.z / n);
        }

        static float Wrap(double deg)
        {
            double r = deg % 360.0;
            if (r < 0)
                r += 360.0;
            r += 0.0;   // no -0
            float f = (float)r;
            if (f >= 360f)
                f = 0f;
            return f;
        }

        // Euler angles in [0, 360) for Unity's z-x-y order
        public static Vector3 ToEuler(Quaternion q)
        {
            q = Normalize(q);
            double x = q.x, y = q.y, z = q.z, w = q.w;
            double m12 = 2 * (y * z - w * x);
            double sx = -m12;
            if (sx > 1) sx = 1;
            if (sx < -1) sx = -1;
            double ax = Math.Asin(sx), ay, az;
            if (Math.Abs(sx) < 0.9999995)
            {
                ay = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                az = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
            }
            else
            {
                // gimbal lock: put everything in y
                ay = Math.Atan2(-(2 * (x * z - w * y)), 1 - 2 * (y * y + z * z));
                az = 0;
            }
            return new Vector3(Wrap(ax / Deg), Wrap(ay / Deg), Wrap(az / Deg));
        }
    }
}
