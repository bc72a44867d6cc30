/*
 * Shows an emotion picker next to a character and applies the chosen facial expression. Every
 * instance is kept in a shared static list so that only one picker can be open at a time. Opening
 * renders one snapshot of the character's head per emotion slot, pops the slots in and schedules
 * an automatic close. A tap near a slot while the picker is open applies that emotion and closes
 * the picker at once. UpdateFace swaps the face sprites and matching eyebrows and tears.
 * Personality places the face parts from fixed defaults plus per-character offsets.
 */
#pragma warning disable 0168, 0219

using System.Collections;
using System.Collections.Generic;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
	public class DHEEmotions : DHInteractive
	{
        /// <summary>
        /// Every live instance adds itself in Awake and removes itself in OnDestroy. HandleBegin
        /// scans this list to refuse opening while another picker is active.
        /// </summary>
        public static List<DHEEmotions> emotions = new List<DHEEmotions>();

        [System.Serializable]
        public class EmotionsObjects
        {
            public GameObject objectUI;

            /// <summary>
            /// One slot per choosable emotion. Slot i shows a snapshot of datas[i], and each slot's
            /// first child is the point that taps are measured against.
            /// </summary>
            public Transform[] postitions;
        }

        [System.Serializable]
        public class EmotionData
        {
            public Sprite exterior;
            public Sprite interior;

            /// <summary>
            /// Optional sound played when this emotion is picked.
            /// </summary>
            public AudioClip clip;
        }

        [Header("Window")]
        public EmotionsObjects emotionsObjects;

        public BoxCollider2D spriteCollider;

        [Header("Audio")]
        public AudioClip selectClip;
        public AudioClip showUIClip;

        public SpriteRenderer eyebrowsRenderer;
        public SpriteRenderer cry;
        public SpriteRenderer noseRenderer;

        public SpriteRenderer exterior;
        public SpriteRenderer interior;

        [Header("SpriteRenderers")]
        [SerializeField]
        string eyes = "OnCharacterController";
        public string eyebrowsSpriteSetID;
        public string mouthSpriteSetID;


        [Header("Sprites")]
        public Sprite angryEyebrow;
        public Sprite normalEyebrow;
        public Sprite sadEyebrow;

        [Header("Personality")]
        //mecanique de personnalité
        [Range(-0.1f, 0.1f)]
        public float offsetMouth;
        [Range(-0.1f, 0.1f)]
        public float offsetEyes;
        [Range(-0.1f, 0.1f)]
        public float offsetTears;
        [Range(-0.1f, 0.1f)]
        public float offsetEyebrows;
        [Range(-0.1f, 0.1f)]
        public float offsetNose;

        const float defaultEyes1 = 0.4f;

        const float defaultEyebrows = 0.45f;

        const float defaultNose = 0.2f;

        [Header("Emotions")]
        public List<EmotionData> datas;
        /// <summary>
        /// Seconds an opened picker waits before closing itself when nothing is chosen.
        /// </summary>
        public float timeToDesactivate = 3f;
        bool isActive;
        public bool IsActive
        {
            get { return isActive; }
            // Set to true when opening starts, and back to false at the start of the closing
            // animation, not at its end.
            private set { isActive = value; }
        }
        /// <summary>
        /// True while the open or close animation runs. A non-forced open is refused during this
        /// time, and pointer-stay does not start a close.
        /// </summary>
        bool animating = false;
        DHECharacterController character;

        SpriteRenderer bgSpriteRenderer;

        /// <summary>
        /// Index into datas of the face currently shown. -1 means it is not yet known, and
        /// UpdateFace falls back to 2 for any out-of-range value.
        /// </summary>
        int lastEmotion = -1;

        /// <summary>
        /// Time.time before which HandleBegin ignores calls, giving a 0.6 s gap between accepted
        /// calls.
        /// </summary>
        float cooldown;

        public Sprite maskSprite;

        bool Initialized;

        /// <summary>
        /// Snapshot objects built on open. The close destroys them along with their runtime-created
        /// textures and sprites.
        /// </summary>
        List<GameObject> faceCopy = new List<GameObject>();

        protected override void Awake()
        {
            base.Awake();
            emotions.Add(this);
            // Double-click and a hold without movement on the character open the picker. A
            // pointer-down on the character closes an open picker immediately.
            this.FillFromParent(ref character);
            if (character != null)
            {
                character.OnPointerDownEvent += HandleCharacterMouseDown;
                character.OnDoubleClickEvent += HandleBegin;
                character.OnHoldNotMovedEvent += HandleBegin;
                character.OnStateChanged += HandleCharacterStatehanged;
            }

            if (emotionsObjects != null && emotionsObjects.objectUI != null)
            {
                emotionsObjects.objectUI.SetActive(false);
            }
        }

        void HandleCharacterStatehanged(CharState state)
        {
            if (state == CharState.Sleeping)
            {
                // A sleeping character is switched to emotion index 2.
                UpdateFace(2);
            }
        }

        void Start()
        {
            ManagerSingleton<DHCameraManager>.Instance.onPointerStay += HandleOnPointerStay;
            int charFacesCount = datas.Count;

            // Recovers the current emotion by matching the interior sprite against datas. If
            // nothing matches, lastEmotion stays at -1.
            for (int i = 0; i < datas.Count; i++)
            {
                if (interior.sprite == datas[i].interior)
                {
                    lastEmotion = i;
                    break;
                }
            }
        }

        public void HandleBeginForced()
        {
            HandleBegin(this, true);
        }
        public void HandleBegin()
        {
            HandleBegin(this);
        }

        public void HandleBegin(object sender)
        {
            HandleBegin(sender, false);
        }

        /// <summary>
        /// The overloads without a position pass Vector2.zero, so their taps are measured from the
        /// world origin.
        /// </summary>
        public void HandleBegin(object sender, bool forceShow = false)
        {
            HandleBegin(sender, forceShow, Vector2.zero);
        }

        public void HandleBegin(object sender, bool forceShow, Vector2 position)
        {
            // Does nothing while the character sits in the left or right sleep-area socket.
            if (character.GetObject<DHDraggableObject>().HaveASocketParent())
            {
                if (character.GetObject<DHDraggableObject>().CurrentSocketParent.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharSleepAreaLeft)
                    || character.GetObject<DHDraggableObject>().CurrentSocketParent.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharSleepAreaRight))
                {
                    return;
                }
            }

            // One-time setup on the first call. It applies the Custom/Emotions shader material,
            // hides the picker with all scales at zero, clamps lastEmotion, and applies the
            // current face and personality offsets.
            if (!Initialized)
            {
                SpriteRenderer renderer = transform.GetComponentInChildren<SpriteRenderer>(true);
                renderer.material = new Material(Shader.Find("Custom/Emotions"));
                renderer.material.renderQueue = 40000;
                transform.localScale = Vector3.one;

                emotionsObjects.objectUI.SetActive(false);
                spriteCollider.enabled = false;

                bgSpriteRenderer = GetComponentInChildren<SpriteRenderer>(true);
                emotionsObjects.objectUI.transform.localScale = Vector3.zero;
                for (int i = 0; i < emotionsObjects.postitions.Length; i++)
                {
                    emotionsObjects.postitions[i].localScale = Vector3.zero;
                }

                if (lastEmotion < 0)
                {
                    lastEmotion = 2;
                }
                else if (lastEmotion >= datas.Count)
                {
                    lastEmotion = datas.Count;
                }

                UpdateFace(-1);
                Personality();
                Initialized = true;
            }

            // The cooldown check comes before the other-instance check, and the cooldown is reset
            // afterwards. A call refused by a later check still starts a new 0.6 s wait.
            if (cooldown > Time.time)
            {
                return;
            }

            foreach (DHEEmotions emotion in emotions)
            {
                if (emotion == this)
                {
                    continue;
                }

                if (emotion.IsActive)
                {
                    return;
                }
            }

            cooldown = Time.time + 0.6f;

            // A forced call skips the animating, sleeping and menu checks but still respects the
            // sleep socket, the cooldown and the other open pickers.
            if (!forceShow)
            {
                if (animating || character.charState == CharState.Sleeping)
                {
                    return;
                }

                if (character.IsInMenu() || character.IsReadyToGoInMenu())
                {
                    return;
                }
            }

            if (!IsActive)
            {
                IsActive = true;

                // Stops any pending close from an earlier opening before starting the open
                // animation and the timed close.
                StopAllCoroutines();
                StartCoroutine(ActivateEmotionsUI());
                StartCoroutine(DesactivateEmotionsUI());

            }
            else
            {
                // While the picker is open, a call is a tap. It applies the nearest slot, plays
                // the emotion and select sounds, and closes without waiting. A tap farther than 1
                // unit from every slot is ignored.
                int closestValue = GetClosestToClick(position);

                if (closestValue != -1)
                {
                    UpdateFace(closestValue);

                    if (datas[closestValue].clip != null)
                    {
                        ManagerSingleton<DHSoundManager>.Instance.Play(datas[closestValue].clip);
                    }
                    if (selectClip != null)
                    {
                        ManagerSingleton<DHSoundManager>.Instance.Play(selectClip);

                    }
                    StartCoroutine(DesactivateEmotionsUI(true));
                }
            }
        }

        public void UpdateFace(int index = -1)
        {
            // Passing -1 reapplies the last emotion, and an out-of-range value is reset to 2
            // first.
            if (index == -1)
            {
                if (lastEmotion < 0 || lastEmotion >= datas.Count)
                {
                    lastEmotion = 2;
                }
                index = lastEmotion;
            }

            interior.sprite = datas[index].interior;
            exterior.sprite = datas[index].exterior;

            if (character == null)
            {
                character = GetComponentInParent<DHECharacterController>();
            }
            // The eyes and eyebrows follow substrings of the interior sprite's name. "laugh"
            // switches to laughing eyes, "sad" gives sad eyebrows and shows tears, and "angry"
            // gives angry eyebrows. Every other name gets normal eyebrows and no tears.
            character.visualData.LaughingEyes(interior.sprite.name.Contains("laugh"));
            if (interior.sprite.name.Contains("sad"))
            {
                eyebrowsRenderer.sprite = sadEyebrow;
                cry.enabled = true;
            }
            else
            {
                if (interior.sprite.name.Contains("angry"))
                {
                    eyebrowsRenderer.sprite = angryEyebrow;
                }
                else
                {
                    eyebrowsRenderer.sprite = normalEyebrow;
                }
                cry.enabled = false;
            }

            lastEmotion = index;
        }

        public void Personality()
        {
            if (character == null)
            {
                character = GetComponentInParent<DHECharacterController>();
            }
            //sourcils
            eyebrowsRenderer.transform.localPosition = PersonalityShifter(eyebrowsRenderer.transform.localPosition, defaultEyebrows, offsetEyebrows);
            //nez
            noseRenderer.transform.localPosition = PersonalityShifter(noseRenderer.transform.localPosition, defaultNose, offsetNose);

            // Places the tears in world space, offsetTears units above the open-eyes renderer.
            cry.transform.position = character.visualData.eyesOpenRenderer.transform.position + (Vector3.up * offsetTears);
        }

        /// <summary>
        /// Ignores the incoming x and y and keeps only z. For example, an eyebrow default of 0.45
        /// with an offset of 0.05 gives local position (0, 0.5, z).
        /// </summary>
        public Vector3 PersonalityShifter(Vector3 pos, float defalutValue, float offsetValue)
        {
            pos.x = 0;
            pos.y = defalutValue + offsetValue;
            return pos;
        }

        public float GetEyesDefaultPosition()
        {
            return defaultEyes1;
        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            HandleBegin(this, false, position);
        }

        private int GetClosestToClick(Vector2 position)
        {
            // Starts from 1 so that only slots strictly closer than 1 world unit can win. A tap
            // 1.2 units from every slot returns -1.
            int closetValue = -1; float closest = 1f;
            for (int i = 0; i < emotionsObjects.postitions.Length; i++)
            {
                float distance = Vector2.Distance(position, emotionsObjects.postitions[i].GetChild(0).position);
                if (distance < closest)
                {
                    closest = distance;
                    closetValue = i;
                }
            }
            return closetValue;
        }

        private void HandleCharacterMouseDown(object sender)
        {
            if (IsActive)
            {
                StopAllCoroutines();
                // The close is started by name without waiting, after any running open or timed
                // close has been stopped.
                StartCoroutine("DesactivateEmotionsUI", true);
            }
        }

        private void HandleOnPointerStay(Vector2 screenPos)
        {
            // Unity's overloaded equality reports a destroyed component as null, so an event
            // raised after destruction does nothing here.
            if (this == null)
            {
                return;
            }

            // Pointer-stay on the camera closes an open picker at once, but never during an
            // animation.
            if (IsActive && !animating)
            {
                StartCoroutine(DesactivateEmotionsUI(true));
            }
        }

        private void Update()
        {
            if (IsActive)
            {
                // Runs every frame while the picker is open, to keep it drawn on top and inside
                // the camera view.
                SetUpSpriteRenderers();

                // The collider follows the picker's local position, so its bounds match the
                // visible picker before clamping.
                spriteCollider.offset = new Vector2(emotionsObjects.objectUI.transform.localPosition.x, emotionsObjects.objectUI.transform.localPosition.y);

                #region camera bound limitation

                Vector3 maxBound = MonoSingleton<DHGameManager>.Instance.gameCamera.ViewportToWorldPoint(new Vector3(0.5f, 1f));
                Vector3 min = MonoSingleton<DHGameManager>.Instance.gameCamera.ViewportToWorldPoint(new Vector3(0.5f, 0f));
                // If the picker's top is above the view's top, it is moved down by the difference.
                // A top at 5.5 against a view top of 5 moves it by -0.5. The bottom is clamped the
                // same way.
                if (maxBound.y < spriteCollider.bounds.max.y)
                {
                    emotionsObjects.objectUI.transform.Translate(0, maxBound.y - spriteCollider.bounds.max.y, 0);
                }

                if (min.y > spriteCollider.bounds.min.y)
                {
                    emotionsObjects.objectUI.transform.Translate(0, min.y - spriteCollider.bounds.min.y, 0);
                }

                #endregion

                // The collider offset is synced again after the clamp, and the object is pushed to
                // z -31000.
                spriteCollider.offset = new Vector2(emotionsObjects.objectUI.transform.localPosition.x, emotionsObjects.objectUI.transform.localPosition.y);
                transform.position = new Vector3(transform.position.x,
                    transform.position.y,
                    -31000);
            }

        }

        IEnumerator ActivateEmotionsUI()
        {
            animating = true;
            // Waits one frame before building the picker.
            yield return null;

            GetObject<DHClickableObject>().SortingOrder = 12345;

            if (showUIClip != null)
            {
                ManagerSingleton<DHSoundManager>.Instance.Play(showUIClip);
            }

            //stock initial comestics data
            int last = lastEmotion;
            // The wig, hat, glasses and mask are briefly parented under the head so that the
            // snapshots include them. Their original parents are saved and restored after the
            // loop.
            var cosmetics = new Transform[] { character.socketData.wig.transform
                                                , character.socketData.hat.transform
                                                , character.socketData.glasses.transform
                                                , character.socketData.mask.transform};

            var cosmeticsParent = new Transform[cosmetics.Length];
            for (int i = 0; i < cosmetics.Length; i++)
            {
                cosmeticsParent[i] = cosmetics[i].parent;
                cosmetics[i].SetParent(character.visualData.headRenderer.transform);
            }

            //photos in divers expressions
            var posLen = emotionsObjects.postitions.Length;
            // Requires datas to hold at least as many entries as there are slots, because each
            // slot i shows face i before its photo is taken.
            for (int i = 0; i < posLen; i++)
            {
                UpdateFace(i);

                GameObject gO = new GameObject("Mask");
                if (maskSprite != null)
                {
                    SpriteMask mask = gO.AddComponent<SpriteMask>();
                    mask.type = SpriteMask.Type.Sprite;
                    mask.sprite = maskSprite;
                }
                gO.hideFlags = HideFlags.DontSave;
                gO.transform.SetParent(emotionsObjects.postitions[i]);
                // The mask holder is placed one head height below the slot's origin. It gets a
                // SpriteMask only when maskSprite is set.
                gO.transform.localPosition = Vector3.zero + (Vector3.down * character.visualData.headRenderer.bounds.size.y);
                gO.transform.localScale = Vector3.one;

                GameObject photo = new GameObject("#" + emotionsObjects.postitions[i]);

                photo.transform.SetParent(gO.transform);

                photo.transform.localPosition = new Vector3(0, 0, -0.01f);
                photo.transform.localScale = Vector3.one;

                // Renders the head into a 200×200 texture with a clear background. The texture is
                // wrapped in a centred sprite at 100 pixels per unit and freed when the picker
                // closes.
                var emotionMask = DHEPhotograf.TakePhotograf(200, 200, character.visualData.headRenderer.gameObject, Color.clear, false, 1f, 0, -0.43f);
                SpriteRenderer spriteRenderer = photo.AddComponent<SpriteRenderer>();
                spriteRenderer.sprite = Sprite.Create(emotionMask, new Rect(0.0f, 0.0f, emotionMask.width, emotionMask.height), new Vector2(0.5f, 0.5f), 100f);

                photo.transform.localPosition = new Vector3(0, 0, -0.05f);

                faceCopy.Add(gO);
            }

            for (int i = 0; i < cosmetics.Length; i++)
            {
                cosmetics[i].SetParent(cosmeticsParent[i]);
            }

            // Puts back the face that was shown before the snapshots were taken.
            UpdateFace(last);

            int sortingDefault = SortingLayer.NameToID("Default");
            int sortingDraggable = SortingLayer.NameToID("S_DRAGGABLE");

            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>(true);
            // Every child renderer gets order 32000. Objects with a SpriteMask go to the Default
            // layer, and all others go to S_DRAGGABLE.
            foreach (var item in renderers)
            {
                item.sortingOrder = 32000;
                if (item.gameObject.GetComponent<SpriteMask>() == true)
                {
                    item.sortingLayerID = sortingDefault;
                }
                else
                {
                    item.sortingLayerID = sortingDraggable;
                }
            }

            emotionsObjects.objectUI.SetActive(true);
            spriteCollider.enabled = true;

            #region bound limitation pour la position du UI
            Vector3 mid = MonoSingleton<DHGameManager>.Instance.gameCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f));
            Vector3 pos = new Vector3(Mathf.Abs(emotionsObjects.objectUI.transform.localPosition.x), 0, 0);
            // The picker opens on the side toward the screen centre. Past the horizontal middle of
            // the camera it uses negative local x, otherwise positive.
            if (WorldPositionX > mid.x)
            {
                pos = new Vector3(-Mathf.Abs(emotionsObjects.objectUI.transform.localPosition.x), 0, 0);
            }
            emotionsObjects.objectUI.transform.localPosition = pos;
            int ignoreLayer = LayerMask.NameToLayer("L_IGNOREBOUNDS");
            // Every child except this object is moved to the L_IGNOREBOUNDS layer.
            foreach (var t in transform.GetComponentsInChildren<Transform>())
            {

                if (t != transform)
                {
                    t.gameObject.layer = ignoreLayer;
                }
            }
            #endregion

            character.DraggableObject.Physics.UpdateDragCollider(true, true);

            float progress = 0;
            // Each frame lerps from the current scale toward 1.8 by a progress that rises
            // 3×deltaTime, so the picker eases out over about a third of a second.
            while (progress <= 1)
            {
                progress += 3 * Time.deltaTime;

                emotionsObjects.objectUI.transform.localScale = Vector3.Lerp(emotionsObjects.objectUI.transform.localScale, Vector3.one * 1.8f, progress);

                yield return null;
            }

            // Pops each slot in turn from 0 to a scale of 0.48, each over about 1/18 s.
            foreach (Transform t in emotionsObjects.postitions)
            {
                progress = 0;
                while (progress <= 1)
                {
                    progress += 18 * Time.deltaTime;

                    t.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one * 0.48f, progress);

                    yield return null;
                }
            }

            GetObject<DHClickableObject>().SortingOrder = 12345;
            animating = false;
        }

        IEnumerator DesactivateEmotionsUI(bool doNotWait = false)
        {
            if (!doNotWait)
            {
                yield return new WaitForSeconds(timeToDesactivate);
            }

            // Stops if the picker was already closed, for example by a tap while this call was
            // waiting.
            if (!IsActive) { yield break; }


            animating = true;

            // Cleared before shrinking, so another instance may open during this animation.
            IsActive = false;

            character.DraggableObject.Physics.UpdateDragCollider(true, true);
            float i = 1;
            // i falls by 4×deltaTime from 1 to below 0.6, about 0.1 s. Each frame lerps the scale
            // toward zero by 1 - i.
            while (i >= 0.6f)
            {
                i -= 4 * Time.deltaTime;

                emotionsObjects.objectUI.transform.localScale = Vector3.Lerp(emotionsObjects.objectUI.transform.localScale, Vector3.zero, 1 - i);

                yield return null;
            }

            foreach (Transform t in emotionsObjects.postitions)
            {
                t.transform.localScale = Vector3.zero;
            }

            emotionsObjects.objectUI.SetActive(false);
            spriteCollider.enabled = false;

            animating = false;

            // The snapshot textures and sprites were created at runtime, so they are destroyed
            // explicitly along with their holder objects.
            foreach (GameObject o in faceCopy)
            {
                SpriteRenderer photoRenderer = o.GetComponentInChildren<SpriteRenderer>(true);
                if (photoRenderer != null && photoRenderer.sprite != null)
                {
                    Destroy(photoRenderer.sprite.texture);
                    Destroy(photoRenderer.sprite);
                }
                Destroy(o);
            }

            faceCopy.Clear();
        }

        void SetUpSpriteRenderers()
        {
            // Only active children are included. Renderers named "Sprite" get order 32766, and all
            // others get 32767 so they draw above them.
            var renderers = GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                SpriteRenderer renderer = renderers[i];

                renderer.sortingLayerName = SpriteLayer.S_DRAGGABLE.ToString();

                if (renderer.name == "Sprite")
                {
                    renderer.sortingOrder = 32766;
                }
                else
                {
                    renderer.sortingOrder = 32767;
                }
            }
        }
        /// <summary>
        /// Returns a snapshot of emotion index without changing the visible face. It shows that
        /// face with the cosmetics attached, takes the photo, then restores the parents and the
        /// previous face.
        /// </summary>
        public Texture2D GetEmotionTexture(int index)
        {
            if (character == null)
            {
                character = GetComponentInParent<DHECharacterController>();
            }
            int last = lastEmotion;
            UpdateFace(index);
            var cosmetics = new Transform[] { character.socketData.wig.transform
                                                ,character.socketData.hat.transform
                                                ,character.socketData.glasses.transform
                                                ,character.socketData.mask.transform};

            var cosmeticsParent = new Transform[cosmetics.Length];
            for (int i = 0; i < cosmetics.Length; i++)
            {
                cosmeticsParent[i] = cosmetics[i].parent;
                cosmetics[i].SetParent(character.visualData.headRenderer.transform);
            }

            // Uses different capture flags and a scale of 4 compared with the picker snapshots.
            Texture2D emotionMask = DHEPhotograf.TakePhotograf(200, 200, character.visualData.headRenderer.gameObject, Color.clear, true, 4f);

            for (int i = 0; i < cosmetics.Length; i++)
            {
                cosmetics[i].SetParent(cosmeticsParent[i]);
            }

            UpdateFace(last);

            return emotionMask;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Removes the subscriptions and list entry made in Start and Awake, so the static list
            // and camera event keep no destroyed instance.
            ManagerSingleton<DHCameraManager>.Instance.onPointerStay -= HandleOnPointerStay;

           emotions.Remove(this);
        }
    }
}
