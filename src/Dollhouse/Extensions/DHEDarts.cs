/*
 * Lets a dart skip sockets when it is thrown fast and stops it on a dartboard. While held, vel is
 * the world-position change between hold callbacks. ShouldIgnoreSocket, registered with the
 * draggable, ignores sockets when that change is greater than 0.35. vel keeps its last held value
 * after release, so the check during flight uses the final drag speed.
 */
namespace Dollhouse.Extensions
{
	using UnityEngine;
	using Dollhouse.Core;
	using Dollhouse.Universal.UI;
	using Dollhouse;

	public class DHEDarts : DHInteractive
	{
		public DHSocketTag removeSocket;

		DHSocketTag socketTagProperties;
		bool hasBeenRemoved=false;

		Vector2 last;
		Vector2 vel;

		protected override void Awake()
		{
			base.Awake();

			// Registered in Awake and removed in OnDestroy, so the draggable holds no delegate
			// once the component is gone.
			GetObject<DHDraggableObject>().socketIgnoreInterogations+=ShouldIgnoreSocket;
			
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			GetObject<DHDraggableObject>().socketIgnoreInterogations-=ShouldIgnoreSocket;
		}
		protected override void OnPointerUp(object sender, Vector2 position)
		{

		}

		protected override void OnPointerDown(object sender, Vector2 postition)
		{
		}

		protected override void OnPointerHold(object sender, Vector2 position)
		{
			// For example, moving 0.4 units between two hold callbacks gives a magnitude of 0.4,
			// above 0.35, so sockets are ignored.
			vel = WorldPosition - last;
			last = WorldPosition;
		}

		bool ShouldIgnoreSocket(DHSocket socket)
		{
			if (vel.magnitude > 0.35f)
			{
				return true;
			}

			return false;
		}

		protected override void OnAir(object sender)
		{
			base.OnAir(sender);

			if (!hasBeenRemoved)
			{
				hasBeenRemoved = true;
			}

			RaycastHit2D hit = Physics2D.Raycast(transform.position,Vector2.down,0, LayerMask.GetMask("Water"));
			if (hit.collider != null)
			{
				// The dart freezes only on a Water-layer collider whose name contains "Darts".
				// Kinematic mode and zero velocity hold it in place.
				if (hit.collider.name.Contains("Darts"))
				{
					transform.GetComponent<Rigidbody2D>().isKinematic=true;
					transform.GetComponent<Rigidbody2D>().velocity=Vector2.zero;

				}
			}
		}
	}
}
