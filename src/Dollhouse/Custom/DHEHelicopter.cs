/*
 * Flies a toy helicopter around the room with four on-screen arrow buttons. Start waits for the
 * toy and controller references, then wires the buttons: holding one moves the toy a step,
 * pressing one starts the flight. It also sets up the looping sound. Tapping the helicopter pins
 * the controller to the camera and starts watching camera taps. Fly parents the toy to the camera,
 * makes it kinematic and starts the animation and sounds. TurnOff undoes all of this. It runs on a
 * tap outside both the toy and the controller, and before a shared save.
 */
using Dollhouse.Core;
using UnityEngine;
using Dollhouse.Extensions;
using System.Collections;
using System.Collections.Generic;
namespace Dollhouse.Custom
{
	public class DHEHelicopter : DHInteractive
	{
		private enum Side
		{
			Left, Right
		}

		[TargetType(typeof(DHDraggableObject)),Header("Toy")]
		public RComponent toy;


		[TargetType(typeof(DHEToyController)),Header("Toy Controller")]
		public RComponent controller;

		[Header("Toy Main Sprite")]
		public SpriteRenderer myMainSrite;

		[Header("Sounds")]
		public AudioClip loopSound;
		public AudioClip startSound;
		public AudioClip endSound;

		private DHDraggableObject myToy;
		private DHEToyController myController;
		private Transform myControllerParent;
		private bool flying = false;
		List<AnimationState> animStates = new List<AnimationState>();
		DHEObjectAnimation anim;
		Side mySide;
		BoxCollider2D boxCollider;
		DHAudioController soundController;

		/// <summary>
		/// roomLimitIncrement is the margin kept from the camera's top and bottom and from the
		/// room's side limits. cameraLimitIncrement is how near the camera's side edge the toy may
		/// get before the camera slides.
		/// </summary>
		[Header("Limits")]
		public float roomLimitIncrement = 0.1f;
		public float cameraLimitIncrement = 1;
		// Use this for initialization
		IEnumerator Start()
		{
			// Waits until both references are assigned; every other handler relies on the fields
			// set below.
			while (!toy.IsAssigned())
				yield return null;
			while (!controller.IsAssigned())
				yield return null;
			
			myToy = toy.GetTarget<DHDraggableObject>();
			myController = controller.GetTarget<DHEToyController>();
			boxCollider = myToy.GetComponent<BoxCollider2D>();
			anim = GetComponent<DHEObjectAnimation>();
			if (null != myController)
			{
				// Hold events move the toy one step each time they fire; down events start the
				// flight.
				myController.up.GetTarget<DHClickableObject>().OnPointerHold += HandleButtonUp;
				myController.down.GetTarget<DHClickableObject>().OnPointerHold += HandleButtonDown;
				myController.left.GetTarget<DHClickableObject>().OnPointerHold += HandleButtonLeft;
				myController.right.GetTarget<DHClickableObject>().OnPointerHold += HandleButtonRight;

				myController.left.GetTarget<DHClickableObject>().OnPointerDown += HandleButtonLeftClick;
				myController.right.GetTarget<DHClickableObject>().OnPointerDown += HandleButtonRightClick;
				myController.up.GetTarget<DHClickableObject>().OnPointerDown += HandleButtonUpClick;
				myController.down.GetTarget<DHClickableObject>().OnPointerDown += HandleButtonDownClick;

				// Turns the helicopter off before the shared save.
				DHSharing.Instance.onBeforeSave += TurnOff;

				// The controller stays hidden until the toy is tapped.
				myController.gameObject.SetActive(false);
			}
			if(loopSound){
				// The looping sound follows the toy. It exists only when loopSound is set, which
				// is why later code checks soundController first.
				soundController = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(loopSound,true,true,myToy.transform);
				soundController.LockZToCamera = true;
				soundController.Loop = true;
			}
		
			yield return null;
		}

		/// <summary>
		/// For mobile devices, sometimes the pointer up don't trigger
		/// so we need another method to catch the event.
		/// </summary>
		/// <param name="position"></param>
		void HandlePointerDown(Vector2 position){
			var wPos = Camera.main.ScreenToWorldPoint (position);
			//if the helicopter is active and we touch anywhere outside it, it should turn off
			if (Mathf.Abs (wPos.x - myToy.WorldPositionX) > boxCollider.bounds.size.x / 2
			                || Mathf.Abs (wPos.y - myToy.WorldPositionY) > boxCollider.bounds.size.y / 2) {

				if (Mathf.Abs (wPos.x - myController.transform.position.x) > myController.GetComponent<SpriteRenderer> ().bounds.size.x / 2
				                    || Mathf.Abs (wPos.y - myController.transform.position.y) > myController.GetComponent<SpriteRenderer> ().bounds.size.y / 2)
					TurnOff ();
			}
		}

