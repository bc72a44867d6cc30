/*
 * Cycles through a set of looping clips on each press of the clickable. All clips keep playing,
 * and only the current one is audible. InitSounds allocates one 3D audio controller per clip,
 * parents it here and starts it at zero volume. HandlePointerDown mutes the current clip, advances
 * the index with wraparound and unmutes the next one. The optional particle system plays while a
 * non-null clip is selected and stops on a null entry.
 */
namespace Dollhouse.Custom
{
	using System.Collections;
	using Dollhouse.Extensions;
	using Dollhouse.Core;
	using UnityEngine;

    /// <summary>
    /// A script that have multi audios and cycle them.<br />
    /// Attach the Script to clickable object. <br/>
    /// Required components
    ///		DHClickableObject
    /// </summary>
    public class DHCHomeOnClickAudios : DHMonoBehaviour
	{

		[Header("Audio")]
		public AudioClip[] audios;
		public int currentSound;
		public bool loop = true;
		public bool playOnStart = true;
		public float volume = 1.0f;
		public float minDistance = 1.0f;
		public float maxDistance = 500f;
		DHAudioController[] sounds;

		[Header("Particle System")]
		public DHEInstantiateParticleSystem ps;

		DHClickableObject clickable;
		IEnumerator Start ()
		{
			// Stepped back by one so the first press, or the playOnStart call, lands on the
			// configured clip; for example, 0 becomes -1 and the first press selects 0.
			currentSound--;
			InitSounds ();
			clickable = GetComponent<DHClickableObject>();
			clickable.OnPointerDown += new DelegatePosition(HandlePointerDown);

			if(playOnStart) 
				HandlePointerDown (this, WorldPosition);
			yield return 0;
		}

		void InitSounds()
		{
		    // Null clips keep a null entry so indices stay aligned with audios.
		    sounds = new DHAudioController[audios.Length];
		    for (int i = 0; i < audios.Length; i++)
		    {
		        if (null == audios[i])
		        {
		            sounds[i] = null;
		            continue;
		        }

		        sounds[i] = DHSoundManager.Instance.AllocForCustomUse(audios[i], true);
                DHUtilities.SetParent(sounds[i], this);
  		        sounds[i].LocalPosition = Vector2.zero;
                DHSoundManager.Instance.lockZToCamera.Add(sounds[i]);

                sounds[i].Loop = loop;
				sounds[i].is3D = true;
                sounds[i].Play();
                sounds[i].Volume = 0f;
				sounds[i].Distance = minDistance;
				sounds[i].MaxDistance = maxDistance;
			}
        }

        void HandlePointerDown(object sender, Vector2 position)
		{

			// A negative index means no clip has been unmuted yet.
			if(currentSound >= 0 && null != sounds[currentSound])
				sounds [currentSound].Volume = 0;
			
			currentSound = currentSound+1;
			
			if(currentSound >= audios.Length)
				currentSound = 0;


			if (null != sounds [currentSound])
			{
			    sounds [currentSound].Volume = volume;
			    PlayParticleSystem();
			}
			else
			{
                StopParticleSystem();
			}
		}

		private void PlayParticleSystem()
		{
            if (null != ps && !ps.ParticleSystem.isPlaying)
            {
                ps.ParticleSystem.Play();
            }
		}

		private void StopParticleSystem()
		{
            if (null != ps && ps.ParticleSystem.isPlaying)
            {
                ps.ParticleSystem.Stop();
            }
		}

		void OnDestroy(){
			clickable.OnPointerDown -= new DelegatePosition(HandlePointerDown);

		}
	}
}
