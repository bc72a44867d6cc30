/*
 * Opens a cash register after clickTimeNeeded presses and closes it on the next press. While
 * closed, presses are counted; the press that reaches the threshold resets the count, plays the
 * Animator state named by open, plays openSound and spawns an item. While open, one press plays
 * the close state and closeSound. Start plays whichever state matches the serialized isOpen.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHCMuseumCashRegister : DHInteractive
    {
        public AudioClip openSound;
        public AudioClip closeSound;
        public DHClickSpawner spawner;
        public int numberTimesClicked;
        public string open;
        public string close;
        public bool isOpen;

        public int clickTimeNeeded = 3;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            if (!isOpen)
            {
                numberTimesClicked++;
                // With the default of 3, presses 1 and 2 only count and press 3 opens.
                if (numberTimesClicked >= clickTimeNeeded)
                {
                    numberTimesClicked = 0;
                    isOpen = true;
                    GetComponent<Animator>().Play(open);
                    DHSoundManager.Instance.Play(openSound);
                    spawner.GenerateNewItem();
                }
            }
            else if (isOpen)
            {
                isOpen = false;
                GetComponent<Animator>().Play(close);
                DHSoundManager.Instance.Play(closeSound);
            }
        }

        private void Start()
        {
            if (isOpen)
            {
                GetComponent<Animator>().Play(open);
            }
            else
            {
                GetComponent<Animator>().Play(close);
            }
        }
    }
}
