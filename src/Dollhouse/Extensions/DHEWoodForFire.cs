/*
 * Makes a log show its starting sprite or a randomly picked in-container sprite, and makes it
 * vanish some seconds after it lands in the fire socket. Awake records the starting sprite and
 * picks one from inContainer. If the log starts under a socket, Awake runs the receive handler at
 * once with the log as sender. Pressing the log restores the starting sprite. Receiving it into
 * the sock socket turns off its box collider, shows the container sprite and deactivates the
 * object after 7 seconds.
 */
using Dollhouse.Core;
using MovementEffects;
using System;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEWoodForFire : DHInteractive
    {
        public DHSocketTag sock;
        public Sprite[] inContainer;
        public DHSocketTag initialSock;
        
        Sprite currSprite;
        Sprite defaultSprite;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }
        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            GetComponentInChildren<SpriteRenderer>().sprite = currSprite;
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
            if(socket.socketTag.name == sock.socketTag.name)
            {
                GetComponent<BoxCollider2D>().enabled = false;
                GetComponentInChildren<SpriteRenderer>().sprite = defaultSprite;
                Invoke("SelfDestroy", 7f);
            }
            // The initial socket gets the container sprite as well, but with no collider change
            // and no timer.
            if(initialSock.socketTag.name == socket.socketTag.name) {
                GetComponentInChildren<SpriteRenderer>().sprite = defaultSprite;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            currSprite = GetComponentInChildren<SpriteRenderer>().sprite;
            // Integer Random.Range excludes the upper bound, so the index is 0 to Length-1, and
            // inContainer needs at least one sprite.
            defaultSprite = inContainer[UnityEngine.Random.Range(0, inContainer.Length)];
            if (GetComponentInParent<DHSocket>() != null) {
                OnOverSocketRecieve(this, GetComponentInParent<DHSocket>());
            }

        }

        void Start()
        {
        }

        private void SelfDestroy()
        {

            // The object is deactivated rather than destroyed.
            gameObject.SetActive(false);

        }
    }
}
