/*
 * Animates a list of layout elements as a popup that grows and shrinks in place, toggled by clicks
 * on the subscribed button type. Show and Hide each stop the opposite coroutine before starting
 * their own. The show coroutine grows the elements one after another to an overshoot size and then
 * settles them back to buttonsMaxSize. The hide coroutine shrinks them one after another to zero
 * and can deactivate them. isVisible is set when a coroutine starts, so it reports the target
 * state even mid-animation, while animating stays true until the coroutine ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dollhouse.Core
{
    [FastSerializer.IgnoreFastSerialize]
    public class DHButtonListPopup : DHMonoBehaviour
    {
        public AudioClip popSound;

        /// <summary>
        /// Scales how fast progress advances each frame in both coroutines, so higher values finish
        /// sooner.
        /// </summary>
        public float popSpeed = 5f;
        /// <summary>
        /// Final width and height of each shown element, which are kept equal so elements stay
        /// square.
        /// </summary>
        public int buttonsMaxSize = 100;
        /// <summary>
        /// Overshoot factor for the show animation: with the defaults an element first grows toward
        /// 100 * 1.4 = 140, then settles to 100.
        /// </summary>
        [Range(1f, 2f)]
        public float popMultiplier = 1.4f;
        public List<LayoutElement> elements = new List<LayoutElement>();
        bool isVisible = false;
        bool animating = false;
        /// <summary>
        /// When true, hiding deactivates each element once its height reaches zero, and showing
        /// reactivates all elements first.
        /// </summary>
        public bool disableWhenHidden = true;

        public DHInterfaceButton.ButtonType buttonType;

        /// <summary>
        /// Handles of the running coroutines, reset to null when they finish or are stopped; a null
        /// handle is what lets Show or Hide start a new one.
        /// </summary>
        private Coroutine show = null;
        private Coroutine hide = null;

        public bool IsVisible => isVisible;
        public bool Animating => animating;

        void Start()
        {
            ManagerSingleton<DHCameraManager>.Instance.onRoomChanged += Instance_onRoomChanged;
            DHInterfaceButton.SubscribeToClick(buttonType, Clicked);
            // Hide starts a coroutine only while isVisible is true, so with the default field
            // values this starts nothing.
            Hide();
        }

        /// <summary>
        /// Reacts only to entering the start room: it stops any animation and collapses every
        /// element to zero size at once, without deactivating the game objects.
        /// </summary>
        private void Instance_onRoomChanged(DHGeneralGameManager.RoomInformations Info)
        {
            if (ManagerSingleton<DHGeneralGameManager>.Instance.IsStartRoom(Info))
            {
                if (null != show)
                {
                    StopCoroutine(show);
                    show = null;
                }
                if (null != hide)
                {
                    StopCoroutine(hide);
                    hide = null;
                }
                animating = false;
                isVisible = false;

                for (int i = 0; i < elements.Count; i++)
                {
                    elements[i].preferredWidth = 0f;
                    elements[i].preferredHeight = 0f;
                }
            }
        }

        void OnDestroy()
        {
            DHInterfaceButton.UnsubscribeToClick(buttonType, Clicked);
            ManagerSingleton<DHCameraManager>.Instance.onRoomChanged -= Instance_onRoomChanged;
        }


        void OnEnable()//When becomming visible start coroutine
        {
            // Deactivating the object stops its coroutines but leaves animating true, so on
            // re-enable the interrupted direction restarts from the first element, lerping from
            // the current sizes.
            if (Animating)
            {
                if (isVisible)
                {
                    show = StartCoroutine(YShowButtons());
                }
                else
                {
                    hide = StartCoroutine(YHideButtons());
                }
            }
        }
        /// <summary>
        /// isVisible flips when a coroutine starts, so a second click during a show reverses it
        /// into a hide.
        /// </summary>
        public void Clicked(DHInterfaceButton sender)
        {
            if (isVisible)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        public void Show()
        {
            if (null != hide)
            {
                StopCoroutine(hide);
                hide = null;
            }
            // After a stopped hide, isVisible is already false, so the show starts from the partly
            // shrunk sizes.
            if (null == show && !isVisible)
            {
                show = StartCoroutine(YShowButtons());
            }
        }

        /// <summary>
        /// Collapses all elements to zero at once, but only while visible and with no hide running;
        /// it does not deactivate the game objects.
        /// </summary>
        public void HideInstant()
        {
            if (null != show)
            {
                StopCoroutine(show);
                show = null;
            }
            if (null == hide && isVisible)
            {
                animating = false;
                isVisible = false;
                hide = null;

                for(int i = 0; i < elements.Count; i++)
                {
                    elements[i].preferredWidth = 0;
                    elements[i].preferredHeight = 0;
                    if(i < elements.Count - 1)
                    {
                        elements[i + 1].preferredWidth = 0;
                        elements[i + 1].preferredHeight = 0;
                    }
                }
            }
        }

        public void Hide()
        {
            if (null != show)
            {
                StopCoroutine(show);
                show = null;
            }
            if (null == hide && isVisible)
            {
                hide = StartCoroutine(YHideButtons());
            }
        }

        /// <summary>
        /// For each element in turn, progress rises by deltaTime * popSpeed * (1.2 + progress),
        /// which speeds up as it goes: at 60 fps with popSpeed 5, the first step adds 0.1 and the
        /// next about 0.108.
        /// </summary>
        IEnumerator YHideButtons()
        {
            isVisible = false;
            animating = true;
            float progress = 0f;
            for (int i = 0; i < elements.Count; i++)
            {
                var item = elements[i];
                // Elements that are inactive or already at zero width play no sound.
                if (popSound != null && elements[i].gameObject.activeSelf == true && elements[i].preferredWidth != 0)
                {
                    ManagerSingleton<DHSoundManager>.Instance.Play(popSound, 0.3f);
                }

                progress = 0f;
                while (progress < 1f)
                {
                    progress += Time.deltaTime * popSpeed * (1.2f + progress);
                    // Lerping from the current height eases toward zero, and Mathf.Lerp clamps t
                    // at 1, so the final step lands on exactly 0.
                    item.preferredWidth = item.preferredHeight = Mathf.Lerp(item.preferredHeight, 0f, progress);
                    if (i < elements.Count - 1)
                    {
                        // The next element shrinks at a fifth of the rate, which gives a ripple
                        // before its own turn.
                        elements[i + 1].preferredWidth = elements[i + 1].preferredHeight = Mathf.Lerp(elements[i + 1].preferredHeight, 0f, progress / 5f);
                    }

                    if (disableWhenHidden && elements[i].preferredHeight <= 0)
                    {
                        elements[i].gameObject.SetActive(false);
                    }
                    
                    yield return null;
                }
            }

            animating = false;
            hide = null;
        }

        /// <summary>
        /// Grows each element in turn with progress rising by deltaTime * popSpeed * (1 + 2 *
        /// progress), while its neighbours move toward buttonsMaxSize.
        /// </summary>
        IEnumerator YShowButtons()
        {
            isVisible = true;
            animating = true;
            float progress = 0f;
            // Activated up front so that the activeSelf check for the pop sound passes for every
            // element.
            if (disableWhenHidden)
            {
                for (int i = 0; i < elements.Count; i++)
                {
                    elements[i].gameObject.SetActive(true);
                }
            }

            for (int i = 0; i < elements.Count; i++)
            {
                var item = elements[i];
                if (popSound != null && elements[i].gameObject.activeSelf == true)
                {
                    ManagerSingleton<DHSoundManager>.Instance.Play(popSound, 0.6f);
                }

                progress = 0f;
                while (progress <= 1)
                {
                    progress += Time.deltaTime * popSpeed * (1f + progress * 2);
                    // The current element heads for the overshoot size, 140 with the defaults.
                    float value = Mathf.Lerp(item.preferredHeight, buttonsMaxSize * popMultiplier, progress);
                    item.preferredWidth = item.preferredHeight = value;

                    if (i < elements.Count - 1)
                    {
                        // The next element starts growing at a fifth of the rate toward the normal
                        // size.
                        value = Mathf.Lerp(elements[i + 1].preferredHeight, buttonsMaxSize, progress / 5f);
                        elements[i + 1].preferredWidth = elements[i + 1].preferredHeight = value;
                    }
                    if (i > 0)
                    {
                        // The previous element settles from its overshoot back down to
                        // buttonsMaxSize, for example from 140 to 100.
                        value = Mathf.Lerp(elements[i - 1].preferredHeight, buttonsMaxSize, progress);
                        elements[i - 1].preferredWidth = elements[i - 1].preferredHeight = value;
                    }
                    yield return null;
                }
                // The last element has no successor whose loop would settle it, so this extra pass
                // brings it from the overshoot back to buttonsMaxSize.
                if (i == elements.Count - 1)
                {
                    progress = 0f;
                    while (progress < 1f)
                    {
                        progress += Time.deltaTime * popSpeed * (1f + progress * 2);
                        float value = Mathf.Lerp(elements[i].preferredHeight, buttonsMaxSize, progress);
                        elements[i].preferredWidth = elements[i].preferredHeight = value;
                        yield return null;
                    }
                }
            }
            animating = false;
            show = null;
        }
    }

}
