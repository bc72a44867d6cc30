/*
 * Cloth item for masks that switches between normal, folded and hanged sprites according to where
 * it is. Only the socket whose tag name equals charSocket counts as being worn. Moving over or
 * into it shows the normal sprite and hides or keeps the wearer's wig and hair. Leaving it or
 * dropping elsewhere shows the folded sprite and shows them again. Each sprite change is followed
 * by a collider refresh. With blockMouth set, wearing the mask turns off simulation of the
 * character's mouth Rigidbody2D until it is removed.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
	public class DHEMask : DHEClothItem
	{
		[System.Serializable]
		public struct MaskState
		{
			public Sprite normal;
			public Sprite folded;
			public Sprite hanged;
		}
		public MaskState maskStates;
		public bool maskInFront;
		public bool singleState;
		public bool keepHairAndWig = true;

		public bool blockMouth;

		/// <summary>
		/// Tag name that marks the wearing socket. Every check below compares socketTag.name
		/// against it.
		/// </summary>
		string charSocket = "Default\\CharMask";

		void Start()
		{
			type = ClothType.MASK;

			// Loose originals start folded, and masks in any other socket start hanged. A mask
			// already in the wearing socket, or a loose clone, keeps its current sprite.
			if (DraggableObject.DoNotHaveASocketParent() && !DraggableObject.name.Contains("(Clone)"))
			{
				SetFolded();
			}
			else if (DraggableObject.HaveASocketParent() && DraggableObject.CurrentSocketParent.socketTag.name != charSocket)
			{
				SetHanged();
			}
		}

		public void SetBase()
		{
			DraggableObject.Sprites.MainSprite.sprite = maskStates.normal;
		}

		public void SetFolded()
		{
			// With singleState set, every setter shows the normal sprite.
			if (singleState)
			{
				DraggableObject.Sprites.MainSprite.sprite = maskStates.normal;
			}
			else
			{
				DraggableObject.Sprites.MainSprite.sprite = maskStates.folded;
			}
		}

		public void SetHanged()
		{
			if (singleState)
			{
				DraggableObject.Sprites.MainSprite.sprite = maskStates.normal;
			}
			else
			{
				DraggableObject.Sprites.MainSprite.sprite = maskStates.hanged;
			}
		}

		void ChangeState()
		{
			if (singleState)
			{
				SetBase();
				return;
			}

			// The sprite follows dragState from the base cloth item. Any value other than FOLDED
			// or HANGED shows the normal sprite.
			switch (dragState)
			{
				case BaseClothState.FOLDED:
					SetFolded();
					break;

				case BaseClothState.HANGED:
					SetHanged();
					break;

				case BaseClothState.NORMAL:
					SetBase();
					break;

				default:
					SetBase();
					break;
			}
		}

		/// <summary>
		/// The sprite is chosen first, then both colliders are refreshed, then the base handler
		/// runs.
		/// </summary>
		protected override void OnPointerDown(object sender, Vector2 position)
		{
			ChangeState();
			DraggableObject.Physics.UpdateDragCollider(true, true);
			DraggableObject.Physics.UpdateSupportCollider();
			base.OnPointerDown(sender, position);
		}

		protected override void OnPointerUp(object sender, Vector2 position)
		{
			// Outside the wearing socket the mask always folds on release. Only inside it does it
			// show the normal sprite.
			if (DraggableObject.DoNotHaveASocketParent() || DraggableObject.CurrentSocketParent.socketTag.name != charSocket)
			{
				SetFolded();
			}
			else if (DraggableObject.HaveASocketParent() && DraggableObject.CurrentSocketParent.socketTag.name == charSocket)
			{
				SetBase();
			}
			DraggableObject.Physics.UpdateDragCollider(true, true);
			DraggableObject.Physics.UpdateSupportCollider();
			base.OnPointerUp(sender, position);
		}

		protected override void OnOverSocketEnter(object sender, DHSocket socket)
		{
			// Sockets other than the wearing socket are ignored entirely, including the base
			// handler.
			if (socket.socketTag.name != charSocket)
				return;
			
			SetBase();
			DraggableObject.Physics.UpdateDragCollider(true, true);
			DraggableObject.Physics.UpdateSupportCollider();
			base.OnOverSocketEnter(sender, socket);

			ShowHideHeadStuff(socket, false);
		}

		/// <summary>
		/// Leaving the wearing socket while dragging restores the drag-state sprite and shows the
		/// wig and hair again.
		/// </summary>
		protected override void OnOverSocketExit(object sender, DHSocket socket)
		{
			if (socket.socketTag.name != charSocket)
				return;
			
			ChangeState();
			DraggableObject.Physics.UpdateDragCollider(true, true);
			DraggableObject.Physics.UpdateSupportCollider();
			base.OnOverSocketExit(sender, socket);

			ShowHideHeadStuff(socket, true);
		}

		protected override void OnOverSocketRecieve(object sender, DHSocket socket)
		{
			base.OnOverSocketRecieve(sender, socket);

			// Both colliders are switched on after any socket receives the mask, not only the
			// wearing one.
			if (socket.socketTag.name == charSocket)
			{
				SetBase();

				if (blockMouth)
				{
					DHECharacterController character = socket.GetComponentInParent<DHECharacterController>();

					if (character)
					{
						character.socketData.mouth.GetComponent<Rigidbody2D>().simulated = false;
					}
				}
				ShowHideHeadStuff(socket, false);
			}
			
            DraggableObject.Physics.DraggableCollider.enabled = true;
			DraggableObject.Physics.SupportCollider.enabled = true;
		}

		protected override void OnRemovedFromSocket(object sender, DHSocket socket)
		{
			// The mask folds whatever socket it leaves. The mouth is re-enabled only when that
			// socket is the wearing socket and blockMouth is set.
			SetFolded();
			DraggableObject.Physics.UpdateDragCollider(true, true);
			DraggableObject.Physics.UpdateSupportCollider();

			if (socket.socketTag.name == charSocket && blockMouth)
			{
				DHECharacterController character = socket.GetComponentInParent<DHECharacterController>();

				if (character)
				{
					character.socketData.mouth.GetComponent<Rigidbody2D>().simulated = true;
				}
			}
			
			base.OnRemovedFromSocket(sender, socket);

			ShowHideHeadStuff(socket, true);
		}

		/// <summary>
		/// Character parents are checked before mannequin parents; with neither, nothing changes.
		/// If another mask is first in the socket, showing hands off to it instead. That mask
		/// re-applies its own hide call, so its keepHairAndWig decides the result.
		/// </summary>
		public void ShowHideHeadStuff(DHSocket socket, bool show)
		{
			DHEMask maskInSocket = null;
			if (socket.Count > 0 && socket.DraggablesList[0] != this)
			{
				maskInSocket = socket.DraggablesList[0].GetComponent<DHEMask>();
			}

			DHECharacterController character = socket.GetComponentInParent<DHECharacterController>();
			DHECharacterMannequin mannequin = socket.GetComponentInParent<DHECharacterMannequin>();

			if (character)
			{
				if (show)
				{
					if (maskInSocket)
					{
						maskInSocket.ShowHideHeadStuff(socket, false);
					}
					else
					{
						ShowHideHeadStuff(character, true);
					}
				}
				else
				{
					// On hide, keepHairAndWig is passed as show, so true leaves the wig and normal
					// hair visible and false hides the wig and switches to safe hair.
					ShowHideHeadStuff(character, keepHairAndWig);
				}
			}
			else if (mannequin)
			{
				if (show)
				{
					if (maskInSocket)
					{
						maskInSocket.ShowHideHeadStuff(socket, false);
					}
					else
					{
						ShowHideHeadStuff(mannequin, true);
					}
				}
				else
				{
					ShowHideHeadStuff(mannequin, keepHairAndWig);
				}
			}
		}

		/// <summary>
		/// Show calls ShowWig and NormalHair; hide calls HideWig and SafeHair on the character.
		/// </summary>
		void ShowHideHeadStuff(DHECharacterController character, bool show)
		{
            print("ShowHideHeadStuff " + show);
			if (show)
			{
				character.ShowWig();
				character.visualData.NormalHair();
			}
			else
			{
				character.HideWig();
				character.visualData.SafeHair();
			}
		}

		/// <summary>
		/// Mannequins only have their wig toggled; there is no hair change.
		/// </summary>
		void ShowHideHeadStuff(DHECharacterMannequin mannequin, bool show)
		{
			if (show)
			{
				mannequin.ShowWig();
			}
			else
			{
				mannequin.HideWig();
			}
		}
	}
}
