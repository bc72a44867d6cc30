/*
 * Turns taps on a RectTransform into index steps: the rightmost 15% of the width steps forward,
 * the leftmost 15% steps back, both wrapping around, and the middle raises selected. Every index
 * change, including clamps from Lenght and SetCurrentIndex, reports the new index and targetObject
 * through indexChanged.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Description = System.ComponentModel.DescriptionAttribute;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class DHValuesEnumerator : MonoBehaviour,IPointerClickHandler
{
    public Graphic targetObject;
    public Action<int, Graphic> indexChanged;
    public Action<DHValuesEnumerator> selected;

    [SerializeField]
    uint lenght;
    public uint Lenght
    {
        set
        {
            // Shrinking the length clamps index to the new last slot, e.g. index 4 with a length
            // of 3 becomes 2; a length of 0 gives -1, then 0.
            lenght = value;
            if (index >= lenght)
                index = (int)lenght - 1;
            if (index == -1)
                index = 0;
            if (indexChanged != null)
                indexChanged(index, targetObject);
        }
        get
        {
            return lenght;
        }
    }
    RectTransform rectTransform;
    int index;
    public int GetCurrentIndex()
    {
        return index;
    }
    public int SetCurrentIndex(int _index)
    {
        index = _index;
        if (index < 0)
        {
            index = 0;
        }
        else if (index >= lenght)
        {
            index = (int)lenght - 1;
        }
        if (indexChanged != null)
            indexChanged(index, targetObject);
        return index;
    }
    void Awake()
    {
        // A zero length is raised to 1, so the wrap in Left and Right always has a slot to land
        // on.
        if (lenght < 1)
        {
            lenght = 1;
        }
        rectTransform = GetComponent<RectTransform>();
    }
    public void Left()
    {
        index--;
        if (index == -1)
        {
            index = (int)lenght - 1;
        }
        if (indexChanged != null)
            indexChanged(index, targetObject);
    }
    public void Right()
    {
        index++;
        if (index == lenght)
        {
            index = 0;
        }
        if (indexChanged != null)
            indexChanged(index, targetObject);
    }
    


    #region IPointerClickHandler implementation

    public void OnPointerClick(PointerEventData eventData)
    {
        Vector2 localPoint;
        bool suc = RectTransformUtility.ScreenPointToLocalPointInRectangle(this.GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out localPoint);
        if (!suc)
        {
            return;
        }
        // Shifts the pivot-relative x to the left edge and divides by the width, e.g. width 200,
        // pivot 0.5 and x 80 give 180 / 200 = 0.9, a right tap.
        var get = (localPoint.x + (rectTransform.rect.width * rectTransform.pivot.x)) / rectTransform.rect.width;
        if (get > 0.85f)
        {
            Right();
        }
        else if (get < 0.15f)
        {
            Left();
        }
        else
        {
            if (selected != null)
                selected(this);
        }


    }

    #endregion

}
