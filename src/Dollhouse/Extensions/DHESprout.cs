/*
 * Grows a plant through sprite stages when it is clicked, and lets it be cut. A click on a sprout
 * that has a parent starts Grow. Grow adds deltaTime times speed to an accumulator, and once the
 * accumulator reaches 1 with no growth running, it steps the sprite from grown to conical to high
 * and back to grown, one second apart, playing an animation per stage. A non-bush then sets
 * allGrown and shows cutFlower. A bush instead clears isGrowing and scales smoothly to one. Cut,
 * used by the scissors, shows the cut sprite, resets the scale and hides the flower.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Dollhouse.Core;

namespace Dollhouse.Extensions
{
	public class DHESprout : DHMonoBehaviour 
	{

		public bool isBush;

		public GameObject cutFlower;

		[Header ("Sprites")]
		public Sprite grownSprite;
		public Sprite cuttedSprite;
		public Sprite highSprite;
		public Sprite conicalSprite;

		[Header ("Speed Modifier")]
		public float speed;
		float mulSpeed;

		DHClickableObject click;
		Animation anim;
		SpriteRenderer myRenderer;

		[HideInInspector]
		public bool HasGrown { get; private set; }
		[HideInInspector]
		public bool isGrowing = false;
		[HideInInspector]
		public bool allGrown;
		[HideInInspector]
		public bool hasBeenCut;
		float growOverflow;


		void Start () 
		{
			click = GetComponent<DHClickableObject>();
			click.OnPointerUp += Click;

			anim = GetComponent<Animation>();
			myRenderer = GetComponent<SpriteRenderer>();

			mulSpeed = speed;
		}

		private void Click (object sender, Vector2 position)
		{
			// A sprout with no parent ignores clicks.
			if(transform.parent == null)
			{
				return;
			}

			if(!isGrowing)
			{
				StartCoroutine(Grow());
			}
			else
			{
				StartCoroutine(Grow());
			}
		}

		IEnumerator Grow()
		{
			// Each click adds one frame's worth, so with speed 30 and deltaTime 0.02, one click
			// adds 0.6. Two clicks reach 1.2, which starts a step and carries 0.2 over.
			growOverflow += (Time.deltaTime * mulSpeed);

			// isGrowing blocks overlapping sequences, but clicks during growth still add to the
			// accumulator.
			if(growOverflow >= 1 && !isGrowing)
			{
				growOverflow -= 1;
				float auxScale;

				isGrowing = true;
				// Each later stage runs only if the previous stage set the sprite it checks for,
				// so the chain only advances when it starts from grownSprite.
				if(myRenderer.sprite == grownSprite)
				{
					myRenderer.sprite = conicalSprite;
					myHDInfo.scaleX = 0;
					myHDInfo.scaleY = 0.2f;
					anim.Play("grow");
				}
				yield return new WaitForSeconds(1f);
				if(myRenderer.sprite == conicalSprite)
				{
					auxScale = myHDInfo.scaleY;
					myRenderer.sprite = highSprite;
					myHDInfo.scaleY = auxScale;
					anim.Play("high");
				}
				yield return new WaitForSeconds(1f);
				if(myRenderer.sprite == highSprite)
				{
					auxScale = myHDInfo.scaleY;
					myRenderer.sprite = grownSprite;
					myHDInfo.scaleY = auxScale;
					anim.Play("grownSprite");
				}

				yield return new WaitForSeconds(1f);
				if(myRenderer.sprite == grownSprite)
				{
					if(!isBush)
					{
						if(!hasBeenCut)
						{
							HasGrown = false;
							allGrown = true;
							isGrowing = false;
							cutFlower.SetActive(true);
						}
					}
					else
					{
						isGrowing = false;
						StartCoroutine(SmoothScale(Vector3.one));
					}
				}
			}
		}

		IEnumerator SmoothScale(Vector3 scale)
		{
			// The scaling lasts 0.3 divided by the speed, so speed 30 gives 0.01 s.
			float endTime = Time.time + (0.3f / mulSpeed);
			Vector3 currentScale = myRenderer.transform.localScale;
			Vector3 endScale = scale;

			while(Time.time < endTime)
			{
				myRenderer.transform.localScale = Vector3.Slerp(currentScale, endScale, 1 - (endTime - Time.time)/(0.3f / mulSpeed));
				yield return null;
			}
		}

		public void Cut()
		{
			hasBeenCut = true;
			// The scale is reset to one directly, with no smooth transition.
			myRenderer.transform.localScale = Vector3.one;
			myRenderer.sprite = cuttedSprite;
			cutFlower.gameObject.SetActive(false);
		}
	}
}
