/*
 * Each time this object is pressed, spawns a copy of the ps prefab at the pointer position, plays
 * an optional sound, and destroys the copy after its particle system's main duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEOnClickParticleSystem : DHInteractive
    {
        public bool setRotationZero = true;
        public AudioClip sound;
        public GameObject ps;

        IEnumerator Start ()
        {
            yield return null;
        }

        protected override void OnPointerDown (object sender, Vector2 position)
        {
            base.OnPointerDown (sender, position);
            if (null != sound)
                ManagerSingleton<DHSoundManager>.Instance.Play (sound);
            // The copy is parented to this object but placed at the pointer's world position. It
            // has no rotation when setRotationZero is set, and the prefab's own rotation
            // otherwise.
            GameObject myPs = (GameObject)Instantiate (ps, position, setRotationZero ? Quaternion.Euler (0, 0, 0) : ps.transform.rotation, transform);
            myPs.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
            StartCoroutine (DestroyCreatedPs (myPs, myPs.GetComponent <ParticleSystem> ().main.duration));
        }

        private IEnumerator DestroyCreatedPs (GameObject createdPs, float delay)
        {
            yield return new WaitForSeconds (delay);
            Destroy (createdPs);
        }

         void OnDestroy ()
        {
        }

    }
}
