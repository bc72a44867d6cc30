/*
 * A bed with open and closed animations. A click opens a closed bed, and closes an open one only
 * when its sleep, sit and pillow sockets are all empty. Opening enables the socket colliders;
 * closing discards what the sleep and sit sockets hold and disables their colliders.
 * SetColliderState keeps the sockets and the click collider off while an open bed animates.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Hotel
{
	public class DHCRedbed : DHEBed
	{
		public Animator anim;
		public AudioClip openSound;
		public AudioClip closeSound;
		public bool open;

		DHClickableObject _click;
		public DHClickableObject Click {
			get {
				if (_click == null) {
					_click = GetComponent<DHClickableObject>();
				}
				return _click;
			}
		}

		public enum AnimState
		{
			START,
			END
		}

		void Start()
		{
			Init();

			Click.OnPointerUp += HandleClick;

			// The starting state is applied without sound; only clicks play the open and close
			// clips.
			if (open) {
				ShowSockets();
				anim.Play("Open");
			}
			else {
				HideSockets();
				anim.Play("Close");
			}

		}
		/// <summary>
		/// Returns true only when nothing is in target1, target2, any sit socket, pillowTarget1 or
		/// pillowTarget2.
		/// </summary>
		bool Checksockets()
		{
			//1.sleep sockets 2.sit sockets 3.pillow socket
			if (target1 != null && target1.DraggablesList.Count > 0 || (target2 != null && target2.DraggablesList.Count > 0))
				return false;
			foreach (var item in sitSockets) {
				if (item.Count > 0)
					return false;
			}

			if ((pillowTarget1 != null && pillowTarget1.DraggablesList.Count > 0) || (pillowTarget2 != null && pillowTarget2.DraggablesList.Count > 0))
				return false;
			return true;
		}

		void ChangeBedState(bool open)
		{
			if (open) {
				anim.Play("Open");
				ShowSockets();
				if (openSound != null)
					ManagerSingleton<DHSoundManager>.Instance.Play(openSound);
			}
			else {
				// Emptiness is checked again here, so even a direct call cannot close a bed with
				// something in it.
				if (Checksockets()) {
					anim.Play("Close");
					HideSockets();
					if (closeSound != null)
						ManagerSingleton<DHSoundManager>.Instance.Play(closeSound);
				}
			}
		}
		void HandleClick(object sender, Vector2 position)
		{
			// An open bed with anything in it ignores the click and stays open.
			if (open && Checksockets()) { // open
				open = false;
				ChangeBedState(open);
			}
			else if (!open) {
				open = true;
				ChangeBedState(open);
			}
		}

		// Controls the Default bed scripts
		public void ShowSockets()
		{
			if (sleepSocket != null)
				sleepSocket.SetCollider(true);
			foreach (var item in sitSockets) {
				item.SetCollider(true);
			}
			if (pillowSocket != null) {
				pillowSocket.SetCollider(true);
			}
		}
		public void HideSockets()
		{
			if (sleepSocket != null) {
				// Held objects are discarded before the collider is turned off; the pillow socket
				// only loses its collider.
				sleepSocket.DiscardAll();
				sleepSocket.SetCollider(false);
			}
			foreach (var item in sitSockets) {
				item.DiscardAll();
				item.SetCollider(false);
			}
			if (pillowSocket != null) {
				pillowSocket.SetCollider(false);
			}
		}

		// Controls the Hotel Bed Code as well as the default 
		public void SetColliderState(AnimState state)
		{

			if (open) {

				if (state == AnimState.START) {
					HideSockets();
					Click.SetCollider(false);
				}
				else {
					ShowSockets();
					Click.SetCollider(true);
				}
			}
			else {
				if (state == AnimState.START) {
					HideSockets();
					Click.SetCollider(true);
				}
				else {
					HideSockets();
					Click.SetCollider(true);
				}
			}
		}
	}
}
