/*
 * Spawns a copy of a particle prefab at each draggable dropped into a child socket, optionally
 * destroys the draggable, and removes each copy once its particles have died out. Start disables
 * the component when no socket is found; otherwise it subscribes to the receive event, which
 * OnDestroy undoes. Live copies are tracked in a list until their timed removal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
    public class DHCHomeOnReceiveEffect : DHMonoBehaviour
    {
        public GameObject effect;
        public bool destroyMe;
        List<GameObject> effects = new List<GameObject>();
        private DHSocket socket;

        // Use this for initialization
        IEnumerator Start()
        {
            socket = GetComponentInChildren<DHSocket>();
            if (null == socket)
            {
                Debug.Log(name + " DHCHomeOnReceiveEffect no socket found!");
                enabled = false;
                yield break;
            }
            socket.OnReceivedObject += Socket_OnReceivedObject;
            yield return null;
        }

        private void Socket_OnReceivedObject(object sender, DHDraggableObject draggable)
        {
            PlayParticleSystem(draggable.WorldPosition3);
            if (destroyMe)
            {
                draggable.DestroyMe();
            }
        }

        private void PlayParticleSystem(Vector3 position)
        {
            if (null == effect)
            {
                return;
            }
            GameObject particleSystemPrefab = effect;
            // The copy is a child of this object with no rotation, and the prefab needs a
            // ParticleSystem on its root object.
            ParticleSystem createdPs = Instantiate(particleSystemPrefab, position, Quaternion.Euler(0, 0, 0), transform).GetComponent<ParticleSystem>();
            effects.Add(createdPs.gameObject);
            createdPs.hideFlags = HideFlags.DontSave;
            var main = createdPs.main;
            ParticleSystem.MinMaxGradient f = main.startColor;
            main.startColor = f;
            // Removal waits for the duration plus the longest start lifetime. For example, a 1 s
            // duration with particles living up to 2 s gives removal after 3 s, when the last
            // emitted particle can have expired.
            StartCoroutine(DestroyCreatedPs(createdPs, main.duration + main.startLifetime.constantMax));
            // Play is called only when the prefab doesn't already start on awake.
            if (!createdPs.main.playOnAwake)
            {
                createdPs.Play();
            }
        }

        IEnumerator DestroyCreatedPs(ParticleSystem createdPs, float delay)
        {
            yield return new WaitForSeconds(delay);
            effects.Remove(createdPs.gameObject);
            Destroy(createdPs.gameObject);
        }

        void OnDestroy()
        {
            if (null != socket)
            {
                socket.OnReceivedObject -= Socket_OnReceivedObject;
            }
        }
    }
}
