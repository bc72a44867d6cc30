using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Core
{
    /// <summary>
    /// Rooms interpolate sounds depending on the position of the camera, invoked by
    /// Navigators and also on start.
    /// </summary>
    public class DHRoom : DHMonoBehaviour
    {
        /// <summary>
        /// Quick access to a singleton for objects to get what room they are in.
        /// </summary>
        public static List<DHRoom> rooms = new List<DHRoom>();

        /// <summary>
        /// Shortcut to the hierachy.
        /// </summary>
        public GameObject SaveHierarchy;

        /// <summary>
        /// This room's tag, useful to Link this live value.
        /// </summary>
        public DHGeneralGameManager.RoomInformations RoomTag = new DHGeneralGameManager.RoomInformations();

        /// <summary>
        /// Another room's tag.
        /// </summary>
        public DHGeneralGameManager.RoomInformations PreviousRoom = new DHGeneralGameManager.RoomInformations();

        private AudioSource sourceOne;
        private AudioSource sourceTwo;

        /// <summary>
        /// The interpolator, blends the background sounds between clips.
        /// </summary>
        [System.Serializable]
        public class BackgroundAudioInterpolation
        {
            /// <summary>
            /// The AudioData, holds the start and end vector, along with a clip.
            /// </summary>
            [System.Serializable]
            public class AudioInterpolateData
            {
                public AudioClip clip;
                public float start;
                public float end = 1.0f;

                /// <summary>
                /// Way to calculate if the value is inside of the range.
                /// </summary>
                /// <param name="value">The value, between 0 and 1.</param>
                /// <returns>A value of 0; Mean it's inside the range, else it's outside.</returns>
                public float IsInRange(float value)
                {
                    // Good
                    if (value >= start && value <= end)
                    {
                        return 0f;
                    }
                    // Below the start
                    else if (value < start)
                    {
                        return -(start - value);
                    }
                    // Passed the end.
                    else
                    {
                        return value - end;
                    }
                }
            }

            [SerializeField]
            private float volumeMultiplier = 0f;
            public float Volume
            {
                get
                {
                    return this.volumeMultiplier;
                }
                set
                {
                    this.volumeMultiplier = value;
                    this.volumeMultiplier = Mathf.Clamp(this.volumeMultiplier, 0f, 1f);
                }
            }

            public List<AudioInterpolateData> soundData;

            public void UpdateSounds(AudioSource srcOne, AudioSource srcTwo, float roomPositionPercentage)
            {
                // Need to be sorted!
                if (this.soundData.Count > 1)
                {
                    // Keep between limits.
                    roomPositionPercentage = Mathf.Clamp(roomPositionPercentage, 0f, 1f);

                    // Check all sounds.
                    for (int a = 0; a < this.soundData.Count - 1; a++)
                    {
                        AudioInterpolateData currentInterpolateData = soundData[a];
                        AudioInterpolateData nextInterpolateData = soundData[a + 1];

                        // Find out in what direction the value is.
                        float rangeValueTest = currentInterpolateData.IsInRange(roomPositionPercentage);
                        float rangeValueTestNextAudio = nextInterpolateData.IsInRange(roomPositionPercentage);

                        // Set to the current one.
                        if (rangeValueTest == 0f)
                        {
                            if (soundData[a].clip != null)
                            {
                                // Changed the clip.
                                if (srcOne.clip != soundData[a].clip)
                                {
                                    if (srcOne.isPlaying)
                                    {
                                        srcOne.Stop();
                                    }
                                    srcOne.clip = soundData[a].clip;
                                    srcOne.Play();
                                }
                                srcOne.volume = this.volumeMultiplier;
                                if (!srcOne.isPlaying)
                                {
                                    srcOne.Play();
                                }

                                // Disable the other
                                if (srcTwo.isPlaying)
                                {
                                    srcTwo.Stop();
                                }
                                srcTwo.volume = 0f;
                                srcTwo.clip = null;
                            }

                        }
                        else if (rangeValueTestNextAudio == 0f)
                        {
                            // Set to the middle one
                            if (srcTwo.clip != soundData[a + 1].clip)
                            {
                                if (srcTwo.isPlaying)
                                {
                                    srcTwo.Stop();
                                }
                                srcTwo.clip = soundData[a + 1].clip;
                                srcTwo.Play();
                            }
                            srcTwo.volume = this.volumeMultiplier;
                            if (!srcTwo.isPlaying)
                            {
                                srcTwo.Play();
                            }

                            // Disable the other.
                            if (srcOne.isPlaying)
                            {
                                srcOne.Stop();
                            }
                            srcOne.volume = 0f;
                            srcOne.clip = null;
                        }
                        else if (rangeValueTest > 0f && rangeValueTestNextAudio < 0f)
                        {
                            // Interpolate both songs since there is a gap between the two.
                            float totalDistance = soundData[a + 1].start - soundData[a].end;

                            // Make sure it looks smooth (Not exponential) else I believe it jumps at the end.
                            float normalizedPercent = 1f - (rangeValueTest / totalDistance);
                            float normalizedPercentNext = 1f - (-rangeValueTestNextAudio / totalDistance);

                            // First audio, set it up.
                            if (srcOne.clip != soundData[a].clip)
                            {
                                if (srcOne.isPlaying)
                                {
                                    srcOne.Stop();
                                }
                                srcOne.clip = soundData[a].clip;
                            }
                            if (!srcOne.isPlaying)
                            {
                                srcOne.Play();
                            }
                            srcOne.volume = normalizedPercent * this.volumeMultiplier;

                            // Next Audio, set it up.
                            if (srcTwo.clip != soundData[a + 1].clip)
                            {
                                if (srcTwo.isPlaying)
                                {
                                    srcTwo.Stop();
                                }
                                srcTwo.clip = soundData[a + 1].clip;
                            }
                            if (!srcTwo.isPlaying)
                            {
                                srcTwo.Play();
                            }
                            srcTwo.volume = normalizedPercentNext * this.volumeMultiplier;
                        }
                    }
                }
                // If there is only one, just set this one and disable the other.
                else if (soundData.Count == 1)
                {
                    if (soundData[0].clip != null)
                    {
                        if (!srcOne.isPlaying)
                        {
                            srcOne.Play();
                        }
                        srcOne.clip = soundData[0].clip;
                        srcOne.volume = this.volumeMultiplier;
                    }
                }
            }
        }

        [HideInInspector]
        public BackgroundAudioInterpolation backgroundAudioInterpolation;

        public void UpdateBackgroundMusic(float percent)
        {
            this.backgroundAudioInterpolation.UpdateSounds(this.sourceOne, this.sourceTwo, percent);
        }

        public bool Mute
        {
            get
            {
                return this.sourceOne.mute && this.sourceTwo.mute;
            }
            set
            {
                this.sourceOne.mute = this.sourceTwo.mute = value;
            }
        }

        private void Awake()
        {
            this.sourceOne = this.gameObject.AddComponent<AudioSource>();
            this.sourceTwo = this.gameObject.AddComponent<AudioSource>();

            this.sourceOne.spatialBlend = 0f;
            this.sourceTwo.spatialBlend = 0f;
            this.sourceOne.loop = this.sourceTwo.loop = true;
        }

        private IEnumerator Start()
        {
            while (DHCameraManager.Instance == null)
            {
                yield return null;
            }
            DHCameraManager.Instance.onRoomChanged += RoomChanged;
            DHCameraManager.Instance.onCameraMoved += CameraMoved;

            this.CameraMoved(MonoSingleton<DHGameManager>.Instance.gameCamera.transform.position.x);
        }

        private void CameraMoved(float newPositionX)
        {
            if (this.IsInThisRoom())
            {
                float percentFromCamera = Mathf.InverseLerp(DHCameraManager.Instance.CurrentRoom.leftLimit, DHCameraManager.Instance.CurrentRoom.rightLimit, newPositionX);
                this.UpdateBackgroundMusic(percentFromCamera);
            }
        }

        private void RoomChanged(DHGeneralGameManager.RoomInformations room)
        {
            // Update the sounds from the percentage, if we're in the new room.
            if (this.IsInThisRoom(room))
            {
                float percentFromCamera = Mathf.InverseLerp(room.leftLimit, room.rightLimit, MonoSingleton<DHGameManager>.Instance.gameCamera.transform.position.x);
                this.UpdateBackgroundMusic(percentFromCamera);
            }
            else
            {
                this.sourceOne.volume = this.sourceTwo.volume = 0f;
            }
        }

        /// <summary>
        /// Check if the room is in the same name as the room of the game.
        /// </summary>
        /// <returns>True, else false.</returns>
        public bool IsInThisRoom(DHGeneralGameManager.RoomInformations room = null)
        {
            if (room == null)
            {
                room = DHCameraManager.Instance.CurrentRoom;
            }

            if (DHCameraManager.Instance.CurrentRoom == null)
            {
                return false;
            }

            if (room.RoomName != this.RoomTag.RoomName)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Auto Add itself to the rooms.
        /// </summary>
        void OnEnable()
        {
            rooms.Add(this);
        }

        /// <summary>
        /// Remove itself from rooms
        /// </summary>
        void OnDisable()
        {
            rooms.Remove(this);
        }

        private void OnDestroy()
        {
            DHCameraManager.Instance.onRoomChanged -= this.RoomChanged;
            DHCameraManager.Instance.onCameraMoved -= this.CameraMoved;
        }
    }
}
