using UnityEngine;
using System.Collections;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
	/// <summary>
	/// A script that adds sound effect( play only one time) when clickable object is pressed.<br />
	/// Attach the Script to clickable object. <br/>
	/// Required components
	///		DHClickableObject and BoxCollider2D
	/// </summary>
	public class DHCHomeOnClickAudio : DHMonoBehaviour
	{
		public AudioClip sound;

		DHClickableObject clickable;
		BoxCollider2D boxCollider;

		IEnumerator Start ()
		{
			clickable = GetComponent<DHClickableObject>();
			boxCollider = GetComponent<BoxCollider2D>();
			clickable.OnPointerDown += new DelegatePosition(HandlePointerDown);
			yield return 0;
		}


		void HandlePointerDown(object sender, Vector2 position)
		{
			DHSoundManager.Instance.Play(sound, 1f, 0f, false, true, transform, false, false, 1f);
			boxCollider.enabled = false;
			Invoke("EnableBoxCollider", sound.length);
		}

		void EnableBoxCollider(){
			boxCollider.enabled = true;
		}
	}
}
