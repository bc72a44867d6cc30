/*
 * Makes a socket accept only listed objects and snap each one into a set pose. rmgList pairs an
 * identifier with a Transform. The socket's ignore query rejects any draggable whose ID is not
 * listed. On receive, a listed draggable takes that Transform's world position together with its
 * local rotation and scale. Start applies the same handling to draggables already under the
 * socket.
 */
using System.Collections;
using System.Collections.Generic;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEPositionInSocket : DHMonoBehaviour
    {
        [System.Serializable]
        public struct RGameObjectTransformPair
        {
            public RGameObject receivedID;
            public Transform receivedTransform;
        } 

        private DHSocket sock;

        /// <summary>
        /// Lookups run in list order, so if an ID appears twice only its first pair counts.
        /// </summary>
        public List<RGameObjectTransformPair> rmgList = new List<RGameObjectTransformPair>();

        private IEnumerator Start()
        {
            sock = GetComponent<DHSocket>();
            sock.draggableIgnoreInterogations += ShouldBeIgnored;
            sock.OnReceivedObject += HandleReceive;

            if (sock.NumOfChilds > 0)
            {
                // Children present at start never pass through OnReceivedObject, so they are
                // positioned here.
                foreach (DHDraggableObject item in GetComponentsInChildren<DHDraggableObject>())
                {
                    HandleReceive(this, item);
                }
            }

            yield break;
        }

        private void HandleReceive(object sender, DHDraggableObject dho)
        {
            if (!ShouldBeIgnored(dho, Vector2.zero))
            {
                var receivedPosition = GetTransformFromRGameObject(dho);

                if (receivedPosition != null)
                {
                    // Position is copied in world space, while rotation and scale are copied as
                    // local values.
                    dho.transform.position = receivedPosition.position;
                    dho.transform.localEulerAngles = receivedPosition.localEulerAngles;
                    dho.transform.localScale = receivedPosition.localScale;
                }
            }
        }

        public Transform GetTransformFromRGameObject(DHDraggableObject dho)
        {
            foreach (var item in rmgList)
            {
                if (item.receivedID.ID == dho.GetIdentifier().ID)
                {
                    return item.receivedTransform;
                }   
            }

            return null;
        }

        public bool ShouldBeIgnored(DHDraggableObject dho, Vector2 position)
        {
            foreach (var item in rmgList)
            {
                if (item.receivedID.ID == dho.GetIdentifier().ID)
                {
                    return false;
                }
            }

            // With an empty rmgList, every draggable is ignored.
            return true;
        }


    }


}