		/// <summary>
		/// Tapping the helicopter shows the controller rather than starting the flight.
		/// </summary>
		protected override void OnPointerUp(object sender, Vector2 position)
		{
			base.OnPointerUp(sender, position);
			if (null != anim)
			{
				anim.StopAnimation(true);
				foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>())
					sr.gameObject.SetActive(false);
				myMainSrite.gameObject.SetActive(true);
			}
			// Pinned to the game camera at a fixed local offset so the buttons stay in view when
			// the camera slides.
			DHUtilities.SetParent(myController, MonoSingleton<DHGameManager>.Instance.gameCamera);
			myController.LocalPosition = new Vector2(2.5f, -2.15f);
			myController.LocalPositionZ = 32000;
			// The controller base sits at 32001 and its buttons at 32002, above the flying toy's
			// 32000.
			myController.GetComponent<SpriteRenderer>().sortingOrder = 32001;
			foreach(DHClickableObject dho in myController.GetComponentsInChildren<DHClickableObject>())
			{
				dho.SortingOrder = 32002;
			}
			myController.GetComponent<DHClickableObject>().SortingOrder = 32001;
			myController.gameObject.SetActive(true);
			// From now on every camera tap goes through HandlePointerDown.
			ManagerSingleton<DHCameraManager>.Instance.onPointerDown -= HandlePointerDown;
			ManagerSingleton<DHCameraManager>.Instance.onPointerDown += HandlePointerDown;

		}

		private void TurnOff(){
			print ("turn off");
			// Detaches the toy only when its parent is a camera, as Fly leaves it.
			if (null != myToy.transform.parent && null != myToy.transform.parent.GetComponent<Camera>())
				DHUtilities.SetParent(myToy, null);
			if(!myToy.HaveASocketParent())
				myToy.Physics.Kinematic = false;
			if (null != anim)
			{
				anim.StopAnimation(true);
				foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>())
					sr.gameObject.SetActive(false);
				myMainSrite.gameObject.SetActive(true);
			}

