using Dollhouse.UI;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Dollhouse.Core
{
    /// <summary>
    /// This script handles when the player picks a gift in the decoration World: it remembers the gift as found and places it based on its type.
    /// </summary>
    [DisallowMultipleComponent]
    public class DHGiftItem : DHMonoBehaviour
    {
        /// <summary>
        /// Defines the behaviour of the gift
        /// </summary>
        public enum GiftType : byte
        {
            /// <summary>
            /// The gift will fly to its start position
            /// </summary>
            FlyToPositon = 0,
            /// <summary>
            /// The player will be able to move the gift
            /// </summary>
            Draggable,
            /// <summary>
            /// Nothing will happend
            /// </summary>
            Nothing,
        }

        /// <summary>
        /// Define what kind of behaviour do we want to happens to the gift
        /// </summary>
        public GiftType type;
        public GameObject particleSystemPrefab;
        /// <summary>
        /// This the necessary info that you need to fill to make the camera go to the gift
        /// </summary>
        public DHGeneralGameManager.RoomInformations RoomTag = new DHGeneralGameManager.RoomInformations();
        [HideInInspector]
        public bool hideGiftOnStart = true;
        [HideInInspector]
        public Vector3 startPositon = Vector3.zero;

        /// <summary>
        /// Called once this initialize
        /// </summary>
        private void Start()
        {
            if (startPositon.x == 0)
            {
                startPositon = transform.position;
            }

            if(PlayerPrefs.HasKey(PREFS_KEY))
            {
                var items = PlayerPrefs.GetString(PREFS_KEY);
                if (items.Contains(GetPrefsId()))
                {
                    Destroy(this);
                    return;
                }
            }
            
            if (hideGiftOnStart)
            {
                var identifier = DHUtilities.GetIdentifier(gameObject);
                if (identifier != null)
                {
                    identifier.Awake();
                }
                hideGiftOnStart = false;
                gameObject.SetActive(false);
            }
        }

        private void BeforeSave()
        {
            DHSharing.Instance.onBeforeSave -= BeforeSave;
            transform.position = startPositon;
            foreach (SpriteRenderer spriteRenderer in gameObject.GetComponentsInChildren<SpriteRenderer>(true))
            {
                spriteRenderer.sortingLayerName = SpriteLayer.S_INTERACTIVE.ToString();
            }

            var group = GetComponent<UnityEngine.Rendering.SortingGroup>();

            if (group)
            {
                group.sortingLayerName = SpriteLayer.S_INTERACTIVE.ToString();
            }

            transform.SetParent(originalParent);
            Destroy(this);
        }
        private string GetPrefsId()
        {
            return "_" + DHUtilities.GetIdentifier(gameObject) + "_";
        }
        private const string PREFS_KEY = "Gifts";
        private Transform originalParent;
        /// <summary>
        /// Activates the gift gameObject and allocates it based on its type
        /// </summary>
        /// <param name="pointerId">PointerId needed for the draggable type</param>
        /// <param name="parent">The trasform used for the gift to be allocated</param>
        public void AllocateGift(int pointerId, Transform parent)
        {
            DHSharing.Instance.onBeforeSave += BeforeSave;
            originalParent = parent;
         
            string prefStr = string.Empty;
            if (PlayerPrefs.HasKey(PREFS_KEY))
            {
                prefStr = PlayerPrefs.GetString(PREFS_KEY);
            }

            prefStr += GetPrefsId();

            PlayerPrefs.SetString(PREFS_KEY, prefStr);
            PlayerPrefs.Save();

            switch (type)
            {
                case GiftType.FlyToPositon:
                    RoomTag = ManagerSingleton<DHGeneralGameManager>.Instance.ReturnReferencedRoom(RoomTag);
                    if (!string.IsNullOrEmpty(RoomTag.RoomName))
                    {
                        Vector3 pos = MonoSingleton<DHGameManager>.Instance.gameCamera.transform.position - transform.position;
                        float relPos = Mathf.InverseLerp(RoomTag.leftLimit, RoomTag.rightLimit, startPositon.x);
                        ManagerSingleton<DHCameraManager>.Instance.GoToRoom(RoomTag, relPos, 0);
                        transform.position = MonoSingleton<DHGameManager>.Instance.gameCamera.transform.position + pos;
                    }

                    DHAnimate gift = gameObject.AddComponent<DHAnimate>();
                    gift.hideFlags = HideFlags.DontSave;
                    WorldPositionZ = startPositon.z;
                    DHDraggableObject draggable = GetComponent<DHDraggableObject>();
                    draggable.Physics.DraggableCollider.enabled = false;
                    gift.PositionAnimate(startPositon, 0.2f, () =>
                    {
                        foreach (SpriteRenderer spriteRenderer in gameObject.GetComponentsInChildren<SpriteRenderer>(true))
                        {
                            spriteRenderer.sortingLayerName = SpriteLayer.S_INTERACTIVE.ToString();
                        }

                        var group = gameObject.GetComponent<UnityEngine.Rendering.SortingGroup>();
                        if (group)
                        {
                            group.sortingLayerName = SpriteLayer.S_INTERACTIVE.ToString();
                        }

                        // Set the previous parent
                        transform.SetParent(parent);
                        if (particleSystemPrefab != null)
                        {
                            var particleSystem = Instantiate(particleSystemPrefab, gameObject.transform.position, Quaternion.identity);
                            var render = particleSystem.GetComponent<Renderer>();
                            render.sortingOrder = short.MaxValue;
                            render.sortingLayerName = SpriteLayer.S_DRAGGABLE.ToString();
                            particleSystem.GetComponent<ParticleSystem>().Play();
                            Destroy(particleSystem,4f);
                        }
                        draggable.Physics.DraggableCollider.enabled = true;
                        DHSharing.Instance.onBeforeSave -= BeforeSave;
                        Destroy(this);
                    });
                    break;
                case GiftType.Draggable:
                    ManagerSingleton<DHCameraManager>.Instance.SetDraggable(pointerId, GetComponent<DHDraggableObject>());
                    DHSharing.Instance.onBeforeSave -= BeforeSave;
                    Destroy(this);
                    break;
                default:
                    DHSharing.Instance.onBeforeSave -= BeforeSave;
                    // Destroy the gift           
                    Destroy(this);
                    break;
            }

            // Once the gift is allocated, then the event callback onGiftAllocated is sent
            if (onGiftAllocated != null)
            {
                onGiftAllocated(gameObject);
            }
        }
        public DHMonoBehaviour.Delegate onGiftAllocated;
    }
}
