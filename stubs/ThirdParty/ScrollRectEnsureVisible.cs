// Stand-in for the ScrollRectEnsureVisible component (not the original): slides scrolled content so that an item is centred in the view, then calls back.
// content: the RectTransform that moves (default: this object's first child with a RectTransform);
// viewport: the visible area (default: this object's RectTransform). The move keeps the content covering
// the viewport where it is large enough to. Callbacks are method names called, as SendMessageUpwards would,
// on this object and its parents (the map manager sits above it).
using System.Collections;
using UnityEngine;

public class ScrollRectEnsureVisible : MonoBehaviour
{
    public RectTransform content;
    public RectTransform viewport;

    [System.NonSerialized] Coroutine moving;

    /// <summary>
    /// Calls onStartMethod(onStartParams), moves the content over time seconds so the item's centre is at
    /// the viewport's centre, then calls onCompleteMethod(onCompleteParams). Null or empty names are skipped.
    /// </summary>
    public void CenterOnItem(RectTransform item, float time, string onCompleteMethod, object onCompleteParams, string onStartMethod, object onStartParams)
    {
        RectTransform view = viewport != null ? viewport : GetComponent<RectTransform>();
        RectTransform moved = content != null ? content : FirstChildRect();
        if (moving != null)
        {
            StopCoroutine(moving);
            moving = null;
        }

        Call(onStartMethod, onStartParams);
        if (item == null || view == null || moved == null)
        {
            Call(onCompleteMethod, onCompleteParams);
            return;
        }

        Vector3 offset = Centre(view) - Centre(item);
        offset.z = 0f;
        offset = KeepCovering(moved, view, offset);
        Vector3 start = moved.position;
        Vector3 end = start + offset;
        if (!CanRunCoroutines() || time <= 0f)
        {
            moved.position = end;
            Call(onCompleteMethod, onCompleteParams);
            return;
        }
        moving = StartCoroutine(Move(moved, start, end, time, onCompleteMethod, onCompleteParams));
    }

    IEnumerator Move(RectTransform moved, Vector3 start, Vector3 end, float time, string onComplete, object onCompleteParams)
    {
        float elapsed = 0f;
        while (elapsed < time)
        {
            yield return null;
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / time);
            moved.position = Vector3.Lerp(start, end, t * (2f - t)); // ease out
        }
        moving = null;
        Call(onComplete, onCompleteParams);
    }

    bool CanRunCoroutines()
    {
        return enabled && gameObject.activeInHierarchy;
    }

    RectTransform FirstChildRect()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            var r = transform.GetChild(i).GetComponent<RectTransform>();
            if (r != null) return r;
        }
        return null;
    }

    static Vector3 Centre(RectTransform r)
    {
        Rect rect = r.rect;
        return r.TransformPoint(new Vector3(rect.x + rect.width * 0.5f, rect.y + rect.height * 0.5f, 0f));
    }

    // Limits the offset so the moved content still covers the viewport on each axis where it is larger.
    static Vector3 KeepCovering(RectTransform moved, RectTransform view, Vector3 offset)
    {
        Rect c = moved.rect, v = view.rect;
        Vector3 cMin = moved.TransformPoint(new Vector3(c.x, c.y, 0f));
        Vector3 cMax = moved.TransformPoint(new Vector3(c.x + c.width, c.y + c.height, 0f));
        Vector3 vMin = view.TransformPoint(new Vector3(v.x, v.y, 0f));
        Vector3 vMax = view.TransformPoint(new Vector3(v.x + v.width, v.y + v.height, 0f));
        if (cMax.x - cMin.x >= vMax.x - vMin.x)
            offset.x = Mathf.Clamp(offset.x, vMax.x - cMax.x, vMin.x - cMin.x);
        if (cMax.y - cMin.y >= vMax.y - vMin.y)
            offset.y = Mathf.Clamp(offset.y, vMax.y - cMax.y, vMin.y - cMin.y);
        return offset;
    }

    void Call(string method, object arg)
    {
        if (string.IsNullOrEmpty(method)) return;
        for (Transform t = transform; t != null; t = t.parent)
            StandIn.Host.SendMessageTo(t.gameObject, method, arg);
    }
}
