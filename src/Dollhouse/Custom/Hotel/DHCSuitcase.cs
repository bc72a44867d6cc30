/*
 * A suitcase with three views (base, open and closed) and a cloth socket whose items are shown one
 * at a time. curNum is the index of the visible cloth. The left and right buttons step it with
 * wrap-around, adding a cloth shows the last entry, and removing one steps left and folds the
 * removed cloth. The open and close buttons switch views and toggle the suitcase's own collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Hotel
{
	public class DHCSuitcase : DHMonoBehaviour
	{
		public Transform baseObj;
		public Transform openObj;
		public Transform closeObj;
		public DHTagsDefinitions.SensitiveType socketType;

		public DHClickableObject openBtn, closeBtn, leftBtn, rightBtn;
		public DHSocket clothSocket;

		public int curNum { get; set; }
		DHDraggableObject dho;
		void Start()
		{
			dho = GetComponent<DHDraggableObject>();

			openBtn.OnPointerUp += HandleOpen;
			closeBtn.OnPointerUp += HandleClose;

			clothSocket.OnRemovedObject += HandleRemove;
			clothSocket.OnReceivedObject += HandleAdd;

			leftBtn.OnPointerUp += HandleLeft;
			rightBtn.OnPointerUp += HandleRight;

			// if the item is on the ground, then display the clothes
			if (openObj.gameObject.activeSelf) {
				ShowCloths(0);
			}

		}

		/// <summary>
		/// With the default false, the base view is shown; true shows the closed view. Both enable
		/// the collider and refresh the drag collider.
		/// </summary>
		public void ChangeSuitcase(bool inSocket = false)
		{
			dho.Physics.SetCollider(true);
			if (inSocket) {
				baseObj.gameObject.SetActive(false);
				openObj.gameObject.SetActive(false);
				closeObj.gameObject.SetActive(true);
				dho.Physics.UpdateDragCollider(true);
			}
			else {
				baseObj.gameObject.SetActive(true);
				openObj.gameObject.SetActive(false);
				closeObj.gameObject.SetActive(false);
				dho.Physics.UpdateDragCollider(true);
			}
		}

		void ShowCloths(int num = 0)
		{

			if (clothSocket.Count <= 0) return;

			// Stepping left from index 0 wraps to the last cloth: with 3 cloths, 3 - 0 - 1 gives
			// 2.
			if (num < 0) {	// go to left
				if (curNum - 1 < 0) {
					curNum = clothSocket.Count - curNum - 1;
				}
				else {
					curNum = (curNum - 1) % clothSocket.Count;
				}
			}
			else if (num > 0) { // go to right
				// Right wraps the other way: with 3 cloths, index 2 becomes 0.
				curNum = (curNum + 1) % clothSocket.Count;
			}

			// Only the cloth at curNum stays active, set standing, with its collider resized;
			// every other cloth is deactivated.
			for (int i = 0; i < clothSocket.Count; i++) {
				if (i == curNum) {
					clothSocket.DraggablesList[i].Active = true;
					BoxCollider2D collider = (BoxCollider2D)clothSocket.DraggablesList[i].Physics.DraggableCollider;
					collider.offset = new Vector2(0f, -.64f);
					collider.size = new Vector2(.66f, 1.44f);

					clothSocket.DraggablesList[i].GetComponent<DHEClothing>().ChangeState(DHEClothing.ClothStateType.Standing, true);
				}
				else {
					clothSocket.DraggablesList[i].Active = false;
				}
			}

		}
		public void OpenSuitcase()
		{
			dho.SetCollider(false);
			baseObj.gameObject.SetActive(false);
			openObj.gameObject.SetActive(true);
			closeObj.gameObject.SetActive(false);
			ShowCloths(0);
		}
		void CloseSuitcase()
		{
			dho.SetCollider(true);
			baseObj.gameObject.SetActive(false);
			openObj.gameObject.SetActive(false);
			closeObj.gameObject.SetActive(true);
		}

		void HandleRemove(object sender, DHDraggableObject dho)
		{
			// The view steps left before the removed cloth is folded; an empty socket leaves
			// curNum unchanged.
			ShowCloths(-1);

			DHEClothing cloth = dho.GetComponent<DHEClothing>();
			if (cloth == null) return;
			cloth.ChangeToFolded();
		}
		IEnumerator Added(DHDraggableObject dh)
		{
			yield return new WaitForEndOfFrame();

			DHEClothing cloth = dh.GetComponent<DHEClothing>();
			if (cloth == null) yield break;

			cloth.ChangeState(DHEClothing.ClothStateType.Standing);

			// A lone cloth always ends at index 0, because any index plus one modulo 1 is 0. With
			// more cloths, the last entry in the list is shown.
			if (clothSocket.Count == 1) {
				ShowCloths(1);
			}
			else if (clothSocket.Count > 1) {
				curNum = clothSocket.Count - 1;
				ShowCloths(0);
			}


		}

		void HandleAdd(object sender, DHDraggableObject dho)
		{
			StartCoroutine(Added(dho));
		}


		void HandleClose(object sender, Vector2 position)
		{
			CloseSuitcase();
		}
		void HandleLeft(object sender, Vector2 position)
		{
			ShowCloths(-1);
		}
		void HandleRight(object sender, Vector2 position)
		{
			ShowCloths(1);
		}
		void HandleOpen(object sender, Vector2 position)
		{
			OpenSuitcase();
		}



	}
}
