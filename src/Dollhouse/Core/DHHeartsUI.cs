/*
 * Shows the saved heart count as a row of sprites on a bar that slides in and out. Awake registers
 * the instance and the click handler and parks the object at local Y 999. Start waits for the
 * gifts manager, subscribes to room and heart changes, then applies the current count once. Room
 * changes place the bar at the camera's top-right corner outside the start room and park it
 * otherwise. Clicks toggle the bar below the gift threshold and open the gift screen at or above
 * it. OnDestroy removes each subscription.
 */
using System;
using Dollhouse.Extensions;
using UnityEngine;

namespace Dollhouse.Core
{
	[FastSerializer.IgnoreFastSerialize]
	[ AttributeUsage(AttributeTargets.Field) ]
    public class PostitionSaveAttribute : Attribute
    {
    }

	/// <summary>
	/// Requires a DHESpriteAnimation
	/// </summary>
	[FastSerializer.IgnoreFastSerialize]
	[RequireComponent(typeof(DHESpriteAnimation))]
	public class DHHeartsUI : DHMonoBehaviour
	{
		/// <summary>
		/// Heart count at which a click opens the gift screen instead of toggling the bar.
		/// </summary>
		public const int heartsRequiredForGift = 7;

		public static DHHeartsUI Instance;

		public SpriteRenderer boundsRenderer;

		public float showOffset = 1;

		public SpriteRenderer[] Hearts;

		private Camera _camera;
		private DHESpriteAnimation _animator;
		private DHClickableObject _clickable;

		public bool IsBarOpened
		{
			get { return isBarOpened; }
		}
		private bool isBarOpened = false;

		private int lastHeartCount = -1;

		private void Awake()
		{
			Instance = this;

			this.Fill(ref _animator);
			this.FillFromParent(ref _camera);

			this.FillFromCildren(ref _clickable);
			_clickable.OnPointerDown += HandleClicked;

			// 999 is the parked local Y; RoomChanged checks and sets the same value to keep the
			// bar parked.
			LocalPositionY = 999;

			int lenthGifts = ManagerSingleton<DHGiftsManager>.Instance.GiftIdentifiers.Length;
			Debug.Log("This game have " + lenthGifts + " total gifts.");
		}

		private void OnEnable()
		{
			if (Application.isPlaying)
			{
				StartCoroutine(HideBar());
			}
		}

		private void RoomChanged(DHGeneralGameManager.RoomInformations info)
		{
			// With no gift available, the bar stays parked in every room.
			if (ManagerSingleton<DHGiftsManager>.Instance.GetRandomGift() == null)
			{
				if (LocalPositionY != 999)
				{
					LocalPositionY = 999;
				}
				return;
			}

			if (ManagerSingleton<DHGeneralGameManager>.Instance != null)
			{
				if (ManagerSingleton<DHGeneralGameManager>.Instance.IsStartRoom(info))
				{
					LocalPositionY = 999;
				}
				else
				{
					// Viewport (1,1) is the top-right corner, and subtracting the camera position
					// gives that corner's offset from the camera, used as the local position with
					// Z set to 1.
					Vector3 size = this._camera.ViewportToWorldPoint(new Vector3(1, 1)) - this._camera.transform.position;
					LocalPosition = size;
					LocalPositionZ = 1;
				}
			}
			else
			{
				Vector3 size = this._camera.ViewportToWorldPoint(new Vector3(1, 1)) - this._camera.transform.position;
				LocalPosition = size;
				LocalPositionZ = 1;
			}
		}

		private System.Collections.IEnumerator Start()
		{
			while (ManagerSingleton<DHGiftsManager>.Instance == null)
			{
				yield return null;
			}
			// Waits one extra frame after the manager appears before reading save data.
			yield return null;

			if (ManagerSingleton<DHSaveManager>.Instance.commonData.Hearts >= this.Hearts.Length)
			{
				this._animator.loop = true;
				this._animator.PlayAnimation();
			}

			ManagerSingleton<DHCameraManager>.Instance.onRoomChanged += RoomChanged;

			ManagerSingleton<DHSaveManager>.Instance.commonData.OnHeartsChaged += HandleOnHeartsChaged;
			HandleOnHeartsChaged(ManagerSingleton<DHSaveManager>.Instance.commonData.Hearts, false);
		}

		private void HandleOnHeartsChaged(int value, bool updateVisibility)
		{
			// lastHeartCount starts at -1, so the first call always runs; after that, repeated
			// counts do nothing.
			if (value == this.lastHeartCount) return;
			this.lastHeartCount = value;
			for (int i = 0; i < this.Hearts.Length; i++)
			{
				if (i < value)
				{
					this.Hearts[i].enabled = true;
				}
				else
				{
					this.Hearts[i].enabled = false;
				}
			}

			if (value >= heartsRequiredForGift)
			{
				// The win sound plays only when the count lands exactly on 7, not on 8 or more,
				// while the looping animation runs for any count at or above 7.
				if (value == DHHeartsUI.heartsRequiredForGift)
				{
					ManagerSingleton<DHSoundManager>.Instance.PlayGiftSound("WinGift");
				}
				this.PlayAnimation();
			}

			if (value < heartsRequiredForGift)
			{
				if (this._animator.IsPlaying)
				{
					this._animator.StopAnimation();
					this._animator.ResetAnimation();
				}
			}

			// Only calls that pass true hide the object by scaling it to zero when no gift
			// remains; the call from Start passes false and skips this.
			if (updateVisibility && ManagerSingleton<DHGiftsManager>.Instance.GetRandomGift() == null)
			{
				this.gameObject.transform.localScale = Vector3.zero;
				DHEHeart.Disable();
			}
		}
		/// <summary>
		/// Forwards with the visibility check turned on; OpenHeartBar uses this form.
		/// </summary>
		private void HandleOnHeartsChaged(int value)
		{
			HandleOnHeartsChaged(value, true);
		}

