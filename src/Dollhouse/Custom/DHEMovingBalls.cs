using System.Collections;
using UnityEngine;
using DG.Tweening;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
    public class DHEMovingBalls : DHMonoBehaviour

    {

        public AudioClip movingBallSound;
        DHAudioController movingBallSoundAc;

        public DHClickableObject moveBalls;
        public SpriteRenderer firstBall;
        public SpriteRenderer endBall;

        private bool firstBallMoving;
        private bool endBallMoving;

        private bool stopAnimation = true;

        private int cooldown = 1;
        private bool canBeClicked = true;

        // Use this for initialization
        IEnumerator Start()
        {
            moveBalls.OnPointerDown += HandlePointerDown;

            movingBallSoundAc = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(movingBallSound);
            movingBallSoundAc.Set3D(1); //1 means its 3d
            movingBallSoundAc.transform.SetParent(transform); // Cuz the sound is 3D, it needs a postion to use.
            movingBallSoundAc.transform.localPosition = Vector3.zero; // Parented to this object with position 0 so the sound comes from the balls
            movingBallSoundAc.WorldPositionZ = MonoSingleton<DHCameraBounds>.Instance.WorldPositionZ;
            movingBallSoundAc.LockZToCamera = true;
            yield return null;

        }

        void HandlePointerDown(object sender, Vector2 position)
        {
            if (canBeClicked)
            {
                if (firstBallMoving || endBallMoving) // This if is for the 'stop' function. So you can click in a 'flying ball' stopping it and it could be moved again .
                {
                    stopAnimation = !stopAnimation; // if the animation should play, stopAnimation becomes to false.
                }
                if (!firstBallMoving && !endBallMoving) // If both are stopped it then determines wich one will be moved
                {
                    stopAnimation = !stopAnimation; // if the animation should play, stopAnimation becomes to false.
                    if (moveBalls.PointerPosition.x < transform.position.x)
                    {
                        StartCoroutine(YMoveFirstBall());
                    }
                    else
                    {
                        StartCoroutine(YMoveEndBall());
                    }
                }
                // This is for making it more heavy. Cuz the numbers are really small, whoever plays is gonna be clicking really faster between the
                // balls, and without limiting the playspeed they'd be always moving and its not cool.
                // Applys to both balls
                canBeClicked = false;
                Invoke("ResetCooldown" , cooldown);
            }
        }
        void ResetCooldown()
        {
            canBeClicked = true;
        }

        void OnDestroy()
        {
        }



        // COROUTINES
        // Coroutines for the firstBall, turns first to -45 and after 0,3 seconds turns back to 0.
        IEnumerator YMoveFirstBall()
        {
            float endTime = Time.time + 0.3f;
            float currentRotation = firstBall.transform.localEulerAngles.z;
            float endRotation = -45;

            firstBallMoving = true;
            while (Time.time < endTime)
            {
                firstBall.transform.localEulerAngles = new Vector3(
                                                     firstBall.transform.localEulerAngles.x,
                                                     firstBall.transform.localEulerAngles.y,
                                                     Mathf.LerpAngle(currentRotation, endRotation, 1 - ((endTime - Time.time) / 0.3f))
                                                     );
                yield return null;
            }
            firstBall.transform.localEulerAngles = new Vector3(
                                                 firstBall.transform.localEulerAngles.x,
                                                 firstBall.transform.localEulerAngles.y,
                                                 endRotation
                                                 );

            endTime = Time.time + 0.3f;
            currentRotation = firstBall.transform.localEulerAngles.z;
            endRotation = 0;
            while (Time.time < endTime)
            {
                firstBall.transform.localEulerAngles = new Vector3(
                                                     firstBall.transform.localEulerAngles.x,
                                                     firstBall.transform.localEulerAngles.y,
                                                     Mathf.LerpAngle(currentRotation, endRotation, 1 - ((endTime - Time.time) / 0.3f))
                                                     );
                yield return null;
            }
            firstBall.transform.localEulerAngles = new Vector3(
                                                 firstBall.transform.localEulerAngles.x,
                                                 firstBall.transform.localEulerAngles.y,
                                                 endRotation
                                                 );
            // here when the ball hits the other it plays the hit sound.
            movingBallSoundAc.Play();
            firstBallMoving = false;
            if (!stopAnimation) // if the user presses again the ball , this will stop the animation.
            {
                StartCoroutine(YMoveEndBall()); // Alternates the next ball
            }
            firstBall.transform.localEulerAngles = Vector3.zero; // in case the ball was stopped by the other, it set's the rotation back to original one.
        }
        // Coroutines for the endBall, turns first to 45 and after 0,3 seconds turns back to 0.

        IEnumerator YMoveEndBall()
        {
            float endTime = Time.time + 0.3f;
            float currentRotation = endBall.transform.localEulerAngles.z;
            float endRotation = 45;

            endBallMoving = true;
            while (Time.time < endTime)
            {
                endBall.transform.localEulerAngles = new Vector3(
                                                     endBall.transform.localEulerAngles.x,
                                                     endBall.transform.localEulerAngles.y,
                                                     Mathf.LerpAngle(currentRotation, endRotation, 1 - ((endTime - Time.time) / 0.3f))
                                                     );
                yield return null;
            }
            endBallMoving = true;
            endBall.transform.localEulerAngles = new Vector3(
                                                 endBall.transform.localEulerAngles.x,
                                                 endBall.transform.localEulerAngles.y,
                                                 endRotation
                                                 );
            endTime = Time.time + 0.3f;
            currentRotation = endBall.transform.localEulerAngles.z;
            endRotation = 0;
            while (Time.time < endTime)
            {
                endBall.transform.localEulerAngles = new Vector3(
                                                     endBall.transform.localEulerAngles.x,
                                                     endBall.transform.localEulerAngles.y,
                                                     Mathf.LerpAngle(currentRotation, endRotation, 1 - ((endTime - Time.time) / 0.3f))
                                                     );
                yield return null;
            }
            endBall.transform.localEulerAngles = new Vector3(
                                                 endBall.transform.localEulerAngles.x,
                                                 endBall.transform.localEulerAngles.y,
                                                 endRotation
                                                 );
            movingBallSoundAc.Play();
            endBallMoving = false;
            if (!stopAnimation)
            {
                StartCoroutine(YMoveFirstBall());
            }
            endBall.transform.localEulerAngles = Vector3.zero;
        }
    }
}
