/*
 * Swaps a hat's picture between its normal, folded and hanged sprites as it is dragged, dropped or
 * worn, and hides or restores the wearer's hair and wig. The drag and socket events inherited from
 * DHEClothItem drive everything. Hovering over or landing in the head socket shows the normal
 * sprite and hides the head items. Leaving a socket restores them and picks the sprite again from
 * dragState, and letting go anywhere but the head or neck socket folds the hat. When head items
 * are restored, a hat still left in the socket gets to hide them again.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
	/// <summary>
	/// Custom behaviour for Hat. Controls the sprite and order of the hats in diferent states, normal,
	/// hanged or folded.
	/// </summary>
	public class DHEHat : DHEClothItem
	{
		//single state always shows the normal sprite.
		//Use this only in exceptional cases, if the sprites
		//of the other states do not exist.
		public HatState hatStates;
		/// <summary>
		/// When true, SetFolded and SetHanged also show the normal sprite and ChangeState always
		/// goes to SetBase, so the folded and hanged sprites may be left empty.
		/// </summary>
		public bool singleState = false;

		/// <summary>
		/// Compared with the socketTag name of the socket the hat is over or in. Only this head
		/// socket hides hair and wig; charSocket2 is used only in OnPointerUp to decide whether to
		/// fold.
		/// </summary>
		private string charSocket = "Default\\CharHat";
		private string charSocket2 = "Default\\CharNeck";

		/// <summary>
		/// When true, wearing the hat shows the wig and normal hair instead of hiding them, because
		/// ShowHideHeadStuff passes this flag as its show argument.
		/// </summary>
		public bool keepHairAndWig;

		public DHEHat()
		{
		}

		private void Start()
		{
			type = ClothType.HAT;
			cloth = DraggableObject.GetComponent<DHEClothing>();
			// Falls back to the sprite already on the object, so SetBase always has a normal
			// sprite to assign.
			if (hatStates.normal == null)
			{
				hatStates.normal = DraggableObject.Sprites.MainSprite.sprite;
			}
		}

		#region State Management


		/// <summary>
		/// If SingleState is checked, it will always set to Normal, otherwise it will set according to the 
		/// BaseState (normal, folded, hanged)
		/// </summary>
		private void ChangeState()
		{
			if (singleState)
			{
				SetBase ();
				return;
			}

			// dragState comes from the base class; any value other than FOLDED or HANGED shows the
			// normal picture.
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

		public void SetBase()
		{
			DraggableObject.Sprites.MainSprite.sprite = hatStates.normal;
			DraggableObject.Physics.UpdateDragCollider(true,true);
		}

		public void SetFolded()
		{
			if (singleState)
			{
				DraggableObject.Sprites.MainSprite.sprite =	hatStates.normal;
			}
			else
			{
				DraggableObject.Sprites.MainSprite.sprite =	hatStates.folded;
			}
			DraggableObject.Physics.UpdateDragCollider(true,true);
		}



		public void SetHanged()
		{
			if (singleState)
			{
				DraggableObject.Sprites.MainSprite.sprite = hatStates.normal;
			}
			else
			{
				DraggableObject.Sprites.MainSprite.sprite =	hatStates.hanged;
			}
			DraggableObject.Physics.UpdateDragCollider(true,true);
		}

		#endregion


		#region Unity Events

		protected override void OnOverSocketEnter(object sender, DHSocket socket)
		{
			if (socket.socketTag.name == charSocket)
			{
				SetBase();
				// The sprite object is re-enabled only when Start found a DHEClothing component.
				if(cloth != null)
				{
					DraggableObject.Sprites.MainSprite.gameObject.SetActive(true);
				}
				// Previews the worn look while hovering: the head items are hidden, or kept,
				// according to keepHairAndWig.
				ShowHideHeadStuff(socket,false);

			}
			base.OnOverSocketEnter(sender, socket);
		}

		protected override void OnOverSocketExit(object sender, DHSocket socket)
		{

			// Leaving a socket reverts the hover preview to the sprite for the current drag state.
			ChangeState();

			if (socket.socketTag.name == charSocket)
			{
				ShowHideHeadStuff(socket,true);
			}
			base.OnOverSocketExit(sender, socket);
		}

		protected override void OnOverSocketRecieve(object sender, DHSocket socket)
		{
			base.OnOverSocketRecieve(sender, socket);

			if (DraggableObject.CurrentSocketParent.socketTag.name == charSocket)
			{
				SetBase();
				if(cloth != null)
				{
						DraggableObject.Sprites.MainSprite.gameObject.SetActive(true);
				}
				ShowHideHeadStuff(socket,false);
			}
			
			// Re-enabled whichever socket received the hat.
			DraggableObject.Physics.DraggableCollider.enabled = true;
		}

		protected override void OnRemovedFromSocket(object sender, DHSocket socket)
		{
			base.OnRemovedFromSocket(sender, socket);
			// With a DHEClothing component the cloth is folded first and then the folded sprite is
			// set; without one, the colliders are refreshed here instead.
			if(cloth != null)
			{
					cloth.ChangeToFolded();
					SetFolded();
			}
			else
			{
				SetFolded();
				DraggableObject.Physics.UpdateDragCollider(true,true);
				DraggableObject.Physics.UpdateSupportCollider();
			}

			// The socket just left gets its hair and wig back, or hands them to another hat still
			// in it.
			ShowHideHeadStuff(socket,true);
		}

		protected override void OnPointerDown(object sender, Vector2 position)
		{
			ChangeState();
		}

		protected override void OnPointerUp(object sender, Vector2 position)
		{
			// && binds tighter than ||, so the hat folds when it has no socket parent, or when
			// that socket's tag is neither the head nor the neck socket.
			if (DraggableObject.DoNotHaveASocketParent() ||
			    DraggableObject.CurrentSocketParent.socketTag.name != charSocket && DraggableObject.CurrentSocketParent.socketTag.name != charSocket2)
			{
				SetFolded();
				DraggableObject.Physics.UpdateDragCollider(false, true);
				DraggableObject.Physics.UpdateSupportCollider();
			}
			else
			if(DraggableObject.HaveASocketParent())
			{
				if((DraggableObject.CurrentSocketParent).socketTag.name == charSocket || (DraggableObject.CurrentSocketParent).socketTag.name == charSocket2)
				{
					DraggableObject.Sprites.MainSprite.gameObject.SetActive(true);
					DraggableObject.Physics.UpdateDragCollider(false, true);
					DraggableObject.Physics.UpdateSupportCollider();
			
			
				}
		}

			base.OnPointerUp(sender, position);

		}

		#endregion




		/// <summary>
		/// Finds the character or mannequin above the socket and applies the head rule. On show, if
		/// the socket's first draggable is another hat, that hat hides the head items again under
		/// its own keepHairAndWig. The recursive call always passes false, so it goes at most one
		/// level deep. A character is checked before a mannequin, and with neither nothing happens.
		/// </summary>
		public void ShowHideHeadStuff(DHSocket socket, bool show)
		{


			DHEHat hat = null;
			// Count > 0 guards the index, and this hat in slot 0 is not treated as another hat.
			if (socket.Count > 0 && socket.DraggablesList[0] != this)
			{
				hat = socket.DraggablesList[0].GetComponent<DHEHat>();
			}

			var character = socket.GetComponentInParent<DHECharacterController>();
			var mannequin = socket.GetComponentInParent<DHECharacterMannequin>();
			if (character)
			{
				if (show)
				{
					if (hat)
					{
						hat.ShowHideHeadStuff(socket,false);
					}
					else
					{
						ShowHideHeadStuff(character, true);
					}
				}
				else
				{
					ShowHideHeadStuff(character, keepHairAndWig);
				}
			}
			else if (mannequin)
			{
				if (show)
				{
					if (hat)
					{
						hat.ShowHideHeadStuff(socket,false);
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
		/// A character also swaps its hair: NormalHair when shown, SafeHair when hidden.
		/// </summary>
		void ShowHideHeadStuff(DHECharacterController character, bool show)
		{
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

		/// <summary>
		/// Serializable so the three sprites can be set in the Inspector.
		/// </summary>
		[System.Serializable]
		public struct HatState
		{
			public Sprite normal;
			public Sprite folded;
			public Sprite hanged;
		}
	}
}
