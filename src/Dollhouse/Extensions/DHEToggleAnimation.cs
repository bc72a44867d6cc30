/*
 * Each press on this object's DHClickableObject switches between two animations. Going from closed
 * it plays AnimationName1 and sound1; going back it plays AnimationName2 and sound2, with each
 * sound skipped when unset.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
	public class DHEToggleAnimation : DHMonoBehaviour 
	{
		private DHClickableObject clk;
		public bool closed = true;
		public Animator Anim;
		public string AnimationName1;
		public string AnimationName2;
        public bool loopTheSound;
        public AudioClip sound1;
        public AudioClip sound2;

        void Start ()
		{
			clk = GetComponent<DHClickableObject>();
			// An Animator on the same object is used when none is assigned.
			if(Anim == null)
			{
				Anim = GetComponent<Animator>();
			}

			clk.OnPointerDown += HandlePointerClick;
		}

		void HandlePointerClick (object sender, Vector2 position)
		{
			if(closed)
			{
                if (sound1 != null)
                {
                    ManagerSingleton<DHSoundManager>.Instance.Play(sound1);
                }
                closed = false;
				Anim.Play(AnimationName1);
			}
			else
			{
                if (sound2 != null)
                {
                    ManagerSingleton<DHSoundManager>.Instance.Play(sound2);
                }
                closed = true;
				Anim.Play(AnimationName2);
			}
		}
	}
}
