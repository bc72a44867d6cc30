/*
 * Makes stars twinkle by playing particle systems taken from the instantiators, each after a
 * random delay and with a quiet sound. The list is filled one second after start. From two seconds
 * on, a random star fires every 2 s, and a press fires all stars, each with its own 0.2 to 1 s
 * delay.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{

    public class DHCCinemaStartStartsRandomly : DHInteractive
    {
		public List<DHEInstantiateParticleSystem> psInstList;
		public AudioClip sound;
		public List<ParticleSystem> psList;


		protected override void OnPointerUp(object sender, Vector2 position)
        {

			
		}

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            base.OnPointerDown(sender, postition);
			HandlePointerDown(sender, postition);
        }

		IEnumerator Start()
		{
			StartCoroutine(FillParticlesIntoList());

			// Waits past the 1 s fill, so RandomFix finds psList already built.
			yield return new WaitForSeconds(2);
			RandomFix();
		}
        
		void HandlePointerDown(object sender, Vector2 position)
		{
			foreach (ParticleSystem p in psList)
			{
				
				StartCoroutine(Aniamtion(p));
			}

		}

		IEnumerator FillParticlesIntoList()
		{
			yield return new WaitForSeconds(1);
			psList = new List<ParticleSystem>(psInstList.Count);
			for (int i = 0; i < psInstList.Count; i++)
			{
				psList.Add(psInstList[i].ParticleSystem);
			}
		}

		IEnumerator Aniamtion(ParticleSystem ps)
		{
			// A delay between 0.2 and 1 s, so stars triggered together do not all light up at the
			// same moment.
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 1f));
			ps.GetComponent<ParticleSystem>().Play();
			DHSoundManager.Instance.Play(sound, 1, 0, false, true, transform, false, false, 0.5f);
		}

		void RandomFix()
		{
			// An empty list skips the star but still schedules the next attempt.
			if (psList.Count > 0)
				StartCoroutine(Aniamtion(psList[UnityEngine.Random.Range(0, psList.Count)]));

			Invoke("RandomFix", 2);
		}

		void OnDestroy()
		{
			StopAllCoroutines();
		}
    }

}
