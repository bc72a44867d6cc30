/*
 * Turns a wheel while it is held so that it follows the pointer, using the signed angle from the
 * object's world position to the pointer. A rotation sound loops only while that angle keeps
 * changing; releasing the wheel stops the sound and records the angle.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.API;
using Dollhouse.Extensions;
using Dollhouse.VR;

namespace Dollhouse.Custom.Hotel
{
    public class DHCShipWheel : DHInteractive
    {
        SpriteRenderer wheel;
        DHClickableObject click;
        float lastAnlge;
        DHAudioController aud;
        public AudioClip rotateSound;
        void Start()
        {
            this.FillFromCildren(ref wheel);
        }
        float Angle(Vector2 vec1, Vector2 vec2)
        {
            // Vector2.Angle is unsigned (0 to 180), so the sign comes from whether the pointer is
            // below the center. A pointer straight below gives -90.
            Vector2 v2 = vec2 - vec1;
            var sign = (vec2.y < vec1.y) ? -1.0f : 1.0f;
            return Vector2.Angle(Vector2.right, v2) * sign;
        }
        protected override void OnPointerUp(object sender, Vector2 position)
        {
            float angle = Angle(WorldPosition, position);
            lastAnlge = angle;
            if (aud != null)
                aud.Stop();
        }
        protected override void OnPointerHold(object sender, Vector2 position)
        {
            float angle = Angle(WorldPosition, position);
            // An unchanged angle between two holds counts as no movement and stops the loop sound.
            if (angle != lastAnlge)
            {
                LocalRotation = angle;
                if (aud == null || (aud != null && !aud.IsPlaying))
                    aud = DHSoundManager.Instance.Play(rotateSound, 1f, 0, true);
            }
            else
            {
                if (aud != null)
                    aud.Stop();
            }
            lastAnlge = angle;
        }
        protected override void OnPointerDown(object sender, Vector2 postition)
        {
        }
    }
}
