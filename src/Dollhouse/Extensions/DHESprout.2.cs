/*
 * Grows a plant each time Grow is called, in one of two ways. It either scales growThis by
 * growSpeed until its Y scale reaches 1 and then enlarges the flower sprites, or it steps through
 * a sprite array. Every Grow call restarts a dyingTime timer. If the timer runs out, Dying swaps
 * the state sprites, hides the flower and cut sprites, enables the clickable's collider and marks
 * the plant dead, after which Grow and Cut do nothing. Clicking the clickable while its sprite is
 * visible hides that sprite and destroys the plant half a second later.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHESprout : DHMonoBehaviour
    {
        public Transform growThis;
        public Transform flowers;
        public Transform state;
        [Header("Growing States")]
        public float dyingTime;

        /// <summary>
        /// Added on each Grow call; with the default Y of 0.01, a plant starting at a Y scale of
        /// 0.5 needs about 50 calls to reach 1.
        /// </summary>
        public Vector3 growSpeed = new Vector3(0.005f, 0.01f, 0f);

        public bool allGrown;
        public bool isDead;

        [Header("Grow By Sprites")]
        public bool growBySprite;
        public Sprite[] sprites;
        [HideInInspector]
        public int currSprite;

        SpriteRenderer spriteRenderer;

        [Header("If it's a bush")]
        public bool isBush;
        public Transform cutState;
        public bool hasBeenCut;

        DHClickableObject destroyClickable;

        void Start()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();

            // The true argument includes inactive children, so a clickable that starts hidden is
            // still found.
            destroyClickable = GetComponentInChildren<DHClickableObject>(true);

            if (destroyClickable)
            {
                destroyClickable.OnPointerDown += DestroyClick_OnPointerDown;
            }
        }

        void DestroyClick_OnPointerDown(object sender, Vector2 position)
        {
            if (destroyClickable.GetComponent<SpriteRenderer>().enabled)
            {
                DHSharing.Instance.onBeforeSave += HandleBeforeSave;
                // Hiding the sprite makes any further click fail the check above, so the destroy
                // is scheduled only once.
                destroyClickable.GetComponent<SpriteRenderer>().enabled = false;
                // Invoke by name calls the parameterless Destroy method below after 0.5 seconds.
                Invoke("Destroy", 0.5f);
                DHSharing.Instance.onBeforeSave -= HandleBeforeSave;
            }
        }

        void Destroy()
        {
            // Unity's bool conversion of the GameObject is false once the object has been
            // destroyed.
            if (gameObject)
            {
                Destroy(gameObject);
            }
        }

        void HandleBeforeSave()
        {
            Destroy();
        }

        void OnDestroy()
        {
            if (destroyClickable)
            {
                destroyClickable.OnPointerDown -= DestroyClick_OnPointerDown;
            }
        }

        public void Grow()
        {
            if (!isDead)
            {
                // Restarting the timer means the plant dies dyingTime seconds after the last Grow
                // call.
                CancelInvoke("Dying");
                Invoke("Dying", dyingTime);

                if (!growBySprite)
                {
                    // Once the Y scale reaches 1, allGrown is set; a plant that is not a bush then
                    // enlarges each flower by 0.01 per call until its X scale reaches 1.
                    if (growThis.localScale.y < 1)
                    {
                        growThis.localScale += growSpeed;
                    }
                    else
                    {
                        allGrown = true;
                        if (!isBush)
                        {
                            foreach (SpriteRenderer spriteRenderer in flowers.GetComponentsInChildren<SpriteRenderer>())
                            {
                                if (spriteRenderer. transform.localScale.x < 1)
                                {
                                    spriteRenderer.transform.localScale += new Vector3(0.01f, 0.01f, 0.0f);
                                }
                            }
                        }
                    }
                }
                else
                {
                    currSprite++;

                    // Past the end of the array, the sprite stays on the last frame and allGrown
                    // is set, while currSprite keeps counting up.
                    if (currSprite < sprites.Length)
                    {
                        spriteRenderer.sprite = sprites[currSprite];
                    }
                    else
                    {
                        allGrown = true;
                    }
                }
            }
        }

        public void SetFlowerSprites(Sprite sp)
        {
            foreach (SpriteRenderer spriteRenderer in flowers.GetComponentsInChildren<SpriteRenderer>())
            {
                spriteRenderer.sprite = sp;
            }
        }


        public void SetFlowerScaleToOne()
        {
            foreach (SpriteRenderer spriteRenderer in flowers.GetComponentsInChildren<SpriteRenderer>())
            {
                spriteRenderer.transform.localScale = Vector3.one;

            }
        }

        public void SetFlowerMaterial(Material mat)
        {
            foreach (SpriteRenderer spriteRenderer in flowers.GetComponentsInChildren<SpriteRenderer>())
            {
                spriteRenderer.material = mat;
            }
        }

        void Dying()
        {
            foreach (SpriteRenderer spriteRenderer in state.GetComponentsInChildren<SpriteRenderer>())
            {
                // Toggling instead of setting makes the enabled and disabled children of state
                // swap their visibility.
                spriteRenderer.enabled = !spriteRenderer.enabled;
            }
            if (flowers)
            {
                foreach (SpriteRenderer spriteRenderer in flowers.GetComponentsInChildren<SpriteRenderer>())
                {
                    spriteRenderer.enabled = false;
                }
            }

            if (isBush)
            {
                foreach (SpriteRenderer spriteRenderer in cutState.GetComponentsInChildren<SpriteRenderer>())
                {
                    spriteRenderer.enabled = false;
                }
            }

            if (destroyClickable)
            {
                // Turning on the collider makes the clickable able to receive the click that
                // removes the plant.
                destroyClickable.GetComponent<BoxCollider2D>().enabled = true;
            }
            isDead = true;

        }

        public void Cut()
        {
            if (!isDead)
            {
                foreach (SpriteRenderer spriteRenderer in state.GetComponentsInChildren<SpriteRenderer>())
                {
                    spriteRenderer.enabled = false;
                }
                // The integer Random.Range excludes its upper bound, so the result is a valid
                // child index from 0 to childCount - 1.
                int randNum = Random.Range(0, cutState.childCount);

                cutState.GetChild(randNum).GetComponent<SpriteRenderer>().enabled = true;
                hasBeenCut = true;
            }
        }

    }
}
