// Stand-in for UnityEngine's AnimationCurve, Keyframe and WrapMode (not Unity): keyframed curves evaluated by Hermite interpolation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }

    /// <summary>
    /// Unity's Keyframe also carries weighted tangents (inWeight, outWeight and weightedMode); this
    /// stub has no weights, so every segment is an unweighted Hermite curve.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        [SerializeField] float m_Time;
        [SerializeField] float m_Value;
        [SerializeField] float m_InSlope;
        [SerializeField] float m_OutSlope;
        [SerializeField] int m_TangentMode;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InSlope = inTangent;
            m_OutSlope = outTangent;
            m_TangentMode = 0;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InSlope; } set { m_InSlope = value; } }
        public float outTangent { get { return m_OutSlope; } set { m_OutSlope = value; } }
        public int tangentMode { get { return m_TangentMode; } set { m_TangentMode = value; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Curve = new Keyframe[0];
        [SerializeField] WrapMode m_PreInfinity = WrapMode.ClampForever;
        [SerializeField] WrapMode m_PostInfinity = WrapMode.ClampForever;

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        // Copies in and out; kept sorted by time.
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Curve.Clone(); }
            set
            {
                List<Keyframe> list = new List<Keyframe>(value ?? new Keyframe[0]);
                list.Sort((a, b) => a.time.CompareTo(b.time));
                m_Curve = list.ToArray();
            }
        }

        public int length => m_Curve.Length;

        public Keyframe this[int index] => m_Curve[index];

        public WrapMode preWrapMode { get { return m_PreInfinity; } set { m_PreInfinity = value; } }
        public WrapMode postWrapMode { get { return m_PostInfinity; } set { m_PostInfinity = value; } }

        // Inserts the key in time order; -1 if a key already sits at that time.
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Curve.Length && m_Curve[i].time < key.time)
                i++;
            if (i < m_Curve.Length && m_Curve[i].time == key.time)
                return -1;
            List<Keyframe> list = new List<Keyframe>(m_Curve);
            list.Insert(i, key);
            m_Curve = list.ToArray();
            return i;
        }

        // Adds a key whose tangents follow the slope through its neighbours.
        public int AddKey(float time, float value)
        {
            int i = AddKey(new Keyframe(time, value));
            if (i < 0)
                return i;
            SmoothTangents(i);
            return i;
        }

        /// <summary>
        /// Unity's SmoothTangents is public and takes a weight; this one is private and has no
        /// weight. It sets both tangents to the slope between the neighbours, using the key itself
        /// in place of a missing neighbour at either end.
        /// </summary>
        void SmoothTangents(int i)
        {
            Keyframe k = m_Curve[i];
            int prev = i > 0 ? i - 1 : i;
            int next = i < m_Curve.Length - 1 ? i + 1 : i;
            float dt = m_Curve[next].time - m_Curve[prev].time;
            float slope = dt > 0f ? (m_Curve[next].value - m_Curve[prev].value) / dt : 0f;
            k.inTangent = slope;
            k.outTangent = slope;
            m_Curve[i] = k;
        }

        public float Evaluate(float time)
        {
            int n = m_Curve.Length;
            if (n == 0)
                return 0f;
            if (n == 1)
                return m_Curve[0].value;
            float first = m_Curve[0].time, last = m_Curve[n - 1].time;
            float span = last - first;
            if (time < first || time > last)
            {
                WrapMode mode = time < first ? m_PreInfinity : m_PostInfinity;
                if (mode == WrapMode.Loop && span > 0f)
                    time = first + Mathf.Repeat(time - first, span);
                else if (mode == WrapMode.PingPong && span > 0f)
                    time = first + Mathf.PingPong(time - first, span);
                else
                    return time < first ? m_Curve[0].value : m_Curve[n - 1].value;
            }
            int i = 0;
            while (i < n - 2 && time >= m_Curve[i + 1].time)
                i++;
            return Segment(m_Curve[i], m_Curve[i + 1], time);
        }

        // Cubic Hermite between two keys: k0's out tangent, k1's in tangent; an infinite tangent holds k0's value.
        static float Segment(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f)
                return time < k1.time ? k0.value : k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                return time < k1.time ? k0.value : k1.value;
            float s = (time - k0.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        // Flat tangents at both ends.
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        // A straight line between the two points.
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
    }
}
