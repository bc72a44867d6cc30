/*
 * Plays the game's sounds from pools of DHAudioController objects, one pool per AudioClip, each
 * controller made on demand under DHGameManager. Play, Get and AllocForCustomUse all go through
 * GetControllerFromDictionary, which reuses a controller of that clip that is not playing and adds
 * a new one when all are busy. Sounds can also be picked by category from the inspector arrays of
 * drop, consuming and gift sounds. HandleAwake must build the collections before any of these
 * calls, and HandleLateUpdate keeps each controller in lockZToCamera at the camera's z.
 */
namespace Dollhouse.Core
{
    using System.Collections.Generic;

    using UnityEngine;

    [CommonManager]
    [FastSerializer.IgnoreFastSerialize]
    public class DHSoundManager : ManagerSingleton<DHSoundManager>
    {
        #region Fields

        /// <summary>
        /// Played at start when the camera is in the start room; its length also times the
        /// room-changed event.
        /// </summary>
        public AudioClip thisIsMyTown;

        public DropData[] dropSounds;

        /// <summary>
        /// Looked up by entry name, where the name is a GeneralConsumingSound value's text, such as
        /// "Bite".
        /// </summary>
        public SoundData[] consumingSounds;

        public SoundData[] giftSounds;

        private AudioListener listener;

        /// <summary>
        /// One pool per clip; entries read as null once their component is destroyed, and
        /// controllers taken with lockController leave the pool.
        /// </summary>
        private Dictionary<AudioClip, List<DHAudioController>> controllers;

        [HideInInspector]
        public List<DHAudioController> lockZToCamera;
        #endregion Fields

        #region Properties

        /// <summary>
        /// Found lazily with FindObjectOfType and cached; the 3D setup reads its z.
        /// </summary>
        public AudioListener Listener
        {
            get
            {
                if (null == this.listener)
                {
                    this.listener = FindObjectOfType<AudioListener>();
                }

                return this.listener;
            }
        }

        #endregion Properties

        #region Methods

        #region Public Methods

        /// <summary>
        /// Linear search that returns the first entry of the given type, or null when none has it.
        /// </summary>
        public DropData GetDropData(GeneralDropSoundClipsType type)
        {
            foreach (DropData _o in this.dropSounds)
            {
                if (_o.type == type)
                {
                    return _o;
                }
            }

            return null;
        }

