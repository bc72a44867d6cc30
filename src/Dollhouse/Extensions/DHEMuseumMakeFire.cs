/*
 * Lights a museum fire once the socket holds enough objects. When the counts of the sensitive
 * targets on the socket's first two children add up to nrOfObjects, their items are locked, a
 * sound plays and a delayed coroutine lights the fire. Removing an object cancels a pending
 * ignition. The draggable on this object consults FireIsOn when it deals with sockets. Start
 * restores a saved state, either cleared or already burning.
 */
using Dollhouse.Core;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Linq;
using UnityEngine.UI;

namespace Dollhouse.Extensions
{
    public class DHEMuseumMakeFire : DHMonoBehaviour
    {
        public DHSocket sock;
        public int nrOfObjects;
        public bool isOn;
        public bool hasBeenDestroyed;
        public AudioClip startingFireSound;
        public AudioClip intoSocketSound;
        [TagType(DHTagsDefinitions.TagCategory.Type.Socket)]
        public DHTagsDefinitions.SensitiveType socketTag;

        public DHEFire fire;

        DHDraggableObject draggable;
        /// <summary>
        /// Awake subscribes FireIsOn before any Start runs. OnDestroy unsubscribes through the same
        /// cached draggable.
        /// </summary>
        void Awake()
        {
            draggable = GetComponent<DHDraggableObject>();
            draggable.socketIgnoreInterogations += FireIsOn;

        }
        void OnDestroy()
        {
            draggable.socketIgnoreInterogations -= FireIsOn;
        }
        void Start()
        {
            sock.OnReceivedObject += HandleReceived;
            sock.OnRemovedObject += HandleRemoved;
            draggable.OnPointerHold += HandleMouseDown;
            draggable.OnPointerUp += HandleMouseUp;
            // Every BoxCollider2D on items in the child socket is re-enabled before DiscardAll.
            // Fire health is then set to 0 and the first child ParticleSystem is stopped. A fire
            // flagged isOn is instead lit at once.
            if (hasBeenDestroyed)
            {
                foreach (DHDraggableObject dd in GetComponentInChildren<DHSocket>().GetComponentsInChildren<DHDraggableObject>())
                {
                    foreach (BoxCollider2D b in dd.GetComponentsInChildren<BoxCollider2D>())
                    {
                        b.enabled = true;
                    }
                }
                GetComponentInChildren<DHSocket>().DiscardAll();
                fire.fireHealth = 0;
                GetComponentInChildren<ParticleSystem>().Stop();
            }
            else if (isOn)
            {
                fire.FireUp();
            }
        
        }
        protected void HandleMouseDown(object sender, Vector2 pos) { }
        void HandleMouseUp(object sender, Vector2 pos) { }
        void HandleReceived(object sender, DHDraggableObject dho)
        {
            // The socket needs at least two children, each with a DHSimpleSensitiveTarget. For
            // example, with nrOfObjects 3, two items on the first target and one on the second
            // trigger ignition; the check runs on every received object.
            if (nrOfObjects == sock.transform.GetChild(0).GetComponent<DHSimpleSensitiveTarget>().NumOfChilds +
                sock.transform.GetChild(1).GetComponent<DHSimpleSensitiveTarget>().NumOfChilds)
            {

               // Only the first draggable found under each target gets its DraggableCollider
               // disabled.
               sock.transform.GetChild(0).GetComponent<DHSimpleSensitiveTarget>().GetComponentInChildren<DHDraggableObject>().GetComponent<DHPhysics>().DraggableCollider.enabled = false;
                sock.transform.GetChild(1).GetComponent<DHSimpleSensitiveTarget>().GetComponentInChildren<DHDraggableObject>().GetComponent<DHPhysics>().DraggableCollider.enabled = false;
                isOn = true;
                ManagerSingleton<DHSoundManager>.Instance.Play(intoSocketSound);
                hasBeenDestroyed = false;
                StartCoroutine(StartingTheFire());
            }
        }
        void HandleRemoved(object sender, DHDraggableObject dho)
        {
           // StopAllCoroutines cancels StartingTheFire only during its one-second wait; a fire
           // already lit by FireUp is not put out here.
           StopAllCoroutines();
        }
        /// <summary>
        /// Waits one second, then starts a looping 3D fire sound on this transform and calls
        /// FireUp.
        /// </summary>
        IEnumerator StartingTheFire()
        {
            yield return new WaitForSeconds(1);
            ManagerSingleton<DHSoundManager>.Instance.Play(startingFireSound, loop:true, is3D:true, target:this.transform);
            fire.FireUp();
        }
        bool FireIsOn(DHSocket socket)
        {
            // Returns false only when the fire has health left, the socket's tag name equals
            // socketTag's, and the socket has a DHESimpleSensitiveTargetLists; every other socket
            // gets true.
            if (fire.fireHealth>0 && socketTag.name == socket.socketTag.name && HasSimpleSensitiveTarget(socket))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Returns true as soon as the socket or any of its children has a
        /// DHESimpleSensitiveTargetLists, and false when there is none.
        /// </summary>
        bool HasSimpleSensitiveTarget(DHSocket socket)
        {
            DHESimpleSensitiveTargetLists simpleSensitiveTargetList;
            DHESimpleSensitiveTargetLists[] simpleSensitiveTargetLists = socket.GetComponentsInChildren<DHESimpleSensitiveTargetLists>();
            for (int i = 0; i < simpleSensitiveTargetLists.Length; i++)
            {
                simpleSensitiveTargetList = simpleSensitiveTargetLists[i];
                return true;
            }
            return false;
        }
    }

}
