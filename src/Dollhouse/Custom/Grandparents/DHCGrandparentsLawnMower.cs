/*
 * Drives a lawn mower that, once its switch is on, moves left each frame while its front wheel is
 * over a grass collider, and cuts grass at sockets under its middle. HandleSwitcher toggles the
 * switch animation, a looping mower sound and the YMove coroutine. Pressing the mower body while
 * it runs switches it off. The second handle only toggles its own animation. When no grass is
 * found under the front wheel, YMove stops and switches the mower back off.
 */
namespace Dollhouse.Custom.Grandparents
{
	using UnityEngine;
	using System.Collections;
	using Dollhouse.Core;

	public class DHCGrandparentsLawnMower : DHMonoBehaviour
	{
		public AudioClip lawnMowerSound;

		public DHSocketTag socket;

		public DHClickableObject switchHandle;
		public DHClickableObject handleHandle;

		public Transform firstWheel;
		public Transform betweenWheels;

		private  bool switcherIsOn;
		private  bool handleIsOn;
		private  bool canMove;

		private DHAudioController lawnMowerSoundAc;

		void Start()
		{
			GetComponent<DHDraggableObject>().OnPointerDown += new DHMonoBehaviour.DelegatePosition(HandleMouseDownLawnMower);
			switchHandle.OnPointerDown += new DHMonoBehaviour.DelegatePosition(HandleSwitcher);
			handleHandle.OnPointerDown += new DHMonoBehaviour.DelegatePosition(HandleHandler);
			// The controller is allocated once and reused for every on and off cycle.
			lawnMowerSoundAc = DHSoundManager.Instance.AllocForCustomUse(lawnMowerSound);
			lawnMowerSoundAc.Loop = true;
		}

		private void HandleMouseDownLawnMower(object sender, Vector2 position)
		{
			if(switcherIsOn) {
				HandleSwitcher (switchHandle, position);
			}
		}

		private  void HandleSwitcher(object sender, Vector2 position)
		{
			switcherIsOn = !switcherIsOn;

			if (switcherIsOn) {
				switchHandle.GetComponent<Animator>().Play("On");
				canMove = true;
				lawnMowerSoundAc.Play ();
				StartCoroutine(YMove ());
  			} else {
				switchHandle.GetComponent<Animator>().Play("Off");
				lawnMowerSoundAc.Stop();
				StopAllCoroutines();
			}
		}

		private  void HandleHandler(object sender, Vector2 position)
		{
			handleIsOn = !handleIsOn;

			if (handleIsOn) {
				handleHandle.GetComponent<Animator>().Play("On");
			} else {
				handleHandle.GetComponent<Animator>().Play("Off");
			}
		}

		IEnumerator YMove()
		{
			while (canMove) {
				// Zero-length casts on the named layers collect the colliders lying under each
				// point.
				RaycastHit2D[] firstWheelHit = Physics2D.RaycastAll (firstWheel.position, Vector2.down, 0, LayerMask.GetMask ("L_INTERACTIVE"));
				RaycastHit2D[] betweenWheelsHit = Physics2D.RaycastAll (betweenWheels.position, Vector2.down, 0, LayerMask.GetMask ("L_SOCKET"));
				bool found = false;

				foreach (RaycastHit2D target in firstWheelHit) {
					if (target.collider != null && target.collider.name.Contains ("GrassLayer")) {
						// Moves 0.02 units left for each matching hit, so two overlapping grass
						// colliders move it twice as far.
						transform.position -= new Vector3 (0.02f, 0, 0);
						found = true;
					}
				}

				foreach (RaycastHit2D target in betweenWheelsHit) {
					if (target.collider != null && 
						target.collider.GetComponent<DHSocket> () != null) {
						DHSocket socketTarget = target.collider.GetComponent<DHSocket> ();
						// Only sockets whose tag name matches socket count, and each of them must
						// carry a DHCGrandparentsGrassSocket.
						if (socketTarget.socketTag.name == this.socket.socketTag.name) {
							DHCGrandparentsGrassSocket grassSocket = socketTarget.GetComponent<DHCGrandparentsGrassSocket> ();
							if (grassSocket.canBeCut) {
								grassSocket.CutGrass ();
							}
						}
					}
				}

				if (!found) {
					canMove = false;
				}
				yield return null;
			}

			HandleSwitcher (switchHandle, Vector2.zero);
		}
			
	}
}
