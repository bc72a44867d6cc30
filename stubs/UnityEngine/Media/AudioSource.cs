// Stand-in for UnityEngine's AudioSource (not Unity): plays a clip in game time; the speaker prints each start.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour, IMediaTickable
    {
        static readonly List<AudioSource> live = new List<AudioSource>();

        AudioClip m_clip;
        float m_pitch = 1f;

        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float panStereo { get; set; }
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public bool spatialize { get; set; }
        public bool spatializePostEffects { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; } = AudioVelocityUpdateMode.Auto;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        // Playback state (not copied by Instantiate).
        [NonSerialized] bool playing;      // started and not stopped / not run out
        [NonSerialized] bool paused;
        [NonSerialized] float pos;         // seconds into the clip at `stamp`; negative while a delay runs
        [NonSerialized] float stamp;       // Time.unscaledTime of the last fold
        [NonSerialized] bool announced;    // the speaker line for this start is printed
        [NonSerialized] bool lastActive;   // active and enabled at the last look (playOnAwake edge)
        [NonSerialized] float oneShotEnd = -1f;
        [NonSerialized] AudioClip oneShotClip;

        public AudioClip clip
        {
            get => m_clip;
            set
            {
                // A new clip ends what was playing.
                if (value != m_clip && playing)
                    Stop();
                m_clip = value;
            }
        }

        public float pitch
        {
            get => m_pitch;
            set { Fold(); m_pitch = value; }
        }

        public bool isPlaying
        {
            get
            {
                if (OneShotRunning)
                    return true;
                Settle();
                return playing && !paused;
            }
        }

        // Playback position in seconds.
        public float time
        {
            get
            {
                if (!playing || m_clip == null)
                    return 0f;
                float p = Math.Max(0f, Position);
                float len = m_clip.length;
                if (len <= 0f)
                    return 0f;
                return loop ? p % len : Math.Min(p, len);
            }
            set
            {
                Fold();
                pos = Math.Max(0f, value);
            }
        }

        public int timeSamples
        {
            get => m_clip == null ? 0 : (int)(time * m_clip.frequency);
            set { if (m_clip != null) time = (float)value / m_clip.frequency; }
        }

        public void Play()
        {
            Start(0f);
        }

        public void PlayDelayed(float delay)
        {
            Start(Math.Max(0f, delay));
        }

        // Plays a clip over whatever this source plays, without touching clip or isPlaying's own sound.
        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !CanPlay())
                return;
            float speed = Math.Abs(m_pitch);
            float end = speed > 0f ? Time.unscaledTime + clip.length / speed : float.MaxValue;
            oneShotEnd = Math.Max(oneShotEnd, end);
            oneShotClip = clip;
            Announce(clip);
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            pos = 0f;
            announced = false;
            oneShotEnd = -1f;
            stamp = Time.unscaledTime;
        }

        public void Pause()
        {
            if (!playing || paused)
                return;
            Fold();
            paused = true;
        }

        public void UnPause()
        {
            if (!paused)
                return;
            Fold();
            paused = false;
        }

        void Start(float delay)
        {
            if (m_clip == null || !CanPlay())
                return;
            playing = true;
            paused = false;
            pos = -delay;
            stamp = Time.unscaledTime;
            announced = false;
            if (delay <= 0f)
            {
                announced = true;
                Announce(m_clip);
            }
        }

        bool Live => gameObject.activeInHierarchy && enabled && !gameObject.standInAsset;

        bool CanPlay()
        {
            if (Live)
                return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        void Announce(AudioClip c)
        {
            Console.WriteLine("[audio] " + c.name + " on " + Host.PathOf(gameObject));
        }

        bool OneShotRunning => oneShotEnd >= 0f && Time.unscaledTime < oneShotEnd;

        bool Running => playing && !paused && !(AudioListener.pause && !ignoreListenerPause);

        float Position => pos + (Running ? (Time.unscaledTime - stamp) * Math.Abs(m_pitch) : 0f);

        // Books the time run so far into pos; call before anything that changes the running speed.
        void Fold()
        {
            pos = Position;
            stamp = Time.unscaledTime;
        }

        internal static void FoldAll()
        {
            foreach (var s in live)
                if (s != null)
                    s.Fold();
        }

        // Ends a sound whose clip has run out (not when looping).
        void Settle()
        {
            if (!playing || loop || m_clip == null)
                return;
            if (Position >= m_clip.length)
            {
                playing = false;
                paused = false;
                pos = 0f;
                announced = false;
            }
        }

        // Added by AddComponent: already enabled (with no clip yet), so playOnAwake has nothing to do.
        internal override void StandInAttached()
        {
            lastActive = Live;
            stamp = Time.unscaledTime;
            live.Add(this);
            MediaClock.Add(this);
        }

        internal override void StandInDetached()
        {
            live.Remove(this);
            MediaClock.Remove(this);
        }

        // A clone (Instantiate) wakes up with its clip: playOnAwake plays it once it is enabled.
        internal override void StandInCopyFrom(Component source, Func<object, object> remap)
        {
            base.StandInCopyFrom(source, remap);
            lastActive = false;
        }

        bool IMediaTickable.MediaTick()
        {
            if (this == null)
            {
                live.Remove(this);
                return false;
            }
            bool active = Live;
            if (active && !lastActive)
            {
                // Enabled: playOnAwake starts the clip (unless something already started it).
                lastActive = true;
                if (playOnAwake && m_clip != null && !playing)
                    Play();
            }
            else if (!active && lastActive)
            {
                // Disabled: the sound stops.
                lastActive = false;
                Stop();
            }
            if (playing && !announced && Position >= 0f)
            {
                announced = true;
                Announce(m_clip);
            }
            Settle();
            return true;
        }

        internal override string StandInDescribe()
        {
            if (OneShotRunning && oneShotClip != null && !(playing && !paused))
                return "audio " + oneShotClip.name;
            return isPlaying && m_clip != null ? "audio " + m_clip.name : null;
        }
    }
}
