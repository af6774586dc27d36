// Stand-in for UnityEngine.Transform and RectTransform (Unity cannot be had here): the hierarchy, local and world
// space, and the UI rectangle worked out from anchors, pivot and size as Unity lays it out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 _localPosition;
        [SerializeField] Quaternion _localRotation = Quaternion.identity;
        [SerializeField] Vector3 _localScale = Vector3.one;
        [NonSerialized] Transform _parent;
        [NonSerialized] internal List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }
        /// <summary>
        /// Read-only in this stub, while Unity's eulerAngles and localEulerAngles can also be set.
        /// </summary>
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } }

        /// <summary>
        /// This stub scales by the combined lossyScale along this transform's own axes. Unity
        /// multiplies the full parent matrices, so a non-uniformly scaled parent over a rotated
        /// child gives different results there.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        // In the transform's own space (Unity's default, Space.Self).
        public void Translate(Vector3 translation) { position += TransformDirection(translation); }

        public void Rotate(float x, float y, float z) { _localRotation = _localRotation * Quaternion.Euler(x, y, z); }

        public void Rotate(Vector3 axis, float angle) { rotation = Quaternion.AngleAxis(angle, TransformDirection(axis)) * rotation; }

        // --- Hierarchy ---
        public Transform parent { get { return _parent; } set { SetParent(value, true); } }

        public Transform root
        {
            get { var t = this; while (t._parent != null) t = t._parent; return t; }
        }

        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index) { return _children[index]; }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            // Unity refuses a new parent that is this transform or one of its descendants, but
            // this stub has no such check.
            if (newParent == _parent) return;
            var go = gameObject;
            bool was = go.activeInHierarchy;
            var before = go._live && was ? go.ActiveSubtree() : null;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (_parent != null) _parent._children.Remove(this);
            _parent = newParent;
            if (newParent != null) newParent._children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = _parent == null ? Vector3.one : _parent.lossyScale;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (!go._live || was == go.activeInHierarchy) return;
            if (was) GameObject.Deactivate(before);
            else go.ActivateSubtree();
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform is left where it is here, although in Unity root transforms also
            // have a sibling order within the scene.
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Insert(Mathf.Clamp(index, 0, _parent._children.Count), this);
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t._children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string path) { return Find(path); }

        public bool IsChildOf(Transform other)
        {
            for (var t = this; t != null; t = t._parent) if (t == other) return true;
            return false;
        }

        /// <summary>
        /// This enumerates a copy of the child list, so children that are reparented or destroyed
        /// during the loop are still visited. Unity's enumerator walks the live child indices
        /// instead.
        /// </summary>
        public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }

        // Hands this transform's place, values and children to a replacement (AddComponent<RectTransform>).
        internal void MoveTo(Transform other)
        {
            other._gameObject = _gameObject;
            other._localPosition = _localPosition;
            other._localRotation = _localRotation;
            other._localScale = _localScale;
            other._parent = _parent;
            if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = other;
            other._children = _children;
            foreach (var c in _children) c._parent = other;
            _children = new List<Transform>();
            _destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 _sizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 _pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return _anchorMin; } set { var a = anchoredPosition; _anchorMin = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get { return _anchorMax; } set { var a = anchoredPosition; _anchorMax = value; anchoredPosition = a; } }
        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }
        public Vector2 pivot { get { return _pivot; } set { _pivot = value; } }

        // Where anchoredPosition is measured from, in the parent's local space.
        Vector2 AnchorReference()
        {
            var p = parent as RectTransform;
            if (p == null) return Vector2.zero;
            var r = p.rect;
            return r.min + Vector2.Scale(r.size, _anchorMin) + Vector2.Scale(Vector2.Scale(r.size, _anchorMax - _anchorMin), _pivot);
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference(); }
            set { var v = AnchorReference() + value; localPosition = new Vector3(v.x, v.y, localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                var p = parent as RectTransform;
                var size = _sizeDelta + (p == null ? Vector2.zero : Vector2.Scale(p.rect.size, _anchorMax - _anchorMin));
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            // An array shorter than four elements throws here, whereas Unity logs an error and
            // returns.
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