        /// <summary>
        /// Gathers every entry whose name equals soundName and returns one at random, so same-named
        /// entries act as variants: with three matches, Random.Range(0, 3) picks index 0, 1 or 2.
        /// Returns null when none match.
        /// </summary>
        public SoundData GetFoodSoundData(SoundData[] soundType, string soundName)
        {
            List<SoundData> foodList = new List<SoundData>();
            foreach (var t in soundType)
            {
                if (t.name == soundName)
                {
                    foodList.Add(t);
                }
            }

            if (foodList.Count == 0)
            {
                return null;
            }

            return foodList[UnityEngine.Random.Range(0, foodList.Count)];
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// The controller is added before the AudioSource; Doppler is off and nothing plays on
        /// load.
        /// </summary>
        private DHAudioController CreateController(AudioClip clip)
        {
            var go = new GameObject("sound_" + clip.name);
            var controller = go.AddComponent<DHAudioController>();
            var audioSource = go.AddComponent<AudioSource>();
            audioSource.clip = clip;
            audioSource.dopplerLevel = 0;
            audioSource.playOnAwake = false;

            go.transform.parent = DHGameManager.Instance.transform;
            go.transform.localPosition = Vector3.zero;

            return controller;
        }

        /// <summary>
        /// Always makes a new controller and appends it to the clip's pool, creating the list on
        /// first use.
        /// </summary>
        private DHAudioController AddClipToDictionary(AudioClip clip)
        {
            DHAudioController controller = this.CreateController(clip);

            if (false == this.controllers.ContainsKey(clip))
            {
                this.controllers.Add(clip, new List<DHAudioController>());
            }

            this.controllers[clip].Add(controller);

            return controller;
        }

        /// <summary>
        /// Prunes destroyed entries, then reuses the first controller that is not playing; only
        /// when all are playing is another one added.
        /// </summary>
        private DHAudioController GetControllerFromDictionary(AudioClip clip)
        {
            if (false == this.controllers.ContainsKey(clip))
            {
                return this.AddClipToDictionary(clip);
            }

            for (int k = 0; k < this.controllers[clip].Count; k++)
            {
                if (null == this.controllers[clip][k])
                {
                    this.controllers[clip].RemoveAt(k);
                    // Steps back so the entry that moved into slot k is checked too.
                    k--;
                }
            }

            foreach (DHAudioController c in this.controllers[clip])
            {
                if (false == c.IsPlaying)
                {
                    return c;
                }
            }

            return this.AddClipToDictionary(clip);
        }

        /// <summary>
        /// PlayIDs come from one static counter, so an ID marks one play of one controller; once
        /// that controller is played again its ID changes and the old ID gives false.
        /// </summary>
        public bool IsControllerWithIDPlaying(AudioClip clip, int ID)
        {
            List<DHAudioController> list = null;
            if (this.controllers.TryGetValue(clip, out list))
            {
                int count = list.Count;
                for (int i = 0; i < count; ++i)
                {
                    if (list[i].PlayID == ID)
                    {
                        return list[i].IsPlaying;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Stops the controller only while it still carries that play's ID, so one already reused
        /// for a newer play is left alone.
        /// </summary>
        public void StopControllerWithIDPlaying(AudioClip clip, int ID)
        {
            List<DHAudioController> list = null;
            if (this.controllers.TryGetValue(clip, out list))
            {
                int count = list.Count;
                for (int i = 0; i < count; ++i)
                {
                    if (list[i].PlayID == ID && list[i].IsPlaying)
                    {
                        list[i].Stop();
                    }
                }
            }
        }

        #endregion Protected Methods

        /// <summary>
        /// Both collections must exist before any Play, Get or lockZToCamera use, since none of
        /// them checks for null.
        /// </summary>
        public override void HandleAwake()
        {
            this.lockZToCamera = new List<DHAudioController>();
            this.controllers = new Dictionary<AudioClip, List<DHAudioController>>();
            base.HandleAwake();
        }

        public override void HandleStart()
        {
            this.listener = FindObjectOfType<AudioListener>();
            // Only in the start room: the town clip plays, and after its length PlayMainSound
            // sends the room-changed event.
            if (ManagerSingleton<DHGeneralGameManager>.Instance.IsStartRoom(ManagerSingleton<DHCameraManager>.Instance.CurrentRoom))
            {
                DHAudioController controller = DHSoundManager.Instance.Play(this.thisIsMyTown);
                if (null != controller)
                {
                    DHGameManager.Instance.eventsDispatcher.AddTimedEvent(this.PlayMainSound, this.thisIsMyTown.length);
                    // Destroys the controller component, not its GameObject; the pool's entry then
                    // reads as null and is pruned on the next lookup.
                    Destroy(controller, this.thisIsMyTown.length);
                }
            }
        }

        /// <summary>
        /// Removes its own timed event first, then has the camera manager send the room-changed
        /// event.
        /// </summary>
        private void PlayMainSound(object sender)
        {
            DHGameManager.Instance.eventsDispatcher.RemoveTimedEvent(this.PlayMainSound);
            DHCameraManager.Instance.SendRoomChangedEvent();
        }

        public override void HandleLateUpdate()
        {
            float newZ = DHCameraBounds.Instance.WorldPositionZ;
            int max = this.lockZToCamera.Count;
            for (int i = 0; i < max; i++)
            {
                if (null != this.lockZToCamera[i])
                {
                    this.lockZToCamera[i].WorldPositionZ = newZ;
                }
                else
                {
                    // Removing shifts later entries down, so max and i both step back: with three
                    // entries and entry 1 destroyed, max becomes 2 and i returns to 0, so the next
                    // pass checks the former entry 2.
                    this.lockZToCamera.RemoveAt(i);
                    max--;
                    i--;
                }
            }
        }

        public override void HandleDisable()
        {
        }

        #region Public Methods
        /// <summary>
        /// Hands out a controller without playing it or resetting its parent, loop or volume, so a
        /// reused one keeps what its last user set.
        /// </summary>
        public DHAudioController AllocForCustomUse(AudioClip clip, bool lockController = false, bool is3D = false, Transform target = null)
        {
            if (null == clip)
            {
                return null;
            }

            if (false == this.controllers.ContainsKey(clip))
            {
                this.AddClipToDictionary(clip);
            }

            DHAudioController controller = this.GetControllerFromDictionary(clip);

            // Out of the pool, the controller is never handed out again nor found by the ID
            // lookups; the caller owns it.
            if (lockController)
            {
                this.controllers[clip].Remove(controller);
            }

            if (is3D)
            {
                controller.is3D = is3D;
                controller.Distance = 1f;
                controller.MaxDistance = 25f;
                controller.Rolloff = DHAudioController.RolloffMode.linear;
                controller.transform.parent = target;
                controller.transform.localPosition = Vector3.zero;
                // Matches the listener's z at this moment, so x and y distance drive the linear
                // rolloff.
                controller.WorldPositionZ = this.Listener.transform.position.z;
            }

            return controller;
        }

        public DHAudioController Play(AudioClip clip, float volume = 1f, float delay = 0f, bool loop = false, bool is3D = false, Transform target = null, bool fadeIn = false, bool fadeOut = false, float distance = 1f)
        {
            if (null == clip)
            {
                return null;
            }

            if (false == this.controllers.ContainsKey(clip))
            {
                this.AddClipToDictionary(clip);
            }

            DHAudioController controller = this.GetControllerFromDictionary(clip);
            // A pooled controller may still hang under an earlier target, so it is first brought
            // back under DHGameManager.
            controller.transform.parent = DHGameManager.Instance.transform;
            controller.transform.localPosition = Vector3.zero;

            controller.is3D = is3D;
            if (is3D)
            {
                // With is3D but no target, the sound stays 3D at DHGameManager's origin and keeps
                // its earlier distance and rolloff.
                if (null != target)
                {
                    controller.MaxDistance = 25f;
                    controller.Rolloff = DHAudioController.RolloffMode.linear;
                    controller.transform.parent = target;
                    controller.transform.localPosition = Vector3.zero;
                    controller.WorldPositionZ = this.Listener.transform.position.z;
                    controller.Distance = distance;
                }
            }

            controller.Loop = loop;
            controller.Volume = volume;
            // Both flags false, or both true, play plainly after delay; one flag alone fades
            // instead and the delay is not used.
            if (fadeIn == fadeOut)
            {
                controller.Play(delay);
            }
            else
            {
                if (fadeIn)
                {
                    // FadeIn reads the volume just set, so the sound rises from 0 to volume.
                    controller.FadeIn();
                }
                else
                {
                    controller.FadeOut();
                }
            }

            return controller;
        }

        /// <summary>
        /// Sets up a controller like Play but leaves starting it to the caller; until then it
        /// counts as free, so the next Get or Play of the same clip may return it again.
        /// </summary>
        public DHAudioController Get(AudioClip clip, float volume = 1f, float delay = 0f, bool loop = false, bool is3D = false, Transform target = null, float distance = 1f)
        {
            if (null == clip)
            {
                return null;
            }

            if (false == this.controllers.ContainsKey(clip))
            {
                this.AddClipToDictionary(clip);
            }

            DHAudioController controller = this.GetControllerFromDictionary(clip);
            controller.transform.parent = DHGameManager.Instance.transform;
            controller.transform.localPosition = Vector3.zero;

            controller.is3D = is3D;
            if (is3D)
            {
                if (null != target)
                {
                    controller.MaxDistance = 25f;
                    controller.Rolloff = DHAudioController.RolloffMode.linear;
                    controller.transform.parent = target;
                    controller.transform.localPosition = Vector3.zero;
                    controller.WorldPositionZ = this.Listener.transform.position.z;
                    controller.Distance = distance;
                }
            }

            controller.Loop = loop;
            controller.Volume = volume;

            return controller;
        }

        /// <summary>
        /// A negative volume takes the entry's own: -1 with an entry volume of 0.6 plays at 0.6,
        /// while 0 plays silently.
        /// </summary>
        public DHAudioController Play(GeneralConsumingSound type, float volume = -1f, float delay = 0f, bool loop = false, bool is3D = false, Transform target = null, bool fadeIn = false, bool fadeOut = false, float distance = 1f)
        {
            var data = this.GetFoodSoundData(this.consumingSounds, type.ToString());
            if (null == data)
            {
                return null;
            }

            return this.Play(
                data.audio,
                volume < 0f ? data.volume : volume,
                delay,
                loop,
                is3D,
                target,
                fadeIn,
                fadeOut,
                distance
                );
        }

        /// <summary>
        /// Same volume rule as the consuming overload, using the first DropData of that type.
        /// </summary>
        public DHAudioController Play(GeneralDropSoundClipsType type, float volume = -1f, float delay = 0f, bool loop = false, bool is3D = false, Transform target = null, bool fadeIn = false, bool fadeOut = false, float distance = 1f)
        {
            DropData data = this.GetDropData(type);
            if (null == data)
            {
                return null;
            }

            return this.Play(
                data.clip,
                volume < 0f ? data.volume : volume,
                delay,
                loop,
                is3D,
                target,
                fadeIn,
                fadeOut,
                distance
                );
        }

        /// <summary>
        /// Plays only the first gift entry with that name, at its own volume and in 2D; an unknown
        /// name plays nothing.
        /// </summary>
        public void PlayGiftSound(string soundName)
        {
            for (int i = 0; i < this.giftSounds.Length; ++i)
            {
                if (this.giftSounds[i].name != soundName)
                { continue; }

                DHAudioController con = this.Play(this.giftSounds[i].audio, this.giftSounds[i].volume);
                con.is3D = false;
                break;
            }
        }
        #endregion Public Methods

        #endregion Methods

        /// <summary>
        /// Matched by name, via ToString, against SoundData.name in consumingSounds.
        /// </summary>
        public enum GeneralConsumingSound : byte
        {
            Default,
            Bite,
            Drink,
            Custom,
        }

        /// <summary>
        /// Matched by value against DropData.type in dropSounds.
        /// </summary>
        public enum GeneralDropSoundClipsType
        {
            Default,
            Glass,
            Heavy,
            Wood,
            Clothes,
            Paper,
            Foods,
            Plastic,
            NecklaceEasymetal,
            Metal,
            None,
            Diamond,
            LightMetal,
        }

        [System.Serializable]
        public class DropData
        {
            public GeneralDropSoundClipsType type;

            public AudioClip clip;

            [Range(0f, 1f)]
            public float volume;
        }

        [System.Serializable]
        public class SoundData
        {
            public string name;
            public AudioClip audio;
            [Range(0f, 1f)]
            public float volume = 1f;
        }
    }
}
