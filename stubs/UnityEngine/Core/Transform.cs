// Stand-in for UnityEngine's Transform (not Unity): local pose composed through the parent chain, hierarchy order.
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp = new Vector3(0f, 0f, 0f);
        internal Quaternion lr = new Quaternion(0f, 0f, 0f, 1f);
        internal Vector3 ls = new Vector3(1f, 1f, 1f);
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        protected Transform() { }

        // ---- local pose ----

        public virtual Vector3 localPosition
        {
            get { return lp; }
            set { lp = value; }
        }

        public Quaternion localRotation
        {
            get { return lr; }
            set { lr = TMath.Normalize(value); }
        }

        public Vector3 localScale
        {
            get { return ls; }
            set { ls = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return TMath.ToEuler(lr); }
            set { lr = TMath.Euler(value); }
        }

        // ---- world pose ----

        public virtual Vector3 position
        {
            get { return parentT == null ? lp : parentT.TransformPoint(lp); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? lr : TMath.Mul(parentT.rotation, lr); }
            set
            {
                Quaternion q = TMath.Normalize(value);
                lr = parentT == null ? q : TMath.Normalize(TMath.Mul(TMath.Inverse(parentT.rotation), q));
            }
        }

        public Vector3 eulerAngles
        {
            get { return TMath.ToEuler(rotation); }
            set { rotation = TMath.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return parentT == null ? ls : TMath.Scale(parentT.lossyScale, ls); }
        }

        public Vector3 right
        {
            get { return TMath.Rotate(rotation, new Vector3(1f, 0f, 0f)); }
        }

        public Vector3 up
        {
            get { return TMath.Rotate(rotation, new Vector3(0f, 1f, 0f)); }
        }

        public Vector3 forward
        {
            get { return TMath.Rotate(rotation, new Vector3(0f, 0f, 1f)); }
        }

        // ---- point and direction conversions ----

        public Vector3 TransformPoint(Vector3 p)
        {
            for (Transform t = this; t != null; t = t.parentT)
                p = TMath.Add(TMath.Rotate(t.lr, TMath.Scale(t.ls, p)), t.lp);
            return p;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null)
                p = parentT.InverseTransformPoint(p);
            return TMath.InverseScale(ls, TMath.Rotate(TMath.Inverse(lr), TMath.Sub(p, lp)));
        }

        public Vector3 TransformDirection(Vector3 d) { return TMath.Rotate(rotation, d); }

        public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }

        // ---- moving ----

        public void Translate(Vector3 translation) { position = TMath.Add(position, TransformDirection(translation)); }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        public void Rotate(Vector3 eulers) { lr = TMath.Normalize(TMath.Mul(lr, TMath.Euler(eulers))); }

        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = TMath.AngleAxis(angle, axis);
            position = TMath.Add(point, TMath.Rotate(q, TMath.Sub(position, point)));
            rotation = TMath.Mul(q, rotation);
        }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT))
                return;
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            Lifecycle.Reparent(this, p);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = parentT == null ? new Vector3(1f, 1f, 1f) : parentT.lossyScale;
                ls = TMath.InverseScale(ps, ws);
            }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentT != null)
                    t = t.parentT;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException, where Unity throws
        /// a UnityException saying the transform child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// Only stored and never read here, so it changes no allocation, where Unity uses it as the
        /// capacity of the hierarchy's data.
        /// </summary>
        public int hierarchyCapacity { get; set; }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentT)
                if (ReferenceEquals(t, p))
                    return true;
            return false;
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                    if (c.gameObject.name == part)
                    {
                        next = c;
                        break;
                    }
                if (next == null)
                    return null;
                t = next;
            }
            return t;
        }

        List<Transform> Siblings()
        {
            return parentT != null ? parentT.children : Lifecycle.RootList(gameObject);
        }

        public int GetSiblingIndex()
        {
            List<Transform> s = Siblings();
            return s == null ? 0 : Lifecycle.IndexOf(s, this);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> s = Siblings();
            if (s == null)
                return;
            s.RemoveAt(Lifecycle.IndexOf(s, this));
            if (index < 0)
                index = 0;
            if (index > s.Count)
                index = s.Count;
            s.Insert(index, this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
                yield return children[i];
        }
    }
}
