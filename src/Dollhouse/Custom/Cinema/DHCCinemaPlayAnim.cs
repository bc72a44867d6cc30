/*
 * Drives an animated object that opens after a set number of presses and closes on the next press.
 * Each accepted press raises clickSum. Opening plays Open and resets clickSum to -2, while closing
 * plays Close and may spawn one item through the DHClickSpawner. Both changes lock input for half
 * a second through canChange and CanChange.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaPlayAnim : DHInteractive
    {
        public DHClickSpawner spawner;
        public AudioClip openSound, closeSound, billSpawn;
        public int nrOfClicks;
        public bool canChange;
        public int clickSum = 0;
        public bool spawnCustomAngle;
        public float customAngle;
        public bool isOpen;
        public bool firstStart;

        protected override void OnPointerDown(object sender, Vector2 position)
        {

                // Presses during the half-second lock are dropped entirely and are not counted.
                if (canChange)
                {
                    clickSum++;
                    if (!isOpen && canChange && nrOfClicks == clickSum)
                    {
                        // With nrOfClicks 2 and the object closed at clickSum -1, presses give 0,
                        // 1 and 2, and the third opens. The -2 set here becomes -1 on the closing
                        // press, so the next open again takes three presses, nrOfClicks plus one.
                        clickSum = -2;
                        canChange = false;
                        if (openSound != null)
                        {
                            DHSoundManager.Instance.Play(openSound);
                        }
                        Invoke("CanChange", 0.5f);
                        isOpen = true;
                        transform.GetComponent<Animator>().Play("Open");
                    }
                    else if (isOpen && canChange)
                    {
                        canChange = false;
                        if (closeSound != null)
                        {
                            DHSoundManager.Instance.Play(closeSound);
                        }
                        if (billSpawn != null)
                        {
                            DHSoundManager.Instance.Play(billSpawn);
                        }
                        Invoke("CanChange", 0.5f);
                        isOpen = false;
                        transform.GetComponent<Animator>().Play("Close");
                        // Spawns only when the spawn target holds no child, so at most one spawned
                        // item waits there.
                        if ((spawner != null) && (spawner.spawnTarget.childCount <= 0))
                        {
                            // A true result from GenerateNewItem means an item was made, and the
                            // target's first child is taken as that item.
                            DHDraggableObject draggable = spawner.GenerateNewItem() ? spawner.spawnTarget.GetChild(0).GetComponent<DHDraggableObject>() : null;
                            if (draggable != null)
                            {
                                if (spawnCustomAngle)
                                {
                                    spawner.spawnTarget.GetChild(0).GetComponent<DHDraggableObject>().Sprites.LocalRotation = this.customAngle;
                                }
                                print("eljovok");
                                return;
                            }


                        }
                    }
                }
            

        }

        void Start()
        {
            //initial settings

                if (isOpen)
                {
                    transform.GetComponent<Animator>().Play("Open");

                }
                else
                {
                    transform.GetComponent<Animator>().Play("Close");

                }
                // Unless firstStart is already set, clickSum starts at -1, so the first open needs
                // nrOfClicks plus one presses; with firstStart set, clickSum keeps its current
                // value.
                if (!firstStart)
                {
                    firstStart = true;
                    clickSum = -1;
                }


                canChange = true;

            
        }

        void CanChange()
        {
            canChange = true;
        }
    }
}
