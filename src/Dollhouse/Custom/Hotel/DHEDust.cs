/*
 * Makes a dust patch that can be wiped away and then comes back. Dust disables the collider,
 * spawns the particle effect and runs YDust, which fades the sprite out and schedules Respawn
 * after respawnTimer seconds. Respawn runs YRespawn, which grows the sprite and fades it back in,
 * and only then re-enables the collider. Both coroutines are started and stopped by name, and each
 * entry point stops both before starting one, so the two do not run at once.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;

namespace Dollhouse.Custom.Hotel
{
    public class DHEDust : DHMonoBehaviour
	{
        public ParticleSystem dustParticle;
        SpriteRenderer sprite;
        BoxCollider2D box;
        public float respawnTimer = 5f;
        float speed = 5f;
        public void Dust()
        {
            box.enabled = false;
            StopCoroutine("YRespawn");
            StopCoroutine("YDust");
            if (dustParticle != null)
            {
                ParticleSystem sys = Instantiate(dustParticle);
                sys.transform.position = WorldPosition3;
            }
            StartCoroutine("YDust");
        }
        void Start()
        {
            box = GetComponent<BoxCollider2D>();
            sprite = GetComponentInChildren<SpriteRenderer>();        
            // A patch placed with its collider disabled starts out wiped and comes back one second
            // after Start.
            if (!box.enabled)
            {
                Invoke("Respawn", 1.0f);
            }
        }

        void Respawn()
        {
            StopCoroutine("YRespawn");
            StopCoroutine("YDust");
            StartCoroutine("YRespawn");
        }

        IEnumerator YRespawn()
        {
            float count = 0;
            Vector2 startScale = new Vector2(0.1f, 0.1f);
            Vector2 endScale = new Vector2(1f, 1f);
            Color endColor = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);


           
            while (count < 1)
            {
                // Each step adds the frame delta times speed, then waits 0.1 s. For example, with
                // a 0.02 s frame delta each step adds 0.1, so full size and alpha take about ten
                // steps, roughly one second.
                count = Mathf.Clamp(count + Time.deltaTime * speed, 0 , 1);
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, count);
                sprite.transform.localScale = Vector2.Lerp(startScale, endScale, count);
                yield return new WaitForSeconds(0.1f);
            }
            sprite.color = endColor;
            yield return null;
            box.enabled = true;
        }

        IEnumerator YDust()
        {
            float count = 0;
           
            box.enabled = false;
            Color startColor = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
            Color endColor = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);
            while (count < 1)
            {

                count = Mathf.Clamp(count + Time.deltaTime * speed, 0f, 1f);
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1 - count);
                yield return new WaitForSeconds(0.1f);
            }

            sprite.color = endColor;
            Invoke("Respawn", respawnTimer);
            yield return null;             
        }

    }
}
