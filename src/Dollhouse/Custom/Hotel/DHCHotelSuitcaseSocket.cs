/*
 * Accepts only draggables that carry a DHCSuitcase. On receive, the suitcase is reset to its base
 * look and then opened; on removal, it is reset to its base look, both through the suitcase's own
 * methods.
 */
using UnityEngine;
using Dollhouse.Core;
namespace Dollhouse.Custom.Hotel
{
	public class DHCHotelSuitcaseSocket : DHMonoBehaviour
	{
		DHSocket socket;
		void Start()
		{
			socket = GetComponent<DHSocket>();
			socket.draggableIgnoreInterogations += IgnoreDraggable;
			socket.OnReceivedObject += HandleRecieve;
			socket.OnRemovedObject += HandleRemove;
		}
		void OnDestroy()
		{
			if (socket != null) {
				socket.draggableIgnoreInterogations -= IgnoreDraggable;
				socket.OnReceivedObject -= HandleRecieve;
				socket.OnRemovedObject -= HandleRemove;
			}
		}
		void HandleRecieve(object sender, DHDraggableObject dho)
		{
			DHCSuitcase dhs = null;

			if ((dhs = dho.GetComponent<DHCSuitcase>()) != null) {
				// ChangeSuitcase with its default argument shows the base view; OpenSuitcase then
				// switches to the open view and shows the current cloth.
				dhs.ChangeSuitcase();
				dhs.OpenSuitcase();

			}
		}
		void HandleRemove(object sender, DHDraggableObject dho)
		{
			DHCSuitcase dhs = null;
			if ((dhs = dho.GetComponent<DHCSuitcase>()) != null) {
				dhs.ChangeSuitcase();

			}
		}


		bool IgnoreDraggable(DHDraggableObject dho, Vector2 pos)
		{
			DHCSuitcase dhs = null;

			if ((dhs = dho.GetComponent<DHCSuitcase>()) != null) {
				return false;
			}
			return true;
		}
	}
}
