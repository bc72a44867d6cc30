/*
 * Deletes each draggable dropped into the socket on the same object. Start subscribes to the
 * socket's receive event. The handler hands off to a coroutine that waits for the end of the
 * frame, then removes the draggable from the socket before destroying it. OnDestroy unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
    public class DHCHomeDestroySocket : DHMonoBehaviour
    {
        private DHSocket mySocket;
        // Use this for initialization
        IEnumerator Start()
        {
            mySocket = GetComponent<DHSocket>();
            mySocket.OnReceivedObject += MySocket_OnReceivedObject;
            yield return null;
        }

        private void MySocket_OnReceivedObject(object sender, DHDraggableObject draggable)
        {
            StartCoroutine(MyReceive(draggable));
        }

        IEnumerator MyReceive(DHDraggableObject draggable)
        {
            yield return new WaitForEndOfFrame();
            mySocket.Remove(draggable);
            draggable.DestroyMe();
        }

        void OnDestroy()
        {
            if (mySocket != null)
                mySocket.OnReceivedObject -= MySocket_OnReceivedObject;
        }
    }
}
