// Stand-in for UnityEngine's Animator, AnimatorStateInfo, AnimatorCullingMode and AnimatorUpdateMode (not Unity): records the state played and its time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using StandIn;

namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public struct AnimatorStateInfo
    {
        internal int shortHash;
        internal int fullHash;
        internal float stateLength;
        internal float normTime;

        public int shortNameHash => shortHash;
        public int fullPathHash => fullHash;
        // Length of the state in seconds.
        public float length => stateLength;
        // Whole part: loops done; fraction: progress in the current loop. Runs on past 1.
        public float normalizedTime => normTime;

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == shortHash || h == fullHash;
        }
    }

    public class Animator : Behaviour, IMediaTickable
    {
        // One layer's current state.
        sealed class LayerState
        {
            public string name;     // null: the default state
            public float elapsed;   // state time in seconds (already scaled by speed)
        }

        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;
        public AnimatorUpdateMode updateMode { get; set; } = AnimatorUpdateMode.Normal;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }

        float m_speed = 1f;

        [NonSerialized] Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();
        [NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] Dictionary<string, int> ints = new Dictionary<string, int>();
        [NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] HashSet<string> triggers = new HashSet<string>();
        [NonSerialized] float stamp;
        [NonSerialized] bool lastActive;
        [NonSerialized] bool seenInactive;

        public float speed
        {
            get => m_speed;
            set { Sync(); m_speed = value; }
        }

        public static int StringToHash(string name)
        {
            // CRC-32 (IEEE) of the UTF-8 name.
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        // Plays a state. Without a normalizedTime, a state that is already current keeps running.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Sync();
            int index = layer < 0 ? 0 : layer;
            var st = Layer(index);
            bool restart = NameOf(index, st) != stateName || !float.IsNegativeInfinity(normalizedTime);
            if (!restart)
                return;
            st.name = stateName;
            float t = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            st.elapsed = t * LengthOf(stateName);
        }

        public void SetTrigger(string name) { Sync(); triggers.Add(name); }
        public void ResetTrigger(string name) { Sync(); triggers.Remove(name); }
        public void SetBool(string name, bool value) { Sync(); bools[name] = value; }
        public bool GetBool(string name) { Sync(); return bools.TryGetValue(name, out var v) && v; }
        public void SetInteger(string name, int value) { Sync(); ints[name] = value; }
        public int GetInteger(string name) { Sync(); return ints.TryGetValue(name, out var v) ? v : 0; }
        public void SetFloat(string name, float value) { Sync(); floats[name] = value; }
        public float GetFloat(string name) { Sync(); return floats.TryGetValue(name, out var v) ? v : 0f; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            var st = Layer(layerIndex);
            string name = NameOf(layerIndex, st);
            float len = LengthOf(name);
            return new AnimatorStateInfo
            {
                shortHash = StringToHash(name),
                fullHash = StringToHash((layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex) + "." + name),
                stateLength = len,
                normTime = len > 0f ? st.elapsed / len : 0f
            };
        }

        // Back to the default state with all parameters cleared.
        public void Rebind()
        {
            Sync();
            ResetAll();
        }

        void ResetAll()
        {
            layers.Clear();
            bools.Clear();
            ints.Clear();
            floats.Clear();
            triggers.Clear();
        }

        LayerState Layer(int index)
        {
            if (!layers.TryGetValue(index, out var st))
            {
                st = new LayerState();
                layers[index] = st;
            }
            return st;
        }

        // The state's name; a layer nothing was played on is in the default state, the controller's first clip.
        string NameOf(int index, LayerState st)
        {
            if (st.name != null)
                return st.name;
            var clips = runtimeAnimatorController != null ? runtimeAnimatorController.clips : null;
            return index == 0 && clips != null && clips.Length > 0 && clips[0] != null ? clips[0].name : "";
        }

        // A state's length: its clip's in the controller, else 1 s.
        float LengthOf(string stateName)
        {
            var clip = runtimeAnimatorController != null ? runtimeAnimatorController.FindClip(stateName) : null;
            return clip != null && clip.length > 0f ? clip.length : 1f;
        }

        // Books the game time run since the last look and handles enable edges:
        // an animator that comes back after being off starts over from its default state.
        void Sync()
        {
            float now = Time.time;
            bool active = Live;
            if (active && !lastActive && seenInactive)
                ResetAll();
            if (!active)
                seenInactive = true;
            if (active)
                Layer(0);   // the default state runs from the time the animator is on
            if (active && lastActive)
            {
                float dt = (now - stamp) * m_speed;
                foreach (var st in layers.Values)
                    st.elapsed += dt;
            }
            lastActive = active;
            stamp = now;
        }

        bool Live => gameObject.activeInHierarchy && enabled && !gameObject.standInAsset;

        internal override void StandInAttached()
        {
            lastActive = Live;
            stamp = Time.time;
            MediaClock.Add(this);
        }

        internal override void StandInDetached()
        {
            MediaClock.Remove(this);
        }

        bool IMediaTickable.MediaTick()
        {
            if (this == null)
                return false;
            Sync();
            return true;
        }

        internal override string StandInDescribe()
        {
            var info = GetCurrentAnimatorStateInfo(0);
            string name = NameOf(0, Layer(0));
            return "animator " + (name.Length > 0 ? name : "(none)") + " t="
                + info.normalizedTime.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
