using Dollhouse.Core;
using System.Collections;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEOrderedSocketPositions : DHMonoBehaviour
    {
        public Transform[] positions;

        DHSocket socket;

        private IEnumerator Start()
        {
            socket = GetComponent<DHSocket>();

            socket.OnReceivedObject += HandleReceivedObject;

            yield return null;
        }

        private void HandleReceivedObject(object sender, DHDraggableObject draggable)
        {
            for (int i = 0; i < positions.Length; i++)
            {
                if (i == socket.Count - 1)
                {
                    PlaceObject(draggable, positions[i]);
                }
            }
        }

        private void PlaceObject(DHDraggableObject draggable, Transform position)
        {
            draggable.WorldPosition = position.position;
            draggable.transform.localRotation = position.localRotation;
            draggable.Scale = position.localScale;

            draggable.OnDestroyEvent += HandleDestroyEvent;
        }

        private void HandleDestroyEvent(object sender)
        {
            for (int i = 1; i < socket.DraggablesList.Count; i++)
            {
                PlaceObject(socket.DraggablesList[i], positions[i - 1]);

                if (i >= positions.Length)
                {
                    return;
                }
            }
        }
    }
}
