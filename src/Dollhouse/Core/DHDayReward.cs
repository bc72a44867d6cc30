/*
 * Shows a seven-day reward window when the camera leaves the start room on a day the save data
 * marks as new, and animates today's slot. When the collect button is pressed it pays out today's
 * hearts or item. The dayBegin and getDay coroutine handles keep the show animation and the payout
 * from running twice. Returning to the start room stops both, hides the window and clears the
 * handles. Visibility is driven by localScale instead of active state, and the scale starts at
 * zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Dollhouse.Core
{
    public class DHDayReward : MonoBehaviour
    {
        [System.Serializable]
        public class DayGift
        {
            public GameObject checkedObject;
            public GameObject coverObject;
            public GameObject prize;
            public Image thisDayImage;
            public Image dayImage;
            public int heartsCount;
            public DHIdentifierHolder item;
        }

        public DayGift[] gifts;
        public Button collectButton;
        public Sprite Day;
        public Sprite Today;
        public GameObject particle;
        public GameObject heart;
        public UnityEvent onShow;
        public UnityEvent onHide;

        private List<KeyValuePair<Image, Sprite>> restoreSprites = new List<KeyValuePair<Image, Sprite>>();
        private int currentDay;
        private Coroutine dayBegin;
        private Coroutine getDay;

        void Start()
        {
            // Paired with the unsubscribe in OnDestroy so the manager stops holding this handler
            // once the component is destroyed.
            ManagerSingleton<DHCameraManager>.Instance.onRoomChanged += this.HandleRoomChanged;
            this.gameObject.transform.localScale = Vector3.zero;
        }

        void OnDestroy()
        {
            ManagerSingleton<DHCameraManager>.Instance.onRoomChanged -= this.HandleRoomChanged;
        }

        void BeginDailyGift()
        {
            if (ManagerSingleton<DHSaveManager>.Instance.dailyGifts.IsNewDay())
            {
                if (this.dayBegin == null && this.getDay == null)
                {
                    this.currentDay = ManagerSingleton<DHSaveManager>.Instance.dailyGifts.currentWeekDay;
                    // Week days index gifts 0 to 6; a day of 7 or more shows nothing.
                    if (this.currentDay < 7)
                        this.dayBegin = StartCoroutine(this.BeginDay());
                }
            }
        }

        IEnumerator BeginDay()
        {
            ManagerSingleton<DHCameraManager>.Instance.DropAllObjects();

            yield return new WaitForSeconds(1);

            // Checked again after the one-second pause because the day may have been collected
            // meanwhile. The handle is cleared so a later room change can retry.
            if (!ManagerSingleton<DHSaveManager>.Instance.dailyGifts.IsNewDay())
            {
                this.dayBegin = null;
                yield break;
            }

            if (this.onShow != null)
                this.onShow.Invoke();

            this.collectButton.interactable = true;

            SelectCurrentDay();

            ManagerSingleton<DHSoundManager>.Instance.PlayGiftSound("DailyWindow");
            float progress = 0.01f;
            while (progress < 1)
            {
                // Progress grows geometrically, multiplying by 1 + 10 × deltaTime each frame. At
                // 60 fps that is about 1.17 per frame, so progress goes from 0.01 to 1 in about 30
                // frames, roughly half a second. Lerping from the current scale with a rising t
                // makes the growth accelerate.
                progress += progress * 2 * (Time.deltaTime * 5);
                this.gameObject.transform.localScale = Vector3.Lerp(this.gameObject.transform.localScale, Vector3.one, progress);
                yield return null;
            }

            progress = 0;

            // The particles play above other sprites at today's slot and are removed after 3
            // seconds.
            GameObject ob = Instantiate(this.particle, this.gifts[this.currentDay].dayImage.transform.position + new Vector3 (0, 0, 0.1f), Quaternion.identity);
            Renderer rend = ob.GetComponent<Renderer>();
            rend.sortingOrder = 32767;
            rend.sortingLayerName = SpriteLayer.S_DRAGGABLE.ToString();
            ob.GetComponent<ParticleSystem>().Play();
            Destroy(ob, 3);
            
            // Moved last among its siblings so the enlarged image draws over the other days.
            this.gifts[this.currentDay].dayImage.transform.SetAsLastSibling();
            while (progress < 1)
            {
                // Each step adds deltaTime plus a fifth of the current progress, clamped at 1. The
                // image scales toward double size while spinning one full turn and ends at 360
                // degrees, the same as its starting angle.
                progress += Time.deltaTime + progress / 5;
                if (progress > 1)
                    progress = 1;
                this.gifts[this.currentDay].dayImage.transform.localScale = Vector3.Lerp(this.gifts[this.currentDay].dayImage.transform.localScale, Vector3.one * 2, progress);
                this.gifts[this.currentDay].dayImage.transform.localRotation = Quaternion.Euler(0, 0, progress * 360);
                yield return null;
            }

            yield return new WaitForSeconds(1.4f);

            ManagerSingleton<DHSoundManager>.Instance.PlayGiftSound("PencilWrite");
            progress = 0;
            // After a 1.4 second hold the image returns to normal size over about 0.2 seconds.
            while (progress < 1)
            {
                progress += Time.deltaTime * 5;
                this.gifts[this.currentDay].dayImage.transform.localScale = Vector3.Lerp(this.gifts[this.currentDay].dayImage.transform.localScale, Vector3.one, progress);
                yield return null;
            }

            this.dayBegin = null;
        }

        public void GetDayReward()
        {
            // Disabling the button and setting getDay together block repeat presses until the
            // payout ends.
            if (this.collectButton.interactable && this.getDay == null)
            {
                ManagerSingleton<DHSoundManager>.Instance.PlayGiftSound("DailyButton");
                this.collectButton.interactable = false;
                this.getDay = StartCoroutine(YGetDay());
            }
        }

        void HandleRoomChanged(DHGeneralGameManager.RoomInformations Info)
        {
            if (!ManagerSingleton<DHGeneralGameManager>.Instance.IsStartRoom(Info))
            {
                this.BeginDailyGift();
            }
            else
            {
                // This can interrupt YGetDay mid-payout; the cDayHearts counter lets the next
                // payout resume after the hearts already given.
                this.StopAllCoroutines();
                this.transform.localScale = Vector3.zero;
                this.getDay = null;
                this.dayBegin = null;
            }
        }

        void SelectCurrentDay()
        {
            // Days 0 through currentDay are uncovered and the days before it are ticked; for
            // example, currentDay 2 uncovers 0, 1 and 2 and ticks 0 and 1. The day >= 7 check
            // stops out-of-range indices.
            for (int day = 0; day <= this.currentDay; day++) 
            {
                if (day >= 7)
                    break;
                this.gifts[day].coverObject.SetActive(false);
                this.gifts[day].prize.SetActive(true);

                if (day < this.currentDay)
                    this.gifts[day].checkedObject.SetActive(true);
            }

            // Sprites swapped on an earlier call are restored first, so only the current day shows
            // the Day and Today sprites. The last day, 6, keeps its own dayImage sprite.
            foreach (KeyValuePair<Image, Sprite> keyValuePair in this.restoreSprites)
            {
                keyValuePair.Key.sprite = keyValuePair.Value;
            }

            this.restoreSprites.Clear();
            if (this.currentDay != 6)
            {
                this.restoreSprites.Add(new KeyValuePair<Image, Sprite>(this.gifts[this.currentDay].dayImage, this.gifts[this.currentDay].dayImage.sprite));
                this.gifts[this.currentDay].dayImage.sprite = this.Day;
            }
            this.restoreSprites.Add(new KeyValuePair<Image, Sprite>(this.gifts[this.currentDay].thisDayImage, this.gifts[this.currentDay].thisDayImage.sprite));
            this.gifts[this.currentDay].thisDayImage.sprite = this.Today;
        }

        IEnumerator YGetDay()
        {
            if (this.gifts[this.currentDay].heartsCount > 0)
            {
                int givenHearts = 0;
                if (PlayerPrefs.HasKey("cDayHearts"))
                    givenHearts = PlayerPrefs.GetInt("cDayHearts");
                
                // Each heart is granted and saved only after its 0.7 second wait, and progress is
                // written to cDayHearts. For example, heartsCount 5 interrupted after two hearts
                // resumes at i = 2 and gives three more. The key is deleted once all hearts are
                // given.
                for (int i = givenHearts; i < this.gifts[this.currentDay].heartsCount; i++)
                {
                    GameObject spawnedHeart = Instantiate(this.heart);
                    spawnedHeart.transform.position = this.gifts[this.currentDay].prize.transform.position;

                    yield return new WaitForSeconds(0.7f);
                    ManagerSingleton<DHSaveManager>.Instance.commonData.Hearts += 1;
                    ManagerSingleton<DHSaveManager>.Instance.Save();
                    PlayerPrefs.SetInt("cDayHearts", i + 1);
                    PlayerPrefs.Save();
                }

                if (PlayerPrefs.HasKey("cDayHearts"))
                {
                    PlayerPrefs.DeleteKey("cDayHearts");
                    PlayerPrefs.Save();
                }
            }
            else if (this.gifts[this.currentDay].item.ID != 0)
            {
                GameObject result = ManagerSingleton<DHPoolManager>.Instance.GetObject(this.gifts[this.currentDay].item.ID);
                if (result != null)
                {
                    result.SetActive(true);
                    DHDayGiftItem dhdayGiftItem = result.GetComponent<DHDayGiftItem>();
                    if (dhdayGiftItem)
                    {
                        dhdayGiftItem.AllocateGift();
                    }
                }
            }

            // The day is marked collected and saved before the close animation, so stopping the
            // coroutine while the window shrinks does not lose the claim.
            ManagerSingleton<DHSaveManager>.Instance.dailyGifts.CollectDay();
            ManagerSingleton<DHSaveManager>.Instance.Save();
            float progress = 0;
            // Closing reuses the accelerating Lerp, toward zero scale. onHide fires and getDay is
            // cleared only after it finishes.
            while (progress <= 1)
            {
                progress += Time.deltaTime * 3;
                this.gameObject.transform.localScale = Vector3.Lerp(this.gameObject.transform.localScale, Vector3.zero, progress);
                yield return null;
            }

            if (this.onHide != null)
                this.onHide.Invoke();

            this.getDay = null;
        }
    }
}
