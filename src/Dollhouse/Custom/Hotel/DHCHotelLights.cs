/*
 * Cycles a set of light sprites through numbered effects when the object is clicked. curNum
 * selects the effect, and effectNum is how many effects the clicks cycle through. Each change
 * kills the running animation by its per-instance tag and starts a new one, so one animation runs
 * per object. Effect 0 turns all sprites off, 1 turns them all on, 2 flashes alternating sprites,
 * and 3 toggles the sprites one by one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;
using Dollhouse.Core;

namespace Dollhouse.Custom.Hotel {
    public class DHCHotelLights : DHInteractive
    {
        public SpriteRenderer[] sprites;
        public int effectNum;
        public int curNum;

        void Start()
        {
            Timing.KillCoroutines("hotellight"+this.GetHashCode());
            Timing.RunCoroutine(YLightAnimation(curNum), "hotellight"+this.GetHashCode());
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            base.OnPointerUp(sender, position);

            if(effectNum!=0)
            {
                // Wraps around: with effectNum 4, curNum 3 becomes 0. An effectNum of 0 disables
                // clicking, which avoids a modulo by zero.
                curNum = (curNum+1)%effectNum;
                Timing.KillCoroutines("hotellight"+this.GetHashCode());
                Timing.RunCoroutine(YLightAnimation(curNum), "hotellight"+this.GetHashCode());
            }
        }

        IEnumerator<float> YLightAnimation(int cur)
        {
            // Stops at once if curNum changed between scheduling and the first run.
            if(cur!=curNum)
            {
                yield break;
            }

            if(cur==0)
            {
                for(int i=0; i<sprites.Length; i++)
                {
                    if(sprites[i]!=null)
                    {
                        sprites[i].enabled = false;
                    }
                }
                yield return 0f;
            }else if(cur==1)
            {
                for(int i=0; i<sprites.Length; i++)
                {
                    if(sprites[i]!=null)
                    {
                        sprites[i].enabled = true;
                    }
                }
                yield return 0f;
            }else if(cur==2)
            {
                // Turns even-indexed sprites off and odd ones on, so toggling all of them below
                // swaps the two groups every 0.3 s.
                for(int i=0; i<sprites.Length; i++)
                {
                    if(i%2==0)
                    {
                        if(sprites[i]!=null)
                        {
                            sprites[i].enabled = false;
                        }
                    }else
                    {
                        if(sprites[i]!=null)
                        {
                            sprites[i].enabled = true;
                        }
                    }
                }

                // Looping effects end when a click changes curNum, as well as when they are killed
                // by tag.
                while(cur==curNum)
                {
                    for(int i=0; i<sprites.Length; i++)
                    {
                        if(sprites[i]!=null)
                        {
                            sprites[i].enabled = !sprites[i].enabled;
                        }
                    }
                    yield return Timing.WaitForSeconds(0.3f);
                }
            }else if(cur==3)
            {
                for(int i=0; i<sprites.Length; i++)
                {
                    if(sprites[i]!=null)
                    {
                        sprites[i].enabled = false;
                    }
                }

                while(cur==curNum)
                {
                    for(int i=0; i<sprites.Length; i++)
                    {
                        if(sprites[i]!=null)
                        {
                            sprites[i].enabled = !sprites[i].enabled;
                        }
                        // The wait sits inside the per-sprite loop, so one sprite toggles every
                        // 0.1 s; with 5 sprites a full pass takes 0.5 s.
                        yield return Timing.WaitForSeconds(0.1f);
                    }
                }
            }
        }
    }
}
