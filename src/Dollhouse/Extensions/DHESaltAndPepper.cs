/*
 * Plays a particle effect and a custom sound while held over a socket whose tag name matches
 * sock's and which holds at least one child. Leaving any socket with that tag name stops both. The
 * isOver and alreadyCalled flags make playback start once per visit, and the exit handler clears
 * them.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Dollhouse.Core;

namespace Dollhouse.Extensions
{
	public class DHESaltAndPepper : DHInteractive 
	{

		public DHSocketTag sock;
		public ParticleSystem saltPepperPs;
		public AudioClip saltingorpepperingSound;

		private DHAudioController soundAc;

		bool isOver;
		bool alreadyCalled;


		protected override void OnPointerUp (object sender, Vector2 position)
		{
		}

		protected override void OnPointerDown (object sender, Vector2 postition)
		{
		}

		protected override void OnOverSocketHold (object sender, DHSocket socket)
		{
			if(socket.socketTag.name == sock.socketTag.name && socket.NumOfChilds > 0)
			{
				isOver = true;
			}

			// Without alreadyCalled, every hold callback would restart the effect and sound.
			if(isOver && !alreadyCalled)
			{
				alreadyCalled = true;
				if(saltPepperPs != null)
				{
					saltPepperPs.Play();
				}
				if(soundAc != null)
				{
					soundAc.Play();
				}
			}
		}

		protected override void OnOverSocketExit (object sender, DHSocket socket)
		{
			if(socket.socketTag.name == sock.socketTag.name)
			{
				isOver = false;
				alreadyCalled = false;
				if(saltPepperPs != null)
				{
					saltPepperPs.Stop();
				}
				if(soundAc != null)
				{
					soundAc.Stop();
				}
			}
		}

		IEnumerator Start()
		{
			// The audio controller only exists after Start, so the hold and exit handlers check
			// for null before using it.
			soundAc = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(saltingorpepperingSound);

			yield return null;
		}

		private void OnDestroy() 
		{
		}
	}
}
