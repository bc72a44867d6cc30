/*
 * Opens or closes a cap with animator triggers and sounds, depending on whether something
 * clickable sits in the socket when DHC_OnCapMove is called.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Sound;

namespace Dollhouse.Custom.Grandparents {
	public class DHCGrandparentsToiletCap : MonoBehaviour {
		public new bool enabled = true;
		public DHSocket sittingSocket;
		public string open;
		public string close;
		public AudioClip openSound;
		public AudioClip closeSound;

		public void DHC_OnCapMove() {
			// GetComponentInChildren searches the socket and its children, and any
			// DHClickableObject found there counts as occupied, which picks the open trigger.
			if(sittingSocket.GetComponentInChildren<DHClickableObject>() != null) {
				transform.GetComponent<Animator>().SetTrigger(open);
				sound.PlayMulti(openSound);
			} else {
				transform.GetComponent<Animator>().SetTrigger(close);
				sound.PlayMulti(closeSound);
			}
		}
	}
}
