/*
 * Handles an egg that breaks when dropped from too high, or fries and then burns in a pan. Pointer
 * up records the release height, and a ground landing more than breakingDistance below it shows
 * the broken sprite and fades the egg out. Landing in the socket with the tag in sock shows the
 * done sprite at partial opacity. If the socket's stove is on, StartCooking fades the egg in,
 * marks it cooked and runs Burning, which lights the fire, hides the egg, briefly disables the
 * pan's collider and finally destroys the egg. StopAllCooking undoes whichever of those steps were
 * reached.
 */
using System.Collections;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
	/// <summary>
	///     Class for handling frying eggs.
	/// </summary>
	public class DHEEgg : DHInteractive
	{
		public AudioClip burningEggSound;   
        DHAudioController burningEggSoundAc;
        public Sprite broken;
        public Sprite done;
        public DHEFire fire;
        public Sprite[] eatingState;
        public int currState;
        public bool isCooked = false;
        public DHSocketTag sock;
        float onUpY;
        float breakingDistance = 3;
        bool fireIsUp;
        bool panColliderDisabled;
        
        protected override void OnPointerDown(object sender, Vector2 position)
        {
        }
        protected override void OnPointerUp(object sender, Vector2 position)
        {
            onUpY = transform.position.y;
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            if (socket.socketTag.name == sock.socketTag.name)
            {
                GetComponentInChildren<SpriteRenderer>().sprite = done;
                GetComponentInChildren<SpriteRenderer>().color = new Color(GetComponentInChildren<SpriteRenderer>().color.r,
                    GetComponentInChildren<SpriteRenderer>().color.g, GetComponentInChildren<SpriteRenderer>().color.b, 0.6f);
                GetComponent<BoxCollider2D>().enabled = false;
                if (socket.GetComponentInParent<DHEStove>() != null)
                {
                    if (socket.GetComponentInParent<DHEStove>().isOn)
                    {
                        StartCooking(true);
                    }
                }
                
            }
        }

        protected override void OnGroundDroped(object sender, Collision2D collision)
        {
            base.OnGroundDroped(sender, collision);
            // For example, an egg released at y 5 that lands at y 1.5 falls 3.5, which is more
            // than 3, so it breaks; a fall of exactly 3 does not break it.
            if (onUpY - transform.position.y > breakingDistance)
            {
                GetComponentInChildren<SpriteRenderer>().sprite = broken;
                GetComponent<BoxCollider2D>().enabled = false;
                StartCoroutine(FadeInFadeOut(false));
            }
        }
		private void Start()
        {
            burningEggSoundAc = DHSoundManager.Instance.AllocForCustomUse(burningEggSound, false, false);
            burningEggSoundAc.Loop = true;
            burningEggSoundAc.Set3D(1f);
            // Parenting the looping sound to the egg keeps the 3D sound at the egg's position as
            // it moves.
            burningEggSoundAc.transform.SetParent(transform);
            burningEggSoundAc.transform.localPosition = Vector3.zero;
            burningEggSoundAc.WorldPositionZ = DHCameraBounds.Instance.WorldPositionZ;
        }

        private IEnumerator FadeInFadeOut(bool isFadingIn)
        {
            float currentTime = Time.time;
            if (isFadingIn)
            {
                while (currentTime + 3 > Time.time)
                {
                    // The alpha rises from 0.7 to 1 over three seconds; for example, 1.5 s in, the
                    // remaining fraction is 0.5 and the alpha is 0.85.
                    GetComponentInChildren<SpriteRenderer>().color = new Color(GetComponentInChildren<SpriteRenderer>().color.r,
                    GetComponentInChildren<SpriteRenderer>().color.g, GetComponentInChildren<SpriteRenderer>().color.b, Mathf.Lerp(0.7f, 1, 1 - ((currentTime + 3 - Time.time) / 3)));
                    yield return null;
                }
                isCooked = true;
                StartCoroutine(Burning(4f));
            }
            else
            {
                while (currentTime + 3 > Time.time)
                {
                    // The alpha equals the seconds left, so it stays at 1 or above for the first
                    // two seconds and drops from 1 to 0 during the last one.
                    GetComponentInChildren<SpriteRenderer>().color = new Color(GetComponentInChildren<SpriteRenderer>().color.r,
                   GetComponentInChildren<SpriteRenderer>().color.g, GetComponentInChildren<SpriteRenderer>().color.b, currentTime + 3 - Time.time);
                    yield return null;
                }
                transform.gameObject.SetActive(false);
            }
        }

        private IEnumerator Burning(float delay)
        {
            fire.FireUp();
            // fireIsUp and panColliderDisabled record how far Burning got, so StopAllCooking can
            // stop the fire and re-enable the pan collider if the coroutines are stopped midway.
            fireIsUp = true;
            yield return new WaitForSeconds(delay);
            GetComponentInParent<DHEFryingPan>().GetComponent<BoxCollider2D>().enabled = false;
            panColliderDisabled = true;
            GetComponentInChildren<SpriteRenderer>().enabled = false;
            fire.StopFire(0.01f);
            fireIsUp = false;
            yield return new WaitForSeconds(3);
            GetComponentInParent<DHEFryingPan>().GetComponent<BoxCollider2D>().enabled = true;
            panColliderDisabled = false;
            DestroyMe();
        }


        public void StartCooking(bool isFadingIn)
        {
            StartCoroutine(FadeInFadeOut(isFadingIn: true));
            burningEggSoundAc.Play();
        }

        /// <summary>
        /// currState counts down: starting at 2, the calls show eatingState 2, 1 and 0, and the
        /// fourth call deactivates the egg. currState must stay below the array length.
        /// </summary>
        public void ChangeState()
        {
            if (currState < 0)
            {
                transform.gameObject.SetActive(false);
            }else
            {
                GetComponentInChildren<SpriteRenderer>().sprite = eatingState[currState];
                currState -= 1;
            }
        }

        public void StopAllCooking()
        {
            StopAllCoroutines();
            burningEggSoundAc.Stop();
            if (fireIsUp)
            {
                fire.StopFire(0.01f);
                fireIsUp = false;
            }
            if (panColliderDisabled)
            {
                GetComponentInParent<DHEFryingPan>().GetComponent<BoxCollider2D>().enabled = true;
                panColliderDisabled = false;
            }
            return;
        }
    }
}
