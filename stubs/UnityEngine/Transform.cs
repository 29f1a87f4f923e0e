// Stand-in for UnityEngine.Transform and RectTransform: parent/child maths for position,
// rotation (Euler angles in Unity's convention, keeping the angles last set as Unity does),
// scale and sibling order.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal GameObject owner;
        internal Transform parentInternal;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPosition_;
        internal Quaternion localRotation_ = Quaternion.identity;
        internal Vector3 localScale_ = Vector3.one;
        /// <summary>The local Euler angles last set, returned while the rotation is unchanged.</summary>
        internal Vector3? eulerHint;

        public Transform parent { get { return parentInternal; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            if (parentInternal != null) parentInternal.children.Remove(this);
            parentInternal = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
                localScale_ = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.UpdateActivation(owner);
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        /// <summary>
        /// A root always gives 0 here, and SetSiblingIndex below does nothing for it; Unity keeps
        /// an order of root objects within the scene and reports and changes that order.
        /// </summary>
        public int GetSiblingIndex() { return parentInternal == null ? 0 : parentInternal.children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (parentInternal == null) return;
            parentInternal.children.Remove(this);
            parentInternal.children.Insert(Mathf.Clamp(index, 0, parentInternal.children.Count), this);
        }

        public Vector3 localPosition { get { return localPosition_; } set { localPosition_ = value; } }
        public Vector3 localScale { get { return localScale_; } set { localScale_ = value; } }
        public Quaternion localRotation { get { return localRotation_; } set { localRotation_ = value; eulerHint = null; } }

        public Vector3 localEulerAngles
        {
            get
            {
                if (eulerHint.HasValue)
                {
                    Vector3 h = eulerHint.Value;
                    return new Vector3(Mathf.Repeat(h.x, 360f), Mathf.Repeat(h.y, 360f), Mathf.Repeat(h.z, 360f));
                }
                return localRotation_.eulerAngles;
            }
            set { localRotation_ = Quaternion.Euler(value); eulerHint = value; }
        }

        public Vector3 lossyScale { get { return parentInternal == null ? localScale_ : Vector3.Scale(parentInternal.lossyScale, localScale_); } }

        public Quaternion rotation
        {
            get { return parentInternal == null ? localRotation_ : parentInternal.rotation * localRotation_; }
            set { localRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return IsRootRotation() ? localEulerAngles : rotation.eulerAngles; }
            set
            {
                if (IsRootRotation()) localEulerAngles = value;
                else rotation = Quaternion.Euler(value);
            }
        }

        bool IsRootRotation() { return parentInternal == null || Quaternion.Angle(parentInternal.rotation, Quaternion.identity) < 1e-3f; }

        public Vector3 position
        {
            get { return parentInternal == null ? localPosition_ : parentInternal.TransformPoint(localPosition_); }
            set { localPosition_ = parentInternal == null ? value : parentInternal.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public void Rotate(Vector3 axis, float angle)
        {
            Vector3 n = axis.normalized;
            float h = angle * Mathf.PI / 360f, s = Mathf.Sin(h);
            Vector3 e = localEulerAngles;
            localRotation = localRotation_ * new Quaternion(n.x * s, n.y * s, n.z * s, Mathf.Cos(h));
            if (n.x == 0 && n.y == 0) eulerHint = new Vector3(e.x, e.y, e.z + angle * n.z);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// This stub has no anchors or pivot, so the anchored position is simply the local x and y.
        /// In Unity that holds only when the anchors meet at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get { return localPosition_; } set { localPosition_ = new Vector3(value.x, value.y, localPosition_.z); } }
        public Vector2 sizeDelta = new Vector2(100, 100);
        /// <summary>
        /// Always centred on the origin, as if the pivot were (0.5, 0.5) and the size were
        /// sizeDelta. In Unity the rect follows the pivot, and its size also depends on the
        /// anchors.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

        internal override void CopyEngineState(Component src, System.Collections.Generic.Dictionary<Object, Object> map)
        {
            sizeDelta = ((RectTransform)src).sizeDelta;
        }
    }
}
