/*
 * One sound of the DHSoundManager: a component that plays its clip through the AudioSource beside
 * it. DHSoundManager adds the controller before the AudioSource, so the source is looked up on
 * first use. Every Play gives a new PlayID, and IsPlaying stays true until the clip has ended (or
 * Stop is called). FadeIn starts the clip at volume 0 and raises it to Volume; FadeOut lowers it to
 * 0 and stops. LockZToCamera lists the controller in DHSoundManager.lockZToCamera, which keeps its
 * z on the camera's.
 */
using System.Collections;
using UnityEngine;

namespace Dollhouse.Core
{
    public class DHAudioController : DHMonoBehaviour
    {
        #region Fields

        private const float FadeTime = 1f;

        private static int lastPlayID;

        private AudioSource audioSource;

        public bool _canBeUsed = true;

        public bool _loop;

        public bool DestroyWhenFinished;

        private bool lockZToCamera;

        private bool played;

        #endregion Fields

        #region Properties

        public AudioSource Source
        {
            get
            {
                if (null == this.audioSource)
                {
                    this.audioSource = GetComponent<AudioSource>();
                }

                return this.audioSource;
            }
        }

        public AudioSource source
        {
            get { return this.Source; }
            set { this.audioSource = value; }
        }

        public int PlayID { get; private set; }

        public bool IsPlaying
        {
            get { return this.Source.isPlaying; }
        }

        public bool CanBeUsed
        {
            get { return this._canBeUsed; }
            set { this._canBeUsed = value; }
        }

        public bool Loop
        {
            get { return this._loop; }
            set
            {
                this._loop = value;
                this.Source.loop = value;
            }
        }

        public float Volume
        {
            get { return this.Source.volume; }
            set { this.Source.volume = value; }
        }

        public float Pitch
        {
            get { return this.Source.pitch; }
            set { this.Source.pitch = value; }
        }

        /// <summary>
        /// The distance up to which the sound is heard at full volume.
        /// </summary>
        public float Distance
        {
            get { return this.Source.minDistance; }
            set { this.Source.minDistance = value; }
        }

        public float MaxDistance
        {
            get { return this.Source.maxDistance; }
            set { this.Source.maxDistance = value; }
        }

        public float Spread
        {
            get { return this.Source.spread; }
            set { this.Source.spread = value; }
        }

        public RolloffMode Rolloff
        {
            get { return this.Source.rolloffMode; }
            set { this.Source.rolloffMode = value; }
        }

        /// <summary>
        /// A 3D sound is heard from where the controller stands; a 2D one everywhere alike.
        /// </summary>
        public bool is3D
        {
            get { return this.Source.spatialBlend > 0f; }
            set { this.Source.spatialBlend = value ? 1f : 0f; }
        }

        /// <summary>
        /// Setting it moves the controller onto the new parent's position.
        /// </summary>
        public Transform Parent
        {
            get { return transform.parent; }
            set
            {
                transform.parent = value;
                transform.localPosition = Vector3.zero;
            }
        }

        public bool LockZToCamera
        {
            get { return this.lockZToCamera; }
            set
            {
                this.lockZToCamera = value;
                var locked = ManagerSingleton<DHSoundManager>.Instance.lockZToCamera;
                locked.Remove(this);
                if (value)
                {
                    locked.Add(this);
                }
            }
        }

        #endregion Properties

        #region Methods

        public void Play()
        {
            StopAllCoroutines();
            this.PlayID = ++lastPlayID;
            this.played = true;
            this.Source.Play();
        }

        public void Play(float delay)
        {
            if (delay <= 0f)
            {
                this.Play();
                return;
            }

            StopAllCoroutines();
            this.PlayID = ++lastPlayID;
            this.played = true;
            this.Source.PlayDelayed(delay);
        }

        public void Stop()
        {
            StopAllCoroutines();
            this.Source.Stop();
        }

        public void FadeIn()
        {
            float volume = this.Volume;
            this.Play();
            StartCoroutine(this.Fade(0f, volume, false));
        }

        public void FadeOut()
        {
            if (false == this.IsPlaying)
            {
                this.Play();
            }

            StartCoroutine(this.Fade(this.Volume, 0f, true));
        }

        /// <summary>
        /// Blends between a 2D sound (0) and a 3D one (1).
        /// </summary>
        public void Set3D(float blend)
        {
            this.Source.spatialBlend = blend;
        }

        private IEnumerator Fade(float from, float to, bool stopAtEnd)
        {
            for (float t = 0f; t < FadeTime; t += Time.deltaTime)
            {
                this.Source.volume = Mathf.Lerp(from, to, t / FadeTime);
                yield return null;
            }

            this.Source.volume = to;
            if (stopAtEnd)
            {
                this.Source.Stop();
                this.Source.volume = from;
            }
        }

        private void Update()
        {
            if (this.DestroyWhenFinished && this.played && false == this.IsPlaying)
            {
                Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            if (this.lockZToCamera && null != ManagerSingleton<DHSoundManager>.Instance)
            {
                ManagerSingleton<DHSoundManager>.Instance.lockZToCamera.Remove(this);
            }
        }

        #endregion Methods

        /// <summary>
        /// The rolloff as the AudioSource takes it; callers hand it one of these names, an
        /// AudioRolloffMode or its int value.
        /// </summary>
        public struct RolloffMode
        {
            public static readonly RolloffMode logarithmic = AudioRolloffMode.Logarithmic;
            public static readonly RolloffMode linear = AudioRolloffMode.Linear;
            public static readonly RolloffMode custom = AudioRolloffMode.Custom;

            private readonly AudioRolloffMode mode;

            public RolloffMode(AudioRolloffMode mode)
            {
                this.mode = mode;
            }

            public static implicit operator RolloffMode(AudioRolloffMode mode) { return new RolloffMode(mode); }
            public static implicit operator RolloffMode(int mode) { return new RolloffMode((AudioRolloffMode)mode); }
            public static implicit operator AudioRolloffMode(RolloffMode rolloff) { return rolloff.mode; }
            public static implicit operator int(RolloffMode rolloff) { return (int)rolloff.mode; }
        }
    }
}
