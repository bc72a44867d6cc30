/*
 * Opens the bottom menu on its DELETE group when the menu is hidden, or swaps to that group when
 * another group is showing; a click while DELETE is already showing does nothing.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dollhouse.Core
{
    [FastSerializer.IgnoreFastSerialize]
    public class DHDeleteCharacterButton : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!MonoSingleton<BottomMenu>.Instance.IsVisible)
            {
                MonoSingleton<BottomMenu>.Instance.SetActiveMenuGroup("DELETE");
                MonoSingleton<BottomMenu>.Instance.ShowMenu();
            }
            else if ("DELETE" != MonoSingleton<BottomMenu>.Instance.GetActiveGroup())
            {
                MonoSingleton<BottomMenu>.Instance.SwapGroups("DELETE");
            }
        }
    }

}
