/*
 * A button bound to one character body type and gender that drives the bottom menu for that
 * character's group string. A click opens the menu on that group, hides the menu when that group
 * is already active, or swaps to it otherwise. On each room change the button shows itself only
 * while the menu data contains a key equal to that group string.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dollhouse.Core
{
    [FastSerializer.IgnoreFastSerialize]
    public class DHSelectCharacterButton : MonoBehaviour, IPointerClickHandler
    {
        public CharacterBodyType characterType;
        public CharacterGender characterGender;

        /// <summary>
        /// Scans the menu data keys for an exact match with this button's group string, returning
        /// false when the data is empty.
        /// </summary>
        bool Exists()
        {
            var dict = MonoSingleton<BottomMenu>.Instance.GetMenuData();
            string target = DHECharacterController.GetGroupString(characterType, characterGender);
            foreach (var pair in dict)
            {
                if (pair.Key == target) return true;
            }
            return false;
        }

        private void Start()
        {
            ManagerSingleton<DHCameraManager>.Instance.onRoomChanged += RoomChanged;
        }

        private void RoomChanged(DHGeneralGameManager.RoomInformations Info)
        {
            bool exists = Exists();
            // SetActive is called only when the visibility must change.
            if (exists != gameObject.activeSelf)
            {
                gameObject.SetActive(exists);
            }
        }

        private void OnDestroy()
        {
            ManagerSingleton<DHCameraManager>.Instance.onRoomChanged -= RoomChanged;
        }
        /// <summary>
        /// The click sound plays on every click, before the menu state decides which branch runs.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            ManagerSingleton<DHSoundManager>.Instance.PlayGiftSound("ButtonClick");
            if (!MonoSingleton<BottomMenu>.Instance.IsVisible)
            {
                MonoSingleton<BottomMenu>.Instance.SetActiveMenuGroup(DHECharacterController.GetGroupString(characterType, characterGender));
                MonoSingleton<BottomMenu>.Instance.ShowMenu();
            }
            else if (MonoSingleton<BottomMenu>.Instance.GetActiveGroup() == DHECharacterController.GetGroupString(characterType, characterGender))
            {
                MonoSingleton<BottomMenu>.Instance.HideMenu();
            }
            else
            {
                MonoSingleton<BottomMenu>.Instance.SwapGroups(DHECharacterController.GetGroupString(characterType, characterGender));
            }
        }
    }

}
