/*
 * Phone handset behaviour for three phone kinds. Start allocates a looping ring sound at zero
 * volume. Holding the handset over a socket whose tag name matches the head socket raises it to
 * full volume, and leaving that socket or releasing the pointer mutes it again. While held there,
 * the handset also faces the socket: a wall phone flips its own scale, an old phone tilts its
 * sprite by rotatePos, and a modern phone mirrors its sprite. Pointer down and up swap the modern
 * phone between its in-hand and resting sprites.
 */
using System;
using Dollhouse.Core;
using Dollhouse.Extensions;
using UnityEngine;
using System.Collections;

namespace Dollhouse.Extensions {
    /// <summary>
    /// Phone script. With it we define if it's a phone and how it will act.
    /// </summary>
    public class DHEPhone : DHInteractive {
        public enum PhoneTypes {
            ModernPhone,
            OldPhone,
            WallmountedPhone
        }

        /// <summary>
        /// Enum for the type of phone you want to create.
        /// </summary>
        public PhoneTypes type;

        [UnityEngine.Header("Head socket.")] public DHSocketTag sock;

        [UnityEngine.Header("PhoneSocket in which enters.")] public DHSocketTag phoneSocket;

        #region Old phone

        [UnityEngine.Header("If it's an OldPhone.")]
        public float rotatePos;

        public AudioClip phoneSound;
        public bool isNotMuted;
        /// <summary>
        /// Audio channel for phoneSound, allocated in Start; it stays null when no sound is set, so
        /// each volume change checks it.
        /// </summary>
        private DHAudioController ac;
        /// <summary>
        /// Sprite rotation captured in Start and restored when an old phone leaves the head socket
        /// or is dropped loose.
        /// </summary>
        private Vector3 defaultRot;
        #endregion

        #region Modern phone

        [UnityEngine.Header("If it's a ModernPhone.")]
        public Sprite inPlace;

        public Sprite atMousePosition;

        #endregion

        /// <summary>
        /// Phones place socket
        /// </summary>

        [UnityEngine.Header("Phones place socket")]
        public DHSocketTag phonePlaceSocket;

        [UnityEngine.Header("If it's a WallMountedPhone.")]
        [UnityEngine.Header("If it's working vice-versa. (Only for WallMountedPhone)")]
        public bool flipIt;

        protected override void OnPointerUp(object sender, Vector2 position) {
            if (ac != null) {
                ac.Volume = 0;
            }

            // The resting sprite or rotation is restored only when the phone is not parented under
            // a socket. The sprite's scale is reset either way, which undoes the mirroring done
            // while held.
            if (GetComponentInParent<DHSocket>() == null) {
                if (type == PhoneTypes.ModernPhone) {
                    GetComponentInChildren<SpriteRenderer>().sprite = inPlace;
                }

                if (type == PhoneTypes.OldPhone) {
                    GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles = defaultRot;
                }
            }

            GetComponentInChildren<SpriteRenderer>().transform.localScale = Vector3.one;
        }

        protected override void OnPointerDown(object sender, Vector2 postition) {
            if (type == PhoneTypes.ModernPhone) {
                GetComponentInChildren<SpriteRenderer>().sprite = atMousePosition;
            }
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket) {
            // Sockets are matched by tag name, not by reference.
            if (socket.socketTag.name == phonePlaceSocket.socketTag.name && type == PhoneTypes.ModernPhone) {
                GetComponentInChildren<SpriteRenderer>().sprite = inPlace;
            }
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket) {
            if (socket.socketTag.name == sock.socketTag.name) {
                if (phoneSound != null) {
                    if (ac != null) {
                        ac.Volume = 0;
                    }

                    // Clearing the flag lets the next hold raise the volume again.
                    isNotMuted = false;
                }

                if (type == PhoneTypes.OldPhone) {
                    GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles = defaultRot;
                }
            }
        }

        protected override void OnOverSocketHold(object sender, DHSocket socket) {
            if (socket.socketTag.name == sock.socketTag.name) {
                // The flag makes the volume rise once per stay instead of on every hold call.
                if (phoneSound != null && !isNotMuted) {
                    if (ac != null) {
                        ac.Volume = 1;
                    }

                    isNotMuted = true;
                }

                #region WallmountedPhone

                // The wall phone faces the socket side by flipping its own x scale. Example: a
                // phone at x 2 and a socket at x 1 give scale one, or -1 when flipIt is set.
                if (type == PhoneTypes.WallmountedPhone) {
                    if (!flipIt) {
                        if (transform.position.x > socket.transform.position.x) {
                            transform.localScale = Vector3.one;
                        } else {
                            transform.localScale = new Vector3(-1, 1, 1);
                        }
                    } else {
                        if (transform.position.x > socket.transform.position.x) {
                            transform.localScale = new Vector3(-1, 1, 1);
                        } else {
                            transform.localScale = Vector3.one;
                        }
                    }
                }

                #endregion

                #region OldPhone

                // The tilt sign follows the side: with rotatePos 30, a phone right of the socket
                // gets -30 degrees and one to the left gets 30.
                if (type == PhoneTypes.OldPhone) {
                    if (transform.position.x > socket.transform.position.x) {
                        GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles =
                                new Vector3(0, 0, -rotatePos)
                            ;
                    } else {
                        GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles =
                            new Vector3(0, 0, rotatePos);
                    }
                }

                #endregion

                #region ModernPhone

                if (type == PhoneTypes.ModernPhone) {
                    if (transform.position.x > socket.transform.position.x) {
                        GetComponentInChildren<SpriteRenderer>().transform.localScale =
                            new Vector3(-1, 1, 1);
                    } else {
                        GetComponentInChildren<SpriteRenderer>().transform.localScale = Vector3.one;
                    }
                }

                #endregion
            }
        }

        /// <summary>
        /// The sound starts looping at zero volume, so holding the phone only changes the volume
        /// rather than starting playback. The routine ends after one frame.
        /// </summary>
        private IEnumerator Start() {
            defaultRot = GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles;
            if (phoneSound != null) {
                ac = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(phoneSound, true, true, transform);
                ac.LockZToCamera = true;
                ac.Loop = true;
                ac.Volume = 0;
                ac.Play();
            }

            yield return null;
        }
    }
}
