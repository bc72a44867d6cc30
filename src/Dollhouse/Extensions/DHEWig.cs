/*
 * Makes a clothing item behave as a wig whose sprite follows where it is. It shows the hold sprite
 * while dragged, the head sprite once received by the CharWig socket, and the idle sprite after a
 * collision, a ground placement or a receive into any other socket. Receiving into the wig socket
 * also re-enables the drag collider and switches the parent character to safe hair, and removal
 * restores normal hair. Every change goes through ChangeSprite, which updates the drag and support
 * colliders after the new sprite is set.
 */
using System.Collections.Generic;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions {
	[RequireComponent(typeof(DHDraggableObject))]
	public class DHEWig : DHEClothItem
	{
		public Sprite headSprite;
		public Sprite holdSprite;
		public Sprite idleSprite;

		private SpriteRenderer sr;
		private string myTag = "Default\\CharWig";
		private List<int> floorLayers = new List<int>();

		protected override void Awake()
		{
			base.Awake();

			sr = draggableObject.Sprites.MainSprite;
			if (headSprite == null) {
				// With no head sprite assigned, the renderer's starting sprite becomes the head
				// look and the fallback for every missing sprite.
				headSprite = sr.sprite;
			}
		}

		void Start()
		{
			floorLayers.Add(PhysicsLayer.L_FLOOR());
			floorLayers.Add(PhysicsLayer.L_FLOOR_CHARACTER());

			type = ClothType.WIG;
			draggableObject.OnGroundPlaced += OnGroundPlaced;
		}

		void OnDestroy()
		{
			if (draggableObject) {
				draggableObject.OnGroundPlaced -= OnGroundPlaced;
			}
		}
		void OnCollisionEnter2D(Collision2D collision)
		{
			ChangeSprite(idleSprite);
		}
		void OnGroundPlaced(object sender, Collider2D collider)
		{
			print("OnGoundPlaced");
			ChangeSprite(idleSprite);
		}

		protected override void OnPointerDown(object sender, Vector2 position)
		{
			ChangeSprite(holdSprite);
			print("OnPointerDown");
			base.OnPointerDown(sender, position);
		}
		protected override void OnPointerUp(object sender, Vector2 position)
		{
			base.OnPointerUp(sender, position);
		}

		protected override void OnOverSocketEnter(object sender, DHSocket socket)
		{
			// The head sprite is set before the base enter call and replaced by the hold sprite
			// after it, so the base call runs with the head sprite shown.
			ChangeSprite(headSprite);
			base.OnOverSocketEnter(sender, socket);
			ChangeSprite(holdSprite);
		}
		protected override void OnOverSocketExit(object sender, DHSocket socket)
		{
			base.OnOverSocketExit(sender, socket);
		}
		protected override void OnOverSocketRecieve(object sender, DHSocket socket)
		{
			base.OnOverSocketRecieve(sender, socket);
			if (socket.socketTag.name == myTag) {
				this.DraggableObject.Physics.DraggableCollider.enabled = true;
				ShowHideHeadStuff(false);
				ChangeSprite(headSprite);
			}
			else {
				ChangeSprite(idleSprite);
			}
		}
		protected override void OnRemovedFromSocket(object sender, DHSocket socket)
		{
			// The hair change runs before the base removal. If there is no character parent,
			// ShowHideHeadStuff does nothing.
			if (socket.socketTag.name == myTag) {
				ShowHideHeadStuff(true);
			}
			base.OnRemovedFromSocket(sender, socket);
		}

		private void ChangeSprite(Sprite sprite) {
			if (sr == null) {
				sr = draggableObject.Sprites.MainSprite;
			}
			// A null sprite falls back to headSprite, so an unassigned hold or idle sprite shows
			// the head look.
			if (sprite == null) {
				sprite = headSprite;
			}
			sr.sprite = sprite;
			draggableObject.Physics.UpdateDragCollider(true, true);
			draggableObject.Physics.UpdateSupportCollider();
		}

		private void ShowHideHeadStuff(bool show) {
			DHECharacterController chController = GetComponentInParent<DHECharacterController>();
			if (!chController) {
				return;
			}
			if (show != false){
				chController.visualData.NormalHair();
			}
			else {
				chController.visualData.SafeHair();
			}
		}
	}
}
