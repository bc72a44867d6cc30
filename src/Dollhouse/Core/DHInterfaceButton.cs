/*
 * A UI button that passes pointer events to its own UnityEvents and to a static table of callbacks
 * keyed by button type. Code can therefore listen to every button of one kind without holding a
 * reference to any of them. The table is created in the first Awake. On room changes the button
 * shows or hides depending on whether the room is the start room.
 */
namespace Dollhouse.Core
{
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.EventSystems;
	using System.Collections.Generic;
	using System;

	[FastSerializer.IgnoreFastSerialize]
	public class DHInterfaceButton : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
	{
		public enum ButtonType : byte
		{
			Home,
			Characters,
			Settings,
			Reset,
			Gift,
			CrossPromo
		}
		public enum HideMoment
		{
			None,
			HideInMain,
			HideInGame
		}

		public delegate void SimpleClick(DHInterfaceButton sender);
		/// <summary>
		/// Shared by all instances and created in the first Awake, so SubscribeToClick and
		/// UnsubscribeToClick need at least one button to have awakened.
		/// </summary>
		private static Dictionary<ButtonType, Action<DHInterfaceButton>> clickEvents;

		public ButtonType buttonType;
		public HideMoment hideMoment = HideMoment.HideInMain;
		public bool hideAtStart = true;
		public AudioClip pressSound;

		public UnityEvent pointerDown = new UnityEvent();
		public UnityEvent pointerUp = new UnityEvent();
		public UnityEvent pointerClick = new UnityEvent();

		private int pointerId = -1;

		public int PointerId
		{
			get { return pointerId; }
		}

		private void Awake()
		{
			if (clickEvents == null)
			{
				clickEvents = new Dictionary<ButtonType, Action<DHInterfaceButton>>();

				ButtonType[] types = (ButtonType[])Enum.GetValues(typeof(ButtonType));
				for (int i = 0; i < types.Length; i++)
				{
					if (clickEvents.ContainsKey(types[i]))
					{
						clickEvents.Remove(types[i]);
						i--;
					}
				}
			}
		}

		private void Start()
		{
			ManagerSingleton<DHCameraManager>.Instance.onRoomChanged += RoomChanged;

			if (hideAtStart)
			{
				// The subscription above happens first, so a button hidden here can still be shown
				// later by RoomChanged.
				this.gameObject.SetActive(false);
			}
		}

		private void RoomChanged(DHGeneralGameManager.RoomInformations info)
		{
			// HideInMain hides the button only in the start room. HideInGame shows it only there,
			// and hides it when no game manager exists. None leaves it unchanged.
			if (hideMoment == HideMoment.HideInMain)
			{
				if (ManagerSingleton<DHGeneralGameManager>.Instance != null)
				{
					if (ManagerSingleton<DHGeneralGameManager>.Instance.IsStartRoom(info))
					{
						this.gameObject.SetActive(false);
					}
					else
					{
						this.gameObject.SetActive(true);
					}
				}
				else
				{
					this.gameObject.SetActive(true);
				}
			}
			else if (hideMoment == HideMoment.HideInGame)
			{
				if (ManagerSingleton<DHGeneralGameManager>.Instance != null)
				{
					if (ManagerSingleton<DHGeneralGameManager>.Instance.IsStartRoom(info))
					{
						this.gameObject.SetActive(true);
					}
					else
					{
						this.gameObject.SetActive(false);
					}
				}
				else
				{
					this.gameObject.SetActive(false);
				}
			}
		}

		private void OnDestroy()
		{
			ManagerSingleton<DHCameraManager>.Instance.onRoomChanged -= RoomChanged;
		}

		public static void SubscribeToClick(ButtonType type, Action<DHInterfaceButton> callback)
		{
			if (!clickEvents.ContainsKey(type))
			{
				clickEvents.Add(type, callback);
			}
			else
			{
				clickEvents[type] += callback;
			}
		}

		public static void UnsubscribeToClick(ButtonType type, Action<DHInterfaceButton> callback)
		{
			if (clickEvents.ContainsKey(type))
			{
				clickEvents[type] -= callback;
				// Removing the last callback leaves null, so the key is dropped and OnPointerClick
				// skips that type.
				if (clickEvents[type] == null)
				{
					clickEvents.Remove(type);
				}
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (this.pressSound != null) ManagerSingleton<DHSoundManager>.Instance.Play(this.pressSound, 0.6f, 0f, false, false, null, false, false, 1f);

			// The pointer id is stored before the callbacks run, so handlers can read PointerId to
			// see which pointer clicked.
			this.pointerId = eventData.pointerId;

			if (clickEvents.ContainsKey(this.buttonType))
			{
				clickEvents[this.buttonType].Invoke(this);
			}

			// User Events
			this.pointerClick.Invoke();
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			this.pointerId = eventData.pointerId;

			// User Events
			this.pointerDown.Invoke();
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			this.pointerId = eventData.pointerId;

			// User Events
			this.pointerUp.Invoke();
		}
	}
}
