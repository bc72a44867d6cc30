/*
 * Animates scissors cutting a sprout when held over a socket with the matching tag name. The
 * sprout is a DHESprout child that must be fully grown, a bush and not yet cut. The scissors then
 * snap to the socket position plus the tag offset, tilt 45 degrees and start YMove once. YMove
 * waits 1.2 s, then makes three snips. Each snip turns the sprite 15 degrees and back, with the
 * sound playing on the closing stroke. After the snips it cuts the sprout if it still qualifies.
 * Leaving the socket cancels the animation, and releasing the pointer resets the flags and the
 * sprite angle.
 */
using UnityEngine;
using System.Collections;

using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEScissors : DHInteractive
    {
		public AudioClip	scissorSound;
		public SpriteRenderer scissorSprite;
		public DHSocketTag socket;

		public  bool isOver;
		public bool alreadyCalled;

		private DHAudioController scissorSoundAc;

		protected override void OnPointerUp (object sender, Vector2 position)
		{
			isOver = false;
			alreadyCalled = false;
			scissorSprite.transform.localEulerAngles = Vector3.zero;
		}

		protected override void OnPointerDown (object sender, Vector2 postition)
		{
		}

		protected override void OnOverSocketHold (object sender, DHSocket sock)
		{
			if(socket.socketTag.name == sock.socketTag.name && sock.GetComponentInChildren<DHESprout>())
			{
				DHESprout spr = sock.GetComponentInChildren<DHESprout>();
				if(spr.allGrown && spr.isBush && !spr.hasBeenCut)
				{
					transform.position = sock.transform.position + new Vector3(socket.offset.x, socket.offset.y, 0);
					isOver = true;
				}
			}

			// alreadyCalled keeps repeated hold callbacks from starting the coroutine again.
			if(isOver && !alreadyCalled)
			{
				transform.localEulerAngles = new Vector3(0, 0, 45f);
				alreadyCalled = true;
				StartCoroutine(YMove(sock));
			}
		}

		protected override void OnOverSocketExit (object sender, DHSocket sock)
		{
			if(socket.socketTag.name == sock.socketTag.name)
			{
				// Stopping the coroutine here means leaving before the snips finish never cuts the
				// sprout.
				StopAllCoroutines();
				isOver = false;
				alreadyCalled = false;
				transform.localEulerAngles = Vector3.zero;
			}
		}

		void Start()
		{
			scissorSoundAc = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(scissorSound);
		}

		IEnumerator YMove(DHSocket sock)
		{
			yield return new WaitForSeconds(1.2f);

			for(int i = 0; i < 3; ++i)
			{
				float endTime = Time.time + 0.2f;
				Vector3 currentRotation = scissorSprite.transform.localEulerAngles;
				Vector3 endRotation = currentRotation + new Vector3(0, 0, 15);

				while(Time.time < endTime)
				{
					// Progress is measured against 0.3 s while each stroke lasts 0.2 s. The blend
					// factor therefore starts near 0.33 and reaches 1 at endTime. The next line
					// then sets the exact end angle.
					scissorSprite.transform.localEulerAngles = Vector3.Slerp(currentRotation, endRotation, 1 - (endTime - Time.time)/(0.3f));
					yield return null;
				}

				scissorSprite.transform.transform.localEulerAngles = endRotation;

				endTime = Time.time + 0.2f;
				currentRotation = scissorSprite.transform.localEulerAngles;
				endRotation = currentRotation + new Vector3(0, 0, -15);

				scissorSoundAc.Play();
				while(Time.time < endTime)
				{
					scissorSprite.transform.localEulerAngles = Vector3.Slerp(currentRotation, endRotation, 1 - (endTime - Time.time)/(0.3f));
					yield return null;
				}
				scissorSprite.transform.localEulerAngles = endRotation;
			}

			// The sprout is checked again because about 2.4 s pass between the start and this
			// point.
			DHESprout spr = sock.GetComponentInChildren<DHESprout>();
			if(spr.allGrown && spr.isBush && !spr.hasBeenCut)
			{
				spr.Cut();
			}

			transform.localEulerAngles = Vector3.zero;
		}
    }
}
