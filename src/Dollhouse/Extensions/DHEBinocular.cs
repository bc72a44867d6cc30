/*
 * Switches four child transforms between a lying state, an in-hand state and a
 * looking-through-glass state as the object is dropped on sockets or pressed. While the glass view
 * is shown, a blink animation replays on a timer.
 */
namespace Dollhouse.Extensions
{
	using Core;
	using UnityEngine;

	public class DHEBinocular : DHInteractive
	{
		public DHSocketTag inGlassSocket;
		public DHSocketTag inHandLeftSocket;
		public DHSocketTag inHandRightSocket;
		public Transform disableThis;
		public Transform enableThis;
		public Transform lying;
		public Transform inhand;
		
		protected override void OnPointerUp (object sender, Vector2 position)
		{
	
		}

		/// <summary>
		/// A press always returns to the lying view with disableThis shown and enableThis hidden,
		/// which also ends the blink chain.
		/// </summary>
		protected override void OnPointerDown (object sender, Vector2 postition)
		{
			inhand.gameObject.SetActive(false);
			lying.gameObject.SetActive(true);
			disableThis.gameObject.SetActive(true);
			enableThis.gameObject.SetActive(false);
		}

	
		protected override void OnOverSocketRecieve (object sender, DHSocket socket)
		{

		
			base.OnOverSocketRecieve (sender, socket);

			// The three checks are separate ifs matched by tag name, so if two configured tags
			// share a name, both blocks run and the later one decides the final state. The glass
			// match starts the first blink after 4 seconds.
			if(inGlassSocket.socketTag.name == socket.socketTag.name) {
				inhand.gameObject.SetActive(false);
				lying.gameObject.SetActive(true);
				disableThis.gameObject.SetActive(false);
				enableThis.gameObject.SetActive(true);
				Invoke("Blinking",4f);

			} if(inHandLeftSocket.socketTag.name == socket.socketTag.name) {
				inhand.gameObject.SetActive(true);
				lying.gameObject.SetActive(false);
				disableThis.gameObject.SetActive(false);
				enableThis.gameObject.SetActive(false);

			} if(inHandRightSocket.socketTag.name == socket.socketTag.name) {
				inhand.gameObject.SetActive(true);
				lying.gameObject.SetActive(false);
				disableThis.gameObject.SetActive(false);
				enableThis.gameObject.SetActive(false);
			}

		}

		/// <summary>
		/// Reschedules itself every 5 seconds only while enableThis is still active.
		/// </summary>
		void Blinking()
		{
			if(enableThis.gameObject.activeSelf) {
				enableThis.GetComponent<Animator>().Play("Blinking");
				Invoke("Blinking", 5f);
			}
		}
	}
}
