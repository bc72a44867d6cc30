using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Core
{
    /// <summary>
    /// The room switcher, clickable, which takes you to another room
    /// and also prepares the camera's limits and all.
    /// </summary>
    public class DHRoomNavigator : DHClickableObject
    {
        /// <summary>
        /// The delay before the camera commences into the room.
        /// </summary>
        public float delay = 0f;

        /// <summary>
        /// A reference to the room tag, which various information is saved
        /// such as the room limits and starting location.
        /// </summary>
        public DHGeneralGameManager.RoomInformations goToRoom;

        /// <summary>
        /// Renderer to use for the arrow sprite.
        /// </summary>
        public SpriteRenderer spriteRenderer;

        /// <summary>
        /// Negative means use navigator, else which is the % from the left to the right.
        /// </summary>
        [Tooltip("Negative menans use navigator else use the value wich reprents the % from left to right")]
        [Range(-0.1f, 1.0f)]
        public float startLocation;

        /// <summary>
        /// If we should keep the relative camera position.
        /// </summary>
        public bool keepRelativeCameraPosition = false;

        /// <summary>
        /// If we should ignore automatic room changes.
        /// </summary>
        public bool ignoreAutomaticRoomChange = false;

        /// <summary>
        /// If we should ignore being triggered by a draggable item passing over this item.
        /// </summary>
        public bool ignoreRoomChangeByDraggable = false;

        /// <summary>
        /// Navigate to last room the player was.
        /// </summary>
        public bool navigateToLastRoom = false; //get last room

        /// <summary>
        /// The arrow sprites.
        /// </summary>
        public List<Sprite> arrowSprites = new List<Sprite>();

        /// <summary>
        /// Invokes the navigator.
        /// </summary>
        public void HandlePointerClick(object sender, Vector2 position)
        {
            if (MonoSingleton<DHGameManager>.Instance.GameStarted)
            {
                this.ChangeRoom();
            }
        }

        /// <summary>
        /// Changes the room.
        /// </summary>
        /// <param name="useDelay">Should we use the preffered delay.</param>
        /// <param name="isCalledByDraggable">Are we calling this from a OnDraggedOver</param>
        public void ChangeRoom(bool useDelay = true, bool isCalledByDraggable = false)
        {
            if(isCalledByDraggable && ignoreRoomChangeByDraggable)
            {
                return;
            }

            GC.Collect();
            Resources.UnloadUnusedAssets();

            if(!navigateToLastRoom
            || string.IsNullOrEmpty(DHSaveManager.Instance.roomInformations.lastRoom)
            || !DHCameraManager.Instance.GoToRoom(DHSaveManager.Instance.roomInformations.lastRoom, DHSaveManager.Instance.roomInformations.lastRoomPosition, 0.0f))
            {
                // Keep the position from the current room to the one we're about to go.
                if (this.keepRelativeCameraPosition)
                {
                    this.startLocation = Mathf.InverseLerp(DHCameraManager.Instance.CurrentRoom.leftLimit, DHCameraManager.Instance.CurrentRoom.rightLimit, DHCameraManager.Instance.CurrentRoom.navigator);
                }

                DHCameraManager.Instance.GoToRoom(this.goToRoom, this.startLocation, !useDelay ? 0f : this.delay);
            }
                        
        }

        private void EnableArrow1()
        {
            this.spriteRenderer.sprite = this.arrowSprites[0];
            Invoke("EnableArrow2", 0.5f);
        }

        private void EnableArrow2()
        {
            this.spriteRenderer.sprite = this.arrowSprites[1];
            Invoke("EnableArrow1", 0.5f);
        }

        private void OnDestroy()
        {
            this.OnPointerDown -= HandlePointerClick;
        }

        // Use this for initialization
        void Start()
        {
            if (this.spriteRenderer == null)
            {
                this.Fill(ref spriteRenderer);
            }

            this.OnPointerDown += HandlePointerClick;

            if (this.spriteRenderer != null)
            {
                EnableArrow1();
            }
        }
    }
}
