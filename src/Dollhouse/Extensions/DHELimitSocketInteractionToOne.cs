/*
 * Attaches to a `DHSocket` and answers its `draggableIgnoreInterogations` query with true whenever
 * the socket senses more than one object.
 */
using Dollhouse.Core;
using UnityEngine;


namespace Dollhouse.Extensions
{
    public class DHELimitSocketInteractionToOne : MonoBehaviour
    {

        private DHSocket socket;

        /// <summary>
        /// Holds only the most recent answer, serialized so it shows in the inspector.
        /// </summary>
        [SerializeField]
        private bool limiting;


        private void Start()
        {
            socket = GetComponent<DHSocket>();
            if(socket != null)
                socket.draggableIgnoreInterogations += CheckSocketForIgnore;
        }

        /// <summary>
        /// Unsubscribes so the socket keeps no handler pointing at a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            if (socket != null)
                socket.draggableIgnoreInterogations -= CheckSocketForIgnore;
        }

        private bool CheckSocketForIgnore(DHDraggableObject draggable, Vector2 pos)
        {

            limiting = socket.GetSensedObjects().Count > 1;

            return limiting;
        }

    }
}