		private void HandleClicked(object sender, Vector2 position)
		{
			ManagerSingleton<DHSoundManager>.Instance.PlayGiftSound("ButtonPress");

			if (ManagerSingleton<DHSaveManager>.Instance.commonData.Hearts < DHHeartsUI.heartsRequiredForGift)
			{
				if (!this.isBarOpened)
				{
					this.OpenHeartBar();
				}
				else
				{
					// Cancelling the pending auto-close stops a second HideBar from running after
					// this manual close.
					this.CancelInvoke("CloseHeartBar");
					this.CloseHeartBar();
				}
			}
			else
			{
				MonoSingleton<DHGiftSystem>.Instance.ShowGiftScreen(3);
			}
		}

		public void OpenHeartBar()
		{
			// Reloads save data so the shown count matches what is stored before the bar opens.
			ManagerSingleton<DHSaveManager>.Instance.Load();
			HandleOnHeartsChaged(ManagerSingleton<DHSaveManager>.Instance.commonData.Hearts);

			// Stops a running ShowBar or HideBar so two slides never move the bar at the same
			// time.
			StopAllCoroutines();

			if (this.gameObject.activeInHierarchy)
			{
				StartCoroutine(ShowBar());
			}

			if (this._animator.IsPlaying)
			{
				this._animator.StopAnimation();
				this._animator.ResetAnimation();
			}

			this.CancelInvoke("CloseHeartBar");
			// The bar closes on its own four seconds after opening unless it is clicked again
			// first.
			this.Invoke("CloseHeartBar", 4);
		}

		public void CloseHeartBar()
		{
			StopAllCoroutines();

			if (this.gameObject.activeInHierarchy)
			{
				StartCoroutine(HideBar());
			}
		}

		public void PlayAnimation()
		{
			if (!this._animator.IsPlaying)
			{
				this._animator.loop = true;
				this._animator.PlayAnimation();
			}
		}

		public Transform GetNextPosition()
		{
			// Counts at or past the last index map to the last heart, e.g. 7 hearts with 9
			// collected returns Hearts[6]; a lower count returns the heart at that index, the
			// first unlit one.
			if (ManagerSingleton<DHSaveManager>.Instance.commonData.Hearts >= this.Hearts.Length - 1)
			{
				return this.Hearts[this.Hearts.Length - 1].transform;
			}

			return this.Hearts[ManagerSingleton<DHSaveManager>.Instance.commonData.Hearts].transform;
		}

		private System.Collections.IEnumerator ShowBar()
		{
			this.isBarOpened = true;

			float targetX = this.showOffset;
			float startX = this.boundsRenderer.transform.localPosition.x;

			float i = 0;
			// i rises by twice the frame time, so the slide takes about half a second; Mathf.Lerp
			// clamps i once it passes 1.
			while (i <= 1)
			{
				i += 2 * Time.deltaTime;
				this.boundsRenderer.transform.localPosition = new Vector3(Mathf.Lerp(startX, -targetX, i), this.boundsRenderer.transform.localPosition.y, this.boundsRenderer.transform.localPosition.z);
				yield return null;
			}
		}

		private System.Collections.IEnumerator HideBar()
		{
			// A zero scale or zero-width sprite would make the division below divide by zero, so
			// the slide is skipped and isBarOpened is left as it was.
			if (this.Scale.x == 0 || this.boundsRenderer.bounds.size.x == 0)
			{
				yield break;
			}

			// Adjust position due to different screen formats the camera keep the correct size
			float targetX = this.boundsRenderer.bounds.size.x / this.Scale.x;
			float startX = this.boundsRenderer.transform.localPosition.x;

			float i = 0;
			while (i <= 1)
			{
				i += 2 * Time.deltaTime;
				this.boundsRenderer.transform.localPosition = new Vector3(Mathf.Lerp(startX, targetX, i), this.boundsRenderer.transform.localPosition.y, this.boundsRenderer.transform.localPosition.z);
				yield return null;
			}

			// The flag clears only after the slide ends, so a click during the slide still treats
			// the bar as open.
			this.isBarOpened = false;
		}

		private void OnDestroy()
		{
			ManagerSingleton<DHCameraManager>.Instance.onRoomChanged -= RoomChanged;
			ManagerSingleton<DHSaveManager>.Instance.commonData.OnHeartsChaged -= HandleOnHeartsChaged;
			_clickable.OnPointerDown -= HandleClicked;
		}
	}
}