			myController.gameObject.SetActive(false);
			// The controller goes back under the toy, ready for the next tap.
			DHUtilities.SetParent(myController, myToy);
			if(flying)
				flying = false;
			// Sorts again by the toy's bottom edge, unless the helicopter sits in a socket.
			if (null == transform.parent || null != transform.parent && null == transform.parent.GetComponent<DHSocket>()) {
				myToy.UpdateSorting (DHUtilities.GetOrderByY (myToy.GetComponent<BoxCollider2D> ().bounds.min.y), SpriteLayer.BACKGROUND);

			}
			ManagerSingleton<DHCameraManager>.Instance.onPointerDown -= HandlePointerDown;
			if (endSound) {
				// The end sound plays when there is no loop controller, or when the loop is still
				// playing. So when a loop sound exists, TurnOff without a flight stays silent.
				if (!soundController || (soundController && soundController.IsPlaying)) {
					ManagerSingleton<DHSoundManager>.Instance.Play (endSound, 1, 0);
				}
			}
			if (soundController) {
				soundController.Stop ();
			}


		}

		#region Input
		private void HandleButtonUp(object sender, Vector2 position)
		{
			// Moves 0.05 per hold event while the top edge plus the margin stays below the top of
			// the camera view. Example: view top at 5, box 1 tall, margin 0.1: the toy climbs
			// while its center is below 4.4.
			if (myToy.WorldPositionY + boxCollider.bounds.size.y/2 + roomLimitIncrement < MonoSingleton<DHGameManager>.Instance.gameCamera.ViewportToWorldPoint(new Vector3(0f, 1f, 0)).y)
			{
				myToy.WorldPositionY += 0.05f;
			}

		}
		private void HandleButtonDown(object sender, Vector2 position)
		{
			
			if (myToy.WorldPositionY - boxCollider.bounds.size.y/2 - roomLimitIncrement > MonoSingleton<DHGameManager>.Instance.gameCamera.ViewportToWorldPoint(new Vector3(0f, 0f, 0)).y)
			{
				myToy.WorldPositionY -= 0.05f;
			}
		}
		private void HandleButtonLeft(object sender, Vector2 position)
		{
			float leftSide = myToy.WorldPositionX - boxCollider.bounds.size.x/2;
			// Near the camera's left edge the camera slides 4.1 units left instead. While flying
			// the toy is a child of the camera, so it moves with it. Otherwise the toy steps left
			// only while it stays inside the room's left limit by the margin.
			if (leftSide <= MonoSingleton<DHGameManager>.Instance.gameCamera.ViewportToWorldPoint(new Vector3(0f, 0f, 0)).x+cameraLimitIncrement){
				ManagerSingleton<DHCameraManager>.Instance.Slide(new Vector2(-4.1f,0), 1f);

			}

			else if (leftSide - roomLimitIncrement > ManagerSingleton<DHCameraManager>.Instance.CurrentRoom.leftLimit)
			{
				myToy.WorldPositionX -= 0.05f;
			}
		}
		private void HandleButtonRight(object sender, Vector2 position)
		{
			float rightSide = myToy.WorldPositionX + boxCollider.bounds.size.x / 2;
			// Mirrors the left case at the right edge of the view.
			if (rightSide >= MonoSingleton<DHGameManager>.Instance.gameCamera.ViewportToWorldPoint(new Vector3(1f, 0f, 0)).x-cameraLimitIncrement){
				ManagerSingleton<DHCameraManager>.Instance.Slide(new Vector2(4.1f,0), 1f);
			}

			else if (rightSide + roomLimitIncrement < ManagerSingleton<DHCameraManager>.Instance.CurrentRoom.rightLimit)
			{
				myToy.WorldPositionX += 0.05f;
			}
		}

		private void HandleButtonLeftClick(object sender, Vector2 position)
		{
			// mySide starts as Left, the enum default, so the sprites are taken to face left at
			// first. Inactive sprites are flipped too, so every animation frame turns together.
			if (mySide == Side.Right)
			{
				foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>(true))
				{
					sr.flipX = !sr.flipX;
				}
				mySide = Side.Left;
			}
			Fly();
		}

		private void HandleButtonRightClick(object sender, Vector2 position)
		{
			if (mySide == Side.Left)
			{
				foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>(true))
				{
					sr.flipX = !sr.flipX;
				}
				mySide = Side.Right;
			}
			Fly();
		}

		private void HandleButtonUpClick(object sender, Vector2 position)
		{
			Fly();
		}

		private void HandleButtonDownClick(object sender, Vector2 position)
		{
			Fly();
		}

		void Fly()
		{
			// Every press raises the toy's sorting and restarts the animation, showing the last
			// object of anim.objects in place of the still sprite.
			myToy.UpdateSorting(32000,SpriteLayer.BACKGROUND);
			if (null != anim)
			{
				myMainSrite.gameObject.SetActive(false);
				anim.objects[anim.objects.Length - 1].SetActive(true);
				anim.PlayAnimation(true);
			}
			// Parenting, kinematic physics and the start sound happen once per flight.
			if (flying)
				return;
			

			// As a child of the camera, the toy keeps its place on screen when the camera slides.
			DHUtilities.SetParent(myToy,MonoSingleton<DHGameManager>.Instance.gameCamera.transform);
			myToy.Physics.Kinematic = true;
			myToy.WorldPositionZ = 0;
			flying = true;

			if (startSound) {
				ManagerSingleton<DHSoundManager>.Instance.Play (startSound,1,0);
			}
			if (soundController) {
				soundController.Play ();
			}
		}

		#endregion

		private void OnDestroy()
		{
			// Undoes the subscriptions made in Start.
			if (null != myController)
			{
				myController.up.GetTarget<DHClickableObject>().OnPointerHold -= HandleButtonUp;
				myController.down.GetTarget<DHClickableObject>().OnPointerHold -= HandleButtonDown;
				myController.left.GetTarget<DHClickableObject>().OnPointerHold -= HandleButtonLeft;
				myController.right.GetTarget<DHClickableObject>().OnPointerHold -= HandleButtonRight;

				myController.left.GetTarget<DHClickableObject>().OnPointerDown -= HandleButtonLeftClick;
				myController.right.GetTarget<DHClickableObject>().OnPointerDown -= HandleButtonRightClick;
				myController.up.GetTarget<DHClickableObject>().OnPointerDown -= HandleButtonUpClick;
				myController.down.GetTarget<DHClickableObject>().OnPointerDown -= HandleButtonDownClick;
				DHSharing.Instance.onBeforeSave -= TurnOff;
				if(flying || myController.gameObject.activeSelf)
					ManagerSingleton<DHCameraManager>.Instance.onPointerDown -= HandlePointerDown;

			}
		}
	}
}
