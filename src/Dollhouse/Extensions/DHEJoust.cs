/*
 * Joust toy with two horse sockets and a clickable joust trigger. Clicking the trigger when both
 * horses carry a character starts `Moving`. The horses slerp to their impact points over 0.5 s,
 * the child particle systems play and a random winner sign fades over 5 s. The horses then slerp
 * back over 3 s. During the run the joust collider, the characters' draggable colliders and their
 * `addToMenu` flags are turned off, and they are restored when `Moving` ends. Separately, the
 * socket handlers turn the armory pieces when an object enters or leaves a horse socket.
 */
using Dollhouse.Core;
using System.Collections;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEJoust : DHMonoBehaviour
    {
        public AudioClip horseWhining;

        public AudioClip horseRun;

        public AudioClip horseImpact;

        public Transform leftHorse;

        public Transform leftImpactPlace;

        public DHSocket leftHorseSocket;

        public Transform rightHorse;

        public Transform rightImpactPlace;

        public DHSocket rightHorseSocket;

        public DHClickableObject joust;

        /// <summary>
        /// Start positions, recorded in `Start` and again at the beginning of each run. The horses
        /// return to these points.
        /// </summary>
        public Vector3 endLeftGlobal;

        public Vector3 endRightGlobal;

        public SpriteRenderer leftWinner;

        public SpriteRenderer rightWinner;

        private void Start()
        {
            this.joust.OnPointerDown += DuelHandler;
            this.leftHorseSocket.OnReceivedObject += LeftReceive;
            this.leftHorseSocket.OnRemovedObject += LeftRemove;
            this.rightHorseSocket.OnReceivedObject += RightReceive;
            this.rightHorseSocket.OnRemovedObject += RightRemove;
            this.endLeftGlobal = this.leftHorse.position;
            this.endRightGlobal = this.rightHorse.position;
            // Alpha is forced to 1 before hiding, so the first fade starts fully opaque.
            this.leftWinner.color = new Color(this.leftWinner.color.r, this.leftWinner.color.g, this.leftWinner.color.b, 1f);
            this.rightWinner.color = new Color(this.rightWinner.color.r, this.rightWinner.color.g, this.rightWinner.color.b, 1f);
            this.leftWinner.gameObject.SetActive(false);
            this.rightWinner.gameObject.SetActive(false);
            // Stops and clears the impact particles so nothing shows before the first collision.
            ParticleSystem[] componentsInChildren = GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particleSystem in componentsInChildren)
            {
                particleSystem.Stop();
                particleSystem.Clear();
            }
            // Both sockets must hold a character, because `DisableEnableBoxColliders` dereferences
            // both without a check.
            if (this.leftHorseSocket.GetComponentInChildren<DHECharacterController>() != null && this.rightHorseSocket.GetComponentInChildren<DHECharacterController>() != null)
            {
                DisableEnableBoxColliders(true);
            }
            this.joust.GetComponent<BoxCollider2D>().enabled = true;
            // These assignments write back positions read a few lines earlier, so the horses stay
            // where they are.
            this.leftHorse.position = this.endLeftGlobal;
            this.rightHorse.position = this.endRightGlobal;
            if (this.leftHorse.GetComponentInChildren<DHECharacterController>() != null)
            {
                this.leftHorse.GetComponentInChildren<DHECharacterController>().addToMenu = true;
            }
            if (this.rightHorse.GetComponentInChildren<DHECharacterController>() != null)
            {
                this.rightHorse.GetComponentInChildren<DHECharacterController>().addToMenu = true;
            }
        }

        private void DuelHandler(object sender, Vector2 pos)
        {
            // The character check looks under the horse transforms, while
            // `DisableEnableBoxColliders` looks under the sockets. The second operand relies on
            // Unity's implicit bool conversion of the component.
            if (this.leftHorse.GetComponentInChildren<DHECharacterController>() != null && this.rightHorse.GetComponentInChildren<DHECharacterController>())
            {
                // Cancels any running joust and fade. The winner signs are therefore hidden and
                // reset to opaque by hand, since an interrupted `FadeOut` would leave them
                // half-faded.
                StopAllCoroutines();
                this.leftWinner.gameObject.SetActive(false);
                this.rightWinner.gameObject.SetActive(false);
                this.leftWinner.color = new Color(this.leftWinner.color.r, this.leftWinner.color.g, this.leftWinner.color.b, 1f);
                this.rightWinner.color = new Color(this.rightWinner.color.r, this.rightWinner.color.g, this.rightWinner.color.b, 1f);
                ManagerSingleton<DHSoundManager>.Instance.Play(this.horseWhining, 1f, 0f, false, false, null, false, false, 1f);
                StartCoroutine(Moving());
                // Disabling the trigger collider blocks new clicks until `Moving` re-enables it.
                this.joust.GetComponent<BoxCollider2D>().enabled = false;
                this.leftHorse.GetComponentInChildren<DHECharacterController>().addToMenu = false;
                this.rightHorse.GetComponentInChildren<DHECharacterController>().addToMenu = false;
            }
        }

        /// <summary>
        /// Turns each armory piece inside the received object using its nearest parent socket. The
        /// other three handlers follow the same pattern, with receive calling `ChangeRotation` and
        /// remove calling `ChangeRotationBack`.
        /// </summary>
        private void LeftReceive(object sender, DHDraggableObject dho)
        {
            DHEArmory[] componentsInChildren = dho.GetComponentsInChildren<DHEArmory>();
            foreach (DHEArmory dheArmory in componentsInChildren)
            {
                dheArmory.ChangeRotation(dheArmory.GetComponentInParent<DHSocket>());
            }
        }

        private void LeftRemove(object sender, DHDraggableObject dho)
        {
            DHEArmory[] componentsInChildren = dho.GetComponentsInChildren<DHEArmory>();
            foreach (DHEArmory dheArmory in componentsInChildren)
            {
                dheArmory.ChangeRotationBack(dheArmory.GetComponentInParent<DHSocket>());
            }
        }

        private void RightReceive(object sender, DHDraggableObject dho)
        {
            DHEArmory[] componentsInChildren = dho.GetComponentsInChildren<DHEArmory>();
            foreach (DHEArmory dheArmory in componentsInChildren)
            {
                dheArmory.ChangeRotation(dheArmory.GetComponentInParent<DHSocket>());
            }
        }

        private void RightRemove(object sender, DHDraggableObject dho)
        {
            DHEArmory[] componentsInChildren = dho.GetComponentsInChildren<DHEArmory>();
            foreach (DHEArmory dheArmory in componentsInChildren)
            {
                dheArmory.ChangeRotationBack(dheArmory.GetComponentInParent<DHSocket>());
            }
        }

        /// <summary>
        /// Counts the armory pieces under a horse, logs the count and returns it.
        /// </summary>
        private int NumbersOfArmory(Transform horse)
        {
            int num = 0;
            foreach (DHEArmory dheArmory in horse.GetComponentsInChildren<DHEArmory>())
            {
                num++;
            }
            print(num);
            return num;
        }

        private IEnumerator Moving()
        {
            DisableEnableBoxColliders(false);
            // Begin and end are the same point, so after the run each horse returns to where it
            // started.
            Vector3 beginningLeft = this.leftHorse.position;
            Vector3 endLeft = this.leftHorse.position;
            this.endLeftGlobal = endLeft;
            Vector3 beginningRight = this.rightHorse.position;
            Vector3 endRight = this.rightHorse.position;
            this.endRightGlobal = endRight;
            float endTime = Time.time + 0.5f;
            ManagerSingleton<DHSoundManager>.Instance.Play(this.horseRun, 1f, 0f, false, false, null, false, false, 1f);
            while (Time.time < endTime)
            {
                // The progress t is 1 minus the remaining time divided by 0.5; with 0.25 s left, t
                // is 0.5. `Vector3.Slerp` interpolates the positions as vectors from the world
                // origin, so the path is an arc rather than a straight line.
                this.leftHorse.position = Vector3.Slerp(beginningLeft, this.leftImpactPlace.position, 1f - (endTime - Time.time) / 0.5f);
                this.rightHorse.position = Vector3.Slerp(beginningRight, this.rightImpactPlace.position, 1f - (endTime - Time.time) / 0.5f);
                yield return null;
            }
            ParticleSystem[] componentsInChildren = GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particle in componentsInChildren)
            {
                particle.Play();
            }
            endTime = Time.time + 3f;
            // `Random.Range` with integers excludes 100, so it yields 0..99. The values 51..99 (49
            // of 100) pick the left winner, and 0..50 (51 of 100) pick the right.
            if (UnityEngine.Random.Range(0, 100) > 50)
            {
                this.leftWinner.gameObject.SetActive(true);
                StartCoroutine(FadeOut(this.leftWinner));
            }
            else
            {
                this.rightWinner.gameObject.SetActive(true);
                StartCoroutine(FadeOut(this.rightWinner));
            }
            ManagerSingleton<DHSoundManager>.Instance.Play(this.horseImpact, 1f, 0f, false, false, null, false, false, 1f);
            // The return uses the same progress formula over 3 s. The winner fade (5 s) keeps
            // running after the horses are back.
            while (Time.time < endTime)
            {
                this.leftHorse.position = Vector3.Slerp(this.leftImpactPlace.position, endLeft, 1f - (endTime - Time.time) / 3f);
                this.rightHorse.position = Vector3.Slerp(this.rightImpactPlace.position, endRight, 1f - (endTime - Time.time) / 3f);
                yield return null;
            }
            // Assumes each horse still carries a character; the result is dereferenced without a
            // null check.
            this.leftHorse.GetComponentInChildren<DHECharacterController>().addToMenu = true;
            this.leftHorse.GetComponentInChildren<DHECharacterController>().Visibility.isVisible = true;
            this.rightHorse.GetComponentInChildren<DHECharacterController>().addToMenu = true;
            this.rightHorse.GetComponentInChildren<DHECharacterController>().Visibility.isVisible = true;
            this.joust.GetComponent<BoxCollider2D>().enabled = true;
            DisableEnableBoxColliders(true);
        }

        /// <summary>
        /// Alpha equals the remaining time divided by 5; with 2.5 s left, alpha is 0.5. After the
        /// loop the sign is hidden and its alpha is set back to 1, so the next show starts opaque.
        /// </summary>
        private IEnumerator FadeOut(SpriteRenderer winner)
        {
            float endTime = Time.time + 5f;
            while (Time.time < endTime)
            {
                winner.color = new Color(winner.color.r, winner.color.g, winner.color.b, (endTime - Time.time) / 5f);
                yield return null;
            }
            yield return new WaitForEndOfFrame();
            winner.gameObject.SetActive(false);
            winner.color = new Color(winner.color.r, winner.color.g, winner.color.b, 1f);
        }

        /// <summary>
        /// Requires a character with `DHPhysics` in each socket; otherwise the chained calls throw.
        /// </summary>
        private void DisableEnableBoxColliders(bool setActive)
        {
            this.leftHorseSocket.GetComponentInChildren<DHECharacterController>().GetComponent<DHPhysics>().DraggableCollider.enabled = setActive;
            this.rightHorseSocket.GetComponentInChildren<DHECharacterController>().GetComponent<DHPhysics>().DraggableCollider.enabled = setActive;
        }
    }
}
