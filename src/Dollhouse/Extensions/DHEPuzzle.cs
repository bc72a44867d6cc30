/*
 * Keeps a puzzle piece either in a socket or in its box. On release, a piece with no DHSocket
 * above it is sent to puzzleBoxSocket. While the piece is dragged, any socket carrying
 * DHEPositionInSocket is ignored when the piece's listed pose there is more than one unit away.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEPuzzle : DHInteractive
    {
        public DHSocket puzzleBoxSocket;
        public DHSocketTag puzzleBoxSocketTag;

        protected override void Awake()
        {
            base.Awake();
            // Hooked in Awake and removed in OnDestroy, so the ignore check lasts exactly as long
            // as the component.
            GetObject<DHDraggableObject>().socketIgnoreInterogations += DistanceIsBiggerThanOne;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            GetObject<DHDraggableObject>().socketIgnoreInterogations -= DistanceIsBiggerThanOne;

        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            DHDraggableObject dho = GetObject<DHDraggableObject>();

            if (GetComponentInParent<DHSocket>() == null)
            {
                puzzleBoxSocket.Receive(dho, puzzleBoxSocketTag);
            }
        }

        private bool DistanceIsBiggerThanOne(DHSocket socket)
        {
            if (socket.GetComponent<DHEPositionInSocket>() != null)
            {
                Transform posSock = socket.GetComponent<DHEPositionInSocket>().GetTransformFromRGameObject(GetObject<DHDraggableObject>());
                // This check does not ignore sockets that have no listed pose for this piece.
                if (posSock != null && Vector2.Distance(posSock.transform.position, GetObject<DHDraggableObject>().transform.position) > 1.0f)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
