/*
 * Animates the globe by cycling its child sprite through sprites every 0.1 s without end. The
 * pointer overrides have empty bodies, so the base pointer handling does not run.
 */
using Dollhouse.Core;
using System.Collections;
using UnityEngine;


namespace Dollhouse.Extensions
{
    public class DHEEarthGlobe : DHInteractive
    {
        public Sprite[] sprites;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
         
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            
        }


        IEnumerator Start()
        {
           StartCoroutine(ChangingSpritesBetweenSeconds());
            yield return null;
        }

        void OnDestroy()
        {
           
        }

        private IEnumerator ChangingSpritesBetweenSeconds()
        {
            int index = 0;

            while (true)
            {
                GetComponentInChildren<SpriteRenderer>().sprite = sprites[index];

                // The index wraps to the start; for example, with four sprites the order is 0, 1,
                // 2, 3, 0. sprites must not be empty.
                index = (index + 1) % sprites.Length;

                yield return new WaitForSeconds(0.1f);
            }

        }

    }
}
