/*
 * Opens and closes a toilet lid on each press, playing the named animator state and matching
 * sound. It acts only while the sitting socket holds no children.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Grandparents
{
	public class DHCGrandparentsToiletCap : DHInteractive
	{
		public DHSocket sittingSocket;
		public string open;
		public string close;
		public AudioClip openSound;
		public AudioClip closeSound;


		private bool isOpen;

		protected override void OnPointerUp (object sender, Vector2 position)
		{
		}

		protected override void OnPointerDown (object sender, Vector2 postition)
		{
			// While something occupies the socket, nothing changes, including isOpen, so the next
			// free press continues the open-close alternation.
			if (sittingSocket.NumOfChilds == 0) {
				isOpen = !isOpen;
				if (isOpen) {
					GetComponent<Animator> ().Play (open);
					DHSoundManager.Instance.Play (openSound);
				
				} else {
					GetComponent<Animator> ().Play (close);
					DHSoundManager.Instance.Play (closeSound);
				}
			}
		}

		void Start ()
		{

		}
	}
}
