/*
 * A draggable piece that stays only in a socket whose tag name matches placeSocket and that has a
 * DHESimpleSensitiveTargetLists beneath it. There it swaps to the inPlace sprite, rebuilds its
 * colliders and plays foldingState; any other socket discards it. Picking it up restores
 * defaultSprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
	public class DHEToySchemes: DHInteractive
	{

		public DHSocketTag placeSocket;

		public Sprite inPlace;

		public AudioClip foldingState;

		public Sprite defaultSprite;

		protected override void OnPointerUp(object sender, Vector2 position)
		{
		}

		protected override void OnPointerDown(object sender, Vector2 postition)
		{
			GetComponentInChildren<SpriteRenderer>().sprite = defaultSprite;
			// Colliders are rebuilt after every sprite swap so they follow the new image.
			GetComponent<DHPhysics>().UpdateSupportCollider();
			GetComponent<DHPhysics>().UpdateDragCollider(true, true);
		}

		protected override void OnOverSocketRecieve (object sender, DHSocket socket)
		{
			if (socket != null) {
				if ( placeSocket.socketTag.name == socket.socketTag.name && socket.GetComponentInChildren<DHESimpleSensitiveTargetLists>() != null )
				{
					GetComponentInChildren<SpriteRenderer>().sprite = inPlace;
					GetComponent<DHPhysics>().UpdateSupportCollider();
					GetComponent<DHPhysics>().UpdateDragCollider(true, true);

					ManagerSingleton<DHSoundManager>.Instance.Play(foldingState);
				}
				else {
					socket.Discard((DHDraggableObject)sender);
				}
			}
		}

		IEnumerator Start()
		{
			
				yield return null;
		}

		void OnDestroy()
		{

		}
	}
}
