/*
 * Scripts a fork that takes egg from a plate. Holding the fork over the plate socket, while the
 * socket has an active, cooked DHEEgg child, schedules EatingEgg one second later. EatingEgg shows
 * the fork's own egg and advances the plate egg's state. Dragging over the character-mouth hover
 * then hides the fork's egg. The already-called flags let each action fire once per visit; exiting
 * clears them, and leaving the plate cancels a pending call.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
	{
		public class DHEFork : DHInteractive
		{
			public Transform		egg;
			[Header ("Plate")]
			public DHSocketTag		plateSocket;
			[Header ("Char Mouth")]
			public DHHoverTag		charMouthHover;

			public bool				isOverMouth;
			public bool				alreadyCalledMouth;

			public bool				isOverPlate;
			public bool				alreadyCalledPlate;

			/// <summary>
			/// Socket saved for the delayed EatingEgg call.
			/// </summary>
			DHSocket	lastSock;

			protected override void OnPointerUp (object sender, Vector2 position)
				{

				}

			protected override void OnPointerDown (object sender, Vector2 postition)
				{

				}

			protected override void OnOverSocketHold (object sender, DHSocket socket)
			{
				base.OnOverSocketHold (sender, socket);
				// Plate tags are compared by name, and the egg must exist, be active and be
				// cooked.
				if (plateSocket.socketTag.name == socket.socketTag.name && socket.GetComponentInChildren<DHEEgg>() != null && socket.GetComponentInChildren<DHEEgg>().gameObject.activeSelf && socket.GetComponentInChildren<DHEEgg>().isCooked)
				{
					isOverPlate = true;
				}

				if (isOverPlate && !alreadyCalledPlate)
					{
						alreadyCalledPlate = true;
						lastSock = socket;
						Invoke ("EatingEgg", 1.0f);
					}
			}


			protected override void OnOverHoverDrag (object sender, DHHovering hover)
				{
					base.OnOverHoverDrag (sender, hover);
					
					if (charMouthHover.hoverTag.name == hover.hoverTag.name ) 
					{
						isOverMouth = true;
					}

					if (isOverMouth && !alreadyCalledMouth)
					{
						alreadyCalledMouth = true;
						egg.transform.gameObject.SetActive (false);
					}
				}

			protected override void OnOverSocketExit (object sender, DHSocket socket)
				{
					base.OnOverSocketExit (sender, socket);
					
					if (plateSocket.socketTag.name == socket.socketTag.name ) 
					{
						alreadyCalledPlate = false;
						isOverPlate = false;
						lastSock = null;
						// Cancels every pending Invoke on this component, including EatingEgg.
						CancelInvoke ();
					}
				}

			protected override void OnOverHoverExit (object sender, DHHovering hover)
				{
					base.OnOverHoverExit (sender, hover);
					
					if (charMouthHover.hoverTag.name == hover.hoverTag.name )
					{
						alreadyCalledMouth = false;
						isOverMouth = false;
					}
				}

			void Start ()
				{

				}

			void EatingEgg ()
			{
				DHEEgg eg = lastSock.GetComponentInChildren<DHEEgg>();
				egg.gameObject.SetActive (true);
				eg.ChangeState ();
			}
		}
	}
