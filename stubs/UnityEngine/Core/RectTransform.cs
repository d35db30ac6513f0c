// Stand-in for the Unity engine (UnityEngine.RectTransform): anchors, pivot, size and a rect computed from the parent's rect.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f), _anchoredPosition;
        private float _z;

        private RectTransform() { }

        private Rect ParentRect => parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);

        public Vector2 anchorMin { get => _anchorMin; set => Change(ref _anchorMin, value); }
        public Vector2 anchorMax { get => _anchorMax; set => Change(ref _anchorMax, value); }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }
        public Vector2 sizeDelta { get => _sizeDelta; set => Change(ref _sizeDelta, value); }

        // A changed size is announced with OnRectTransformDimensionsChange to this object and those under it.
        private void Change(ref Vector2 field, Vector2 value)
        {
            if (field.Equals(value)) return;
            field = value;
            if (gameObject != null) DimensionsChanged(this);
        }
        private static void DimensionsChanged(Transform t)
        {
            foreach (var mb in t.gameObject.GetComponents<MonoBehaviour>()) if (mb._awoken) Lifecycle.Call(mb, "OnRectTransformDimensionsChange");
            foreach (var child in t.Children.ToArray()) if (child is RectTransform) DimensionsChanged(child);
        }
        public Vector2 anchoredPosition { get => _anchoredPosition; set => _anchoredPosition = value; }
        public Vector3 anchoredPosition3D
        {
            get => new Vector3(_anchoredPosition.x, _anchoredPosition.y, _z);
            set { _anchoredPosition = value; _z = value.z; }
        }

        public Rect rect
        {
            get
            {
                var ps = ParentRect.size;
                var size = new Vector2(ps.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, ps.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        // The point in the parent's rect that anchoredPosition is measured from.
        private Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                return new Vector2(pr.x + pr.width * Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x),
                    pr.y + pr.height * Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
            }
        }

        public override Vector3 localPosition
        {
            get { var r = AnchorReference; return new Vector3(r.x + _anchoredPosition.x, r.y + _anchoredPosition.y, _z); }
            set { var r = AnchorReference; _anchoredPosition = new Vector2(value.x - r.x, value.y - r.y); _z = value.z; }
        }

        public Vector2 offsetMin
        {
            get => _anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
            set
            {
                var d = value - offsetMin;
                sizeDelta -= d;
                _anchoredPosition += Vector2.Scale(d, Vector2.one - _pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => _anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
            set
            {
                var d = value - offsetMax;
                sizeDelta += d;
                _anchoredPosition += Vector2.Scale(d, _pivot);
            }
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
