/*
 * An on-screen joystick. While a pointer is held, the knob eases toward it, clamped to radius
 * around the base; after release it eases back to the base. Each frame with a pointer down,
 * dragged gets the knob offset, with strength growing as the square of distance.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dollhouse.Core
{
	[FastSerializer.IgnoreFastSerialize]
	public class DHJoystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public Action<Vector3> dragged;

		public RectTransform joystick;
		private RectTransform rectTransform;
		private Canvas canvas;
		private Vector2 target;

		public float radius = 100;
		/// <summary>
		/// -99 means no pointer is down, -1 is the mouse's pointer id, and other values are touch
		/// finger ids.
		/// </summary>
		private int pointerID = -99;

		private void Awake()
		{
			this.rectTransform = this.GetComponent<RectTransform>();
			this.canvas = this.GetComponentInParent<Canvas>();
		}

		public void Start()
		{
			target = this.joystick.position;
		}

		private void Update()
		{
			this.joystick.position = target;
			// Returns early after release, so dragged is not invoked while no pointer is held.
			if (pointerID == -99) { target = Vector3.Lerp(target, this.rectTransform.position, 6 * Time.deltaTime); return; }
			else if (pointerID == -1)
			{
				Vector2 pos;
				RectTransformUtility.ScreenPointToLocalPointInRectangle(this.canvas.transform as RectTransform, Input.mousePosition, this.canvas.worldCamera, out pos);

				Vector3 dir = this.canvas.transform.TransformPoint(pos) - this.rectTransform.position;
				float mag = dir.magnitude;
				dir.Normalize();
				if(mag > radius)
				{
					mag = radius;
				}
				dir *= mag;
				// Easing at 12 times the frame time makes the knob follow twice as fast as it
				// returns to centre.
				target = Vector3.Lerp(target, this.rectTransform.position + dir, 12 * Time.deltaTime);
				this.joystick.position = target;
			}
			else
			{
				Vector2 inputpos = Vector2.zero; //starts with zero input - so we can track if we receive any input
				foreach (Touch touch in Input.touches)
				{
					if (touch.fingerId == pointerID)
					{
						inputpos = touch.position;
					}
				}
				Vector2 pos;
				if (inputpos == Vector2.zero) inputpos = Input.mousePosition;
				RectTransformUtility.ScreenPointToLocalPointInRectangle(this.canvas.transform as RectTransform, inputpos, this.canvas.worldCamera, out pos);
				{
					Vector3 dir = this.canvas.transform.TransformPoint(pos) - this.rectTransform.position;
					float mag = dir.magnitude;
					dir.Normalize();
					if (mag > radius)
					{
						mag = radius;
					}
					dir *= mag;
					target = Vector3.Lerp(target, this.rectTransform.position + dir, 12 * Time.deltaTime);
					this.joystick.position = target;
				}
			}
			Vector3 distanceDir = this.joystick.position - this.transform.position;
			// The offset is divided by radius and squared, e.g. a knob 50 units out with radius
			// 100 gives 0.5, which becomes a vector of length 0.25.
			float dist = distanceDir.magnitude / radius;
			dist *= dist;

			distanceDir.Normalize();
			distanceDir *= dist;

			if (this.dragged != null) this.dragged(distanceDir);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			pointerID = eventData.pointerId;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			pointerID = -99;
		}
	}
}
