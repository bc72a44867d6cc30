// Stand-in for UnityEngine.UI's LayoutGroup, HorizontalOrVerticalLayoutGroup, HorizontalLayoutGroup and VerticalLayoutGroup (not Unity):
// after each frame's updates the active children are sized to their LayoutElement's preferred sizes (else they keep
// their own) and placed in order with the spacing, by the child alignment; no padding, flexible sizes or expanding.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }

        protected RectTransform rectTransform { get { return transform as RectTransform; } }

        // Unity lays out at the end of each frame whose layout is dirty; laying out every frame comes to the same.
        void LateUpdate() { StandInLayout(); }

        internal abstract void StandInLayout();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        // Axis 0 lays the children left to right, axis 1 top to bottom.
        protected void SetChildrenAlongAxis(int axis)
        {
            List<RectTransform> children = new List<RectTransform>();
            List<Vector2> sizes = new List<Vector2>();
            float total = 0f;
            foreach (Transform t in transform)
            {
                RectTransform child = t as RectTransform;
                LayoutElement element = t.GetComponent<LayoutElement>();
                if (child == null || !t.gameObject.activeInHierarchy || element != null && element.ignoreLayout)
                    continue;
                Rect own = child.rect;
                Vector2 size = new Vector2(own.width, own.height);
                if (element != null && element.preferredWidth >= 0f)
                    size.x = element.preferredWidth;
                if (element != null && element.preferredHeight >= 0f)
                    size.y = element.preferredHeight;
                total += (children.Count > 0 ? m_Spacing : 0f) + size[axis];
                children.Add(child);
                sizes.Add(size);
            }
            Rect area = rectTransform.rect;
            // The alignment's place along each axis: 0 left (top), 0.5 centre, 1 right (bottom).
            Vector2 align = new Vector2((int)m_ChildAlignment % 3 * 0.5f, (int)m_ChildAlignment / 3 * 0.5f);
            float along = ((axis == 0 ? area.width : area.height) - total) * align[axis];
            for (int i = 0; i < children.Count; i++)
            {
                RectTransform child = children[i];
                Vector2 size = sizes[i];
                child.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
                child.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
                float left = axis == 0 ? along : (area.width - size.x) * align.x;
                float top = axis == 1 ? along : (area.height - size.y) * align.y;
                Vector2 pivot = child.pivot;
                child.localPosition = new Vector3(area.x + left + size.x * pivot.x, area.y + area.height - top - size.y * (1f - pivot.y), child.localPosition.z);
                along += size[axis] + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void StandInLayout() { SetChildrenAlongAxis(0); }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void StandInLayout() { SetChildrenAlongAxis(1); }
    }
}
