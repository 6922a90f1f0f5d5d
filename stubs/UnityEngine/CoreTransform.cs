// Stand-in for UnityEngine.Transform and RectTransform: local pose composed through the parent chain,
// children in sibling order. UI objects live on overlay canvases, so their world position is in screen pixels.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal Transform Root { get { return parentT is null ? this : parentT.Root; } }

        public Vector3 position
        {
            get { return parentT is null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT is null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT is null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        /// <summary>
        /// Scales are multiplied axis by axis up the chain and the parents' rotations are ignored.
        /// Unity's lossyScale takes a rotated parent into account. For a child turned 90 degrees
        /// about z under a parent scaled (2, 1, 1), this gives (2, 1, 1), while Unity gives about
        /// (1, 2, 1).
        /// </summary>
        public Vector3 lossyScale { get { return parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentT is null ? local : parentT.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 p = parentT is null ? world : parentT.InverseTransformPoint(world);
            p = Quaternion.Inverse(localRotation) * (p - localPosition);
            Vector3 s = localScale;
            return new Vector3(s.x == 0 ? 0 : p.x / s.x, s.y == 0 ? 0 : p.y / s.y, s.z == 0 ? 0 : p.z / s.z);
        }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, while Unity
        /// throws its own UnityException.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p is null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            Host.ActiveChanged(gameObject, was);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { if (!(parentT is null)) SetSiblingIndex(parentT.children.Count - 1); }

        public void SetSiblingIndex(int index)
        {
            // With no parent nothing moves, which also holds for SetAsFirstSibling and
            // SetAsLastSibling, whereas Unity reorders a root object among the scene's root
            // objects.
            if (parentT is null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(Math.Max(0, Math.Min(index, parentT.children.Count)), this);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }

        protected internal override void CopyFrom(Component source, Func<Object, Object> remap)
        {
            var s = (Transform)source;
            localPosition = s.localPosition;
            localRotation = s.localRotation;
            localScale = s.localScale;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        // Anchors sit at the parent's pivot, so the anchored position is the local offset.
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }

        internal bool ContainsScreenPoint(Vector2 p)
        {
            Vector3 s = lossyScale;
            float w = Math.Abs(sizeDelta.x * s.x), h = Math.Abs(sizeDelta.y * s.y);
            Vector3 c = position + new Vector3((0.5f - pivot.x) * w, (0.5f - pivot.y) * h, 0);
            return Math.Abs(p.x - c.x) <= w / 2 && Math.Abs(p.y - c.y) <= h / 2;
        }

        protected internal override void CopyFrom(Component source, Func<Object, Object> remap)
        {
            base.CopyFrom(source, remap);
            if (source is RectTransform s) { pivot = s.pivot; sizeDelta = s.sizeDelta; }
        }
    }
}
