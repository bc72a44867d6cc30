/*
 * Splits a list of objects into pages that fill the child slots of a container. Start sets the
 * page size to the container's child count. SetupCurrentPage reparents each object on the current
 * page into a slot and moves it to that slot's rect position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dollhouse.Core
{
	public class DHInventory : MonoBehaviour
	{
		public List<GameObject> objects = new List<GameObject>();

		private int maxItemsOnPage;
		public RectTransform listContainer;

		private int _currentPage;
		public int CurrentPage
		{
			get
			{
				return this._currentPage;
			}
			set
			{
				this._currentPage = value;
				// The page index wraps: past the last page goes to 0 and below 0 goes to the last
				// page. For example, 5 objects and 2 slots make 3 pages, so 3 becomes 0 and -1
				// becomes 2.
				if (this._currentPage >= this.GetMaxPageNum())
				{
					this._currentPage = 0;
				}
				else if (this._currentPage < 0)
				{
					this._currentPage = this.GetMaxPageNum() - 1;
				}
			}
		}

		private int GetMaxPageNum()
		{
			float pageCount = this.objects.Count / (float)this.maxItemsOnPage;
			return Mathf.CeilToInt(pageCount);
		}

		private List<GameObject> GetPage(int page)
		{
			int startIndex = page * this.maxItemsOnPage;
			int endIndex = Mathf.Min(startIndex + this.maxItemsOnPage, this.objects.Count);

			return this.objects.GetRange(startIndex, endIndex - startIndex);
		}

		private void Start()
		{
			this.maxItemsOnPage = this.listContainer.childCount;
			this.SetupCurrentPage();
		}

		private void SetupCurrentPage()
		{
			List<GameObject> currPage = this.GetPage(this.CurrentPage);
			LayoutElement[] currSlots = this.listContainer.GetComponentsInChildren<LayoutElement>();

			for (int i = 0; i < currPage.Count; i++)
			{
				DHUtilities.SetParent(currPage[i].transform, currSlots[i]);
				currPage[i].transform.position = currSlots[i].GetComponent<RectTransform>().TransformPoint(currSlots[i].GetComponent<RectTransform>().rect.position);
			}
		}
	}
}
