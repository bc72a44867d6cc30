/*
 * Drives a TV from a draggable remote. While the remote is dragged to the left of the TV, the TV
 * switches on and changes channel. Five seconds after the remote is released, the TV switches off.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Hotel
{
	public class DHCRemote : DHMonoBehaviour
	{
		public DHCTv tv;
		DHDraggableObject dho;
		Vector3 pos;
		bool isOn;
		void Start()
		{
			dho = GetComponent<DHDraggableObject>();
			dho.OnPointerUp += HandleOnMouseUp;
			dho.OnPointerDrag += HandleOnMouseDrag;
		}
		void HandleOnMouseDrag(object sender, Vector2 position)
		{
			Vector3 tvPos = tv.transform.position;
			if (tvPos.x > transform.position.x) {
				pos = transform.position;

				CancelInvoke("TurnOffTv");
				if (!isOn) Invoke("TurnOnTv", 1f);
				InvokeRepeating("TurnOnTv", 2f, 5f);
			}
		}
		void HandleOnMouseUp(object sender, Vector2 position)
		{
			CancelInvoke("TurnOnTv");
			Invoke("TurnOffTv", 5f);
		}
		void TurnOnTv()
		{
			// Every pending TurnOnTv, including the repeating one, is cancelled below, so further
			// channel changes need new drag events.
			if (!isOn)
				tv.TurnOnTvSound();
			CancelInvoke("TurnOffTv");
			CancelInvoke("TurnOnTv");
			isOn = true;
			tv.NextChannel();
		}
		void TurnOffTv()
		{
			tv.TurnOffTv();
			tv.TurnOffTvSound();
			isOn = false;
		}
	}
}
