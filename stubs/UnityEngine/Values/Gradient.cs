// Stand-in for UnityEngine's Gradient, GradientColorKey, GradientAlphaKey and GradientMode (not Unity): colour and alpha keys over 0..1.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1,
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        // A new gradient is opaque white throughout.
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        [SerializeField] GradientMode m_Mode = GradientMode.Blend;

        public GradientMode mode { get { return m_Mode; } set { m_Mode = value; } }

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set
            {
                List<GradientColorKey> list = new List<GradientColorKey>(value ?? new GradientColorKey[0]);
                list.Sort((a, b) => a.time.CompareTo(b.time));
                m_ColorKeys = list.ToArray();
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set
            {
                List<GradientAlphaKey> list = new List<GradientAlphaKey>(value ?? new GradientAlphaKey[0]);
                list.Sort((a, b) => a.time.CompareTo(b.time));
                m_AlphaKeys = list.ToArray();
            }
        }

        /// <summary>
        /// Unity holds at most eight color keys and eight alpha keys per gradient, but this stub
        /// keeps any number that is passed, here and in the colorKeys and alphaKeys setters.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = m_ColorKeys.Length;
            if (n > 0)
            {
                int i = Find(n, k => m_ColorKeys[k].time, time);
                if (i < 0)
                    c = m_ColorKeys[0].color;
                else if (i >= n - 1)
                    c = m_ColorKeys[n - 1].color;
                else if (m_Mode == GradientMode.Fixed)
                    c = m_ColorKeys[time <= m_ColorKeys[i].time ? i : i + 1].color;
                else
                    c = Color.LerpUnclamped(m_ColorKeys[i].color, m_ColorKeys[i + 1].color, Fraction(m_ColorKeys[i].time, m_ColorKeys[i + 1].time, time));
            }
            float a = 1f;
            n = m_AlphaKeys.Length;
            if (n > 0)
            {
                int i = Find(n, k => m_AlphaKeys[k].time, time);
                if (i < 0)
                    a = m_AlphaKeys[0].alpha;
                else if (i >= n - 1)
                    a = m_AlphaKeys[n - 1].alpha;
                else if (m_Mode == GradientMode.Fixed)
                    a = m_AlphaKeys[time <= m_AlphaKeys[i].time ? i : i + 1].alpha;
                else
                    a = Mathf.LerpUnclamped(m_AlphaKeys[i].alpha, m_AlphaKeys[i + 1].alpha, Fraction(m_AlphaKeys[i].time, m_AlphaKeys[i + 1].time, time));
            }
            c.a = a;
            return c;
        }

        // Index of the last key at or before time; -1 before the first key.
        static int Find(int n, Func<int, float> timeOf, float time)
        {
            int i = -1;
            while (i + 1 < n && timeOf(i + 1) <= time)
                i++;
            return i;
        }

        static float Fraction(float t0, float t1, float time) => t1 > t0 ? (time - t0) / (t1 - t0) : 1f;
    }
}
