/*
 * Ends the ghost's appearance, either when it is tapped or when the wire's bobbing coroutine
 * finishes. Both paths call SettingMotion, which hides the ghost, shows the animated ghost, plays
 * the laugh and the named animation, and stops the wire's coroutines so the bobbing ends. The
 * animated ghost is hidden again after timeAfterDisabled.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Grandparents
{
	public class DHCGrandparentsGhostClicked : DHInteractive
	{
		public DHCGrandparentsBreakingWire wire;
		public string animName;
		public Transform ghostAnim;
		public float timeAfterDisabled;
		public AudioClip ghostLaugh;

		protected override void OnPointerUp (object sender, Vector2 position)
		{
		}

		protected override void OnPointerDown (object sender, Vector2 postition)
		{
			SettingMotion ();
		}

		void Start ()
		{
		}

		public void SettingMotion ()
		{
			
			transform.gameObject.SetActive (false);
			ghostAnim.gameObject.SetActive (true);
			DHSoundManager.Instance.Play (ghostLaugh);

			ghostAnim.GetComponent<Animator> ().Play (animName);
		
			wire.StopAllCoroutines();
			Invoke ("DisableGhost", timeAfterDisabled);
		}

		private void DisableGhost(){
			ghostAnim.gameObject.SetActive (false);

		}

	}
}
