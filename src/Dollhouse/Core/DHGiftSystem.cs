/*
 * Runs the gift-choice screen. ShowGiftScreen asks the gifts manager for a seeded set of random
 * gifts, hides the other interfaces and the bottom menu, and starts ShowBubbles, which spawns one
 * bubble button per gift and grows each bubble to full size. Every bubble press goes through
 * PressedButton, which counts presses per gift in spawnedObjects. The first press reveals the gift
 * as a draggable object at the bubble. The second press hands the gift to DHGiftItem.AllocateGift,
 * puts the other gifts back under their parents, takes the heart cost and saves. The screen is
 * hidden by giving the root a zero scale and shown by giving it a scale of one, alongside
 * isVisible, and a save request resets it the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Dollhouse.Core
{
    /// <summary>
    /// This script handles all the process of asiging a reward to the player 
    /// </summary>
    public class DHGiftSystem : MonoSingleton<DHGiftSystem>
    {
        /// <summary>
        /// True from the start of ShowBubbles until a gift is chosen or OnBeforeSave resets the
        /// screen.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
        }
        /// <summary>
        /// Called before the 1st gameframe
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            // Paired with the removal in OnDestroy, so a save that happens while bubbles are up
            // puts spawned gifts back under their parents and hides them first.
            DHSharing.Instance.onBeforeSave += OnBeforeSave;
            // A zero scale is how the screen stays hidden; ShowGiftScreen sets it to one.
            transform.localScale = Vector3.zero;
            // Seed handed to GetRandomGifts on every opening; it only changes here and in
            // PressedButton's loop over the unchosen bubbles.
            seed = UnityEngine.Random.Range(1, 9999);
        }
        /// <summary>
        /// When this script destroyed
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            DHSharing.Instance.onBeforeSave -= OnBeforeSave;
        }

        /// <summary>
        /// Puts every spawned gift back under the parent recorded in ShowBubbles and deactivates
        /// it, then hides the screen and empties the list. The bubble objects in elements stay
        /// alive here; ShowBubbles destroys them on the next opening.
        /// </summary>
        private void OnBeforeSave()
        {
            for (int i = 0; i < spawnedObjects.Count; i++)
            {
                var pair = spawnedObjects[i];
                // Value.Value is the original parent; a revealed gift was detached by
                // FreeTransform, so this reattaches it.
                pair.Key.transform.SetParent(spawnedObjects[i].Value.Value);
                spawnedObjects[i].Key.SetActive(false);
            }

            transform.localScale = Vector3.zero;
            spawnedObjects.Clear();
            isVisible = false;
        }

        /// <summary>
        /// Shows the gift screen
        /// </summary>
        /// <param name="itemsCount">Number of posibles gifts to be shown</param>
        /// <returns></returns>
        public bool ShowGiftScreen(int itemsCount = 3)
        {
            // Drop all the held objects
            ManagerSingleton<DHCameraManager>.Instance.DropAllObjects();

            List<GameObject> list = new List<GameObject>(ManagerSingleton<DHGiftsManager>.Instance.GetRandomGifts(itemsCount, seed));
            // No available gift means nothing is hidden or shown, and the caller gets false.
            if (list.Count == 0)
            {
                return false;
            }

            // Interfaces without a Canvas, or whose canvas is not in ScreenSpaceCamera mode, are
            // deactivated; camera-space ones stay active, and the next loop disables every
            // interface. PressedButton undoes both after a choice.
            foreach (DHUserInterface ui in DHUserInterface.interfaces)
            {
                Canvas c = ui.GetComponent<Canvas>();
                if (c == null || c.renderMode != RenderMode.ScreenSpaceCamera)
                    ui.gameObject.SetActive(false);
            }

            foreach (DHUserInterface ui in DHUserInterface.interfaces)
            {
                ui.enabled = false;
            }

            MonoSingleton<BottomMenu>.Instance.HideMenu(true);

            transform.localScale = Vector3.one;

            // Returns true at once; the bubbles appear over the following frames.
            StartCoroutine(ShowBubbles(list));
            return true;
        }

        /// <summary>
        /// Once a button has been pressed
        /// </summary>
        /// <param name="button"></param>
        /// <param name="buttonIndex"></param>
        private void PressedButton(DHInterfaceButton button, int buttonIndex)
        {
            // KeyValuePair is immutable, so the press count is raised by replacing the whole entry
            // while keeping the same gift and parent. Example: the first press goes from 0 to 1
            // and reveals the gift, the second goes from 1 to 2 and chooses it.
            spawnedObjects[buttonIndex] = new KeyValuePair<GameObject, KeyValuePair<int, Transform>>(spawnedObjects[buttonIndex].Key, new KeyValuePair<int, Transform>(spawnedObjects[buttonIndex].Value.Key + 1, spawnedObjects[buttonIndex].Value.Value));
            // Second press on this bubble: this gift is chosen and every other gift is dismissed.
            if (spawnedObjects[buttonIndex].Value.Key == 2)
            {
                for (int i = 0; i < spawnedObjects.Count; i++)
                {
                    if (i == buttonIndex)
                    {
                        continue;
                    }
                    // Unchosen gifts may have been revealed onto the draggable layer by a first
                    // press, so they are returned to the interactive layer before being hidden.
                    foreach (SpriteRenderer spriteRenderer in spawnedObjects[i].Key.GetComponentsInChildren<SpriteRenderer>(true))
                    {
                        spriteRenderer.sortingLayerName = "S_INTERACTIVE";
                    }
                    spawnedObjects[i].Key.transform.SetParent(spawnedObjects[i].Value.Value);
                    spawnedObjects[i].Key.SetActive(false);
                    DHConstantSpawner spawner = spawnedObjects[i].Key.GetComponent<DHConstantSpawner>();
                    if (spawner != null)
                    {
                        spawner.layer = SpriteLayer.S_INTERACTIVE;
                    }
                    seed = UnityEngine.Random.Range(1, 9999);
                }
                // AllocateGift gets the gift's original parent to settle it back into the scene,
                // and the pointer id so a Draggable gift can follow the pressing finger.
                DHGiftItem giftItem = spawnedObjects[buttonIndex].Key.GetComponent<DHGiftItem>();
                giftItem.AllocateGift(button.PointerId, spawnedObjects[buttonIndex].Value.Value);
                transform.localScale = Vector3.zero;
                spawnedObjects.Clear();
                isVisible = false;
                // The hearts cost of a gift is taken and saved right after the choice.
                ManagerSingleton<DHSaveManager>.Instance.commonData.Hearts -= DHHeartsUI.heartsRequiredForGift;
                ManagerSingleton<DHSaveManager>.Instance.Save();
                foreach (DHUserInterface userInterface in DHUserInterface.interfaces)
                {
                    userInterface.enabled = true;
                }
                button.pointerUp.RemoveListener(delegate ()
                {
                    ManagerSingleton<DHSoundManager>.Instance.PlayGiftSound("Reveal" + buttonIndex);
                });
                button.pointerUp.AddListener(delegate ()
                {
                    ManagerSingleton<DHSoundManager>.Instance.PlayGiftSound("SelectPrize");
                });
                // Reactivates the interfaces hidden in ShowGiftScreen with the same canvas test,
                // so camera-space interfaces, which were never deactivated, are left as they are.
                foreach (DHUserInterface userInterface in DHUserInterface.interfaces)
                {
                    Canvas canvas = userInterface.GetComponent<Canvas>();
                    if (canvas == null || canvas.renderMode != RenderMode.ScreenSpaceCamera)
                    {
                        userInterface.gameObject.SetActive(true);
                    }
                }
                return;
            }
            else
            {
                // First press: the gift is shown at the bubble, detached from its parent, with
                // kinematic physics so it does not fall, and on the draggable sorting layer so it
                // draws above the scene.
                GameObject key = spawnedObjects[buttonIndex].Key;
                key.SetActive(true);
                DHUtilities.FreeTransform(key.transform);
                // The bubble's RectTransform world position places the gift where the bubble sits.
                key.transform.position = button.GetComponent<RectTransform>().position;
                DHDraggableObject draggable = key.GetComponent<DHDraggableObject>();
                if (draggable != null)
                {
                    draggable.Physics.Kinematic = true;
                }
                DHConstantSpawner spawner = key.GetComponent<DHConstantSpawner>();
                if (spawner != null)
                {
                    spawner.layer = SpriteLayer.S_DRAGGABLE;
                }
                foreach (SpriteRenderer spriteRenderer in key.GetComponentsInChildren<SpriteRenderer>(true))
                {
                    spriteRenderer.sortingLayerName = SpriteLayer.S_DRAGGABLE.ToString();
                }
                UnityEngine.Rendering.SortingGroup group = key.GetComponent<UnityEngine.Rendering.SortingGroup>();
                if (group)
                {
                    group.sortingLayerName = SpriteLayer.S_DRAGGABLE.ToString();
                }
            }
        }

        /// <summary>
        /// Adds a listener to a button which calls the PressedButton function once pressed
        /// </summary>
        /// <param name="button"></param>
        /// <param name="buttonIndex"></param>
        private void AddButonListener(DHInterfaceButton button, int buttonIndex)
        {
            // Each bubble gets two pointerDown listeners: the press handler first, then a sound
            // named by the bubble index, for example "Reveal0" for the first bubble.
            button.pointerDown.AddListener(delegate ()
            {
                PressedButton(button, buttonIndex);
            });
            button.pointerDown.AddListener(delegate ()
            {
                ManagerSingleton<DHSoundManager>.Instance.PlayGiftSound("Reveal" + buttonIndex);
            });
        }
        /// <summary>
        /// This functions handles the visualization of the posible rewards in bubble format.
        /// The system is given a list of gift items available to earn
        /// </summary>
        /// <param name="gifts"></param>
        /// <returns></returns>
        private IEnumerator ShowBubbles(List<GameObject> gifts)
        {
            // Bubbles left from the previous opening are destroyed here rather than when the
            // screen closes.
            if (elements != null)
            {
                foreach (LayoutElement layoutElement in elements)
                {
                    Destroy(layoutElement.gameObject);
                }
            }
            elements = null;
            isVisible = true;
            foreach (GameObject go in gifts)
            {
                // Each gift starts with a press count of 0 and remembers its current parent so it
                // can be restored later.
                spawnedObjects.Add(new KeyValuePair<GameObject, KeyValuePair<int, Transform>>(go, new KeyValuePair<int, Transform>(0, go.transform.parent)));
            }
            elements = new LayoutElement[this.spawnedObjects.Count];
            int v;
            for (v = 0; v < spawnedObjects.Count; v++)
            {
                GameObject go = GameObject.Instantiate(UIGiftPrefab);
                go.transform.SetParent(this.transform);
                elements[v] = go.GetComponent<LayoutElement>();
                // Bubbles start at zero preferred size so the loop below can grow them.
                elements[v].preferredWidth = 0;
                elements[v].preferredHeight = 0;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                // v is passed by value, so each listener captures its own index rather than the
                // shared loop variable.
                this.AddButonListener(go.GetComponent<DHInterfaceButton>(), v);
            }
            float progress = 0f;
            // Bubbles grow linearly from 0 to sizeUI. With a scaleSpeed of 4, progress reaches 1
            // after about a quarter second, roughly 15 frames at 60 fps. Mathf.Lerp clamps, so the
            // overshoot on the last frame still gives exactly sizeUI.
            while (progress < 1f)
            {
                progress += scaleSpeed * Time.deltaTime;
                for (int i = 0; i < spawnedObjects.Count; i++)
                {
                    float size = Mathf.Lerp(0f, sizeUI, progress);
                    elements[i].preferredWidth = size;
                    elements[i].preferredHeight = size;
                }
                yield return null;
            }
            yield break;
        }
        /// <summary>
        /// This is the size of the prefb bubble
        /// </summary>
        public int sizeUI = 200;
        /// <summary>
        /// Speed of the opening animation
        /// </summary>
        public float scaleSpeed = 4f;
        private bool isVisible = false;
        /// <summary>
        /// Used when we have to add randomness
        /// </summary>
        private int seed;
        /// <summary>
        /// Prefab used for the UI
        /// </summary>
        public GameObject UIGiftPrefab;
        /// <summary>
        /// Collection of bubles in the scene, the values are the current level of interaction of the bubble and the originalParent of the bubbles if we move them
        /// </summary>
        private List<KeyValuePair<GameObject, KeyValuePair<int, Transform>>> spawnedObjects = new List<KeyValuePair<GameObject, KeyValuePair<int, Transform>>>();
        /// <summary>
        /// Layout elements of the current bubbles, indexed like spawnedObjects; their preferred
        /// size drives the grow animation.
        /// </summary>
        private LayoutElement[] elements;
    }
}
