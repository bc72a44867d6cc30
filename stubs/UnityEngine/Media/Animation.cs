// Stand-in for UnityEngine's legacy Animation and AnimationState (not Unity): named clip states that run in game time.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public sealed class AnimationState
    {
        internal bool playing;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
        }

        public AnimationClip clip { get; }
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public bool enabled { get => playing; set => playing = value; }
        public WrapMode wrapMode { get; set; } = WrapMode.Default;
        public float length => clip != null ? clip.length : 0f;

        public float normalizedTime
        {
            get => length > 0f ? time / length : 0f;
            set => time = value * length;
        }
    }

    /// <summary>
    /// Only the state clocks are kept here: a playing state's time advances, but no clip curve is
    /// ever applied to the object, unlike Unity, where a playing Animation drives the animated
    /// properties of the object and its children.
    /// </summary>
    public sealed class Animation : Behaviour, IMediaTickable
    {
        [NonSerialized] List<AnimationState> states = new List<AnimationState>();
        [NonSerialized] float stamp;

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; } = WrapMode.Default;

        public AnimationState this[string name] => Find(name);

        public bool isPlaying
        {
            get { Sync(); return states.Exists(s => s.playing); }
        }

        public bool IsPlaying(string name)
        {
            Sync();
            var s = Find(name);
            return s != null && s.playing;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
                return;
            var old = Find(newName);
            if (old != null)
                states.Remove(old);
            states.Add(new AnimationState(clip, newName));
        }

        // Plays the default clip.
        public bool Play()
        {
            if (clip == null)
                return false;
            if (Find(clip.name) == null)
                AddClip(clip, clip.name);
            return Play(clip.name);
        }

        // Plays a state and stops the others; one that already plays keeps its time.
        public bool Play(string animation)
        {
            Sync();
            var s = Find(animation);
            if (s == null || !gameObject.activeInHierarchy)
                return false;
            foreach (var o in states)
                if (o != s && o.playing)
                {
                    o.playing = false;
                    o.time = 0f;
                }
            if (!s.playing)
            {
                s.playing = true;
                s.time = 0f;
            }
            return true;
        }

        public void Stop()
        {
            foreach (var s in states)
            {
                s.playing = false;
                s.time = 0f;
            }
        }

        public void Stop(string name)
        {
            var s = Find(name);
            if (s != null)
            {
                s.playing = false;
                s.time = 0f;
            }
        }

        AnimationState Find(string name)
        {
            if (clip != null && states.Count == 0)
                states.Add(new AnimationState(clip, clip.name));
            return states.Find(s => s.name == name);
        }

        // Advances the playing states by the game time run since the last look.
        void Sync()
        {
            float now = Time.time;
            float dt = now - stamp;
            stamp = now;
            if (dt <= 0f || !(gameObject.activeInHierarchy && enabled) || gameObject.standInAsset)
                return;
            foreach (var s in states)
            {
                if (!s.playing)
                    continue;
                s.time += dt * s.speed;
                var mode = s.wrapMode != WrapMode.Default ? s.wrapMode
                    : wrapMode != WrapMode.Default ? wrapMode
                    : s.clip != null ? s.clip.wrapMode : WrapMode.Default;
                bool runsOn = mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever;
                if (!runsOn && s.time >= s.length)
                {
                    s.playing = false;
                    s.time = 0f;
                }
            }
        }

        internal override void StandInAttached()
        {
            stamp = Time.time;
            MediaClock.Add(this);
        }

        internal override void StandInDetached()
        {
            MediaClock.Remove(this);
        }

        // A clone gets the same states, none of them playing.
        internal override void StandInCopyFrom(Component source, Func<object, object> remap)
        {
            base.StandInCopyFrom(source, remap);
            states = new List<AnimationState>();
            foreach (var s in ((Animation)source).states)
                states.Add(new AnimationState(s.clip, s.name) { speed = s.speed, wrapMode = s.wrapMode });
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
            Sync();
            var s = states.Find(x => x.playing);
            return s != null ? "animation " + s.name : null;
        }
    }
}
