// Stand-in for UnityEngine.Transform and RectTransform (engine host, not rebuilt): parent and
// children, positions without rotation. A RectTransform's position is its parent's plus its
// anchoredPosition; its rect follows from sizeDelta and pivot. World units are screen pixels, as
// on a screen-space overlay canvas.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => (parent != null ? parent.position : Vector3.zero) + localPosition;
            set => localPosition = value - (parent != null ? parent.position : Vector3.zero);
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Only adds the position; Unity's TransformPoint also applies rotation and scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => position + point;

        /// <summary>
        /// localPosition is kept, so the world position can move; Unity's SetParent keeps the world
        /// position by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            bool was = gameObject.activeInHierarchy;
            SetParentQuiet(newParent);
            if (was != gameObject.activeInHierarchy) EngineHost.ActiveChanged(gameObject, !was);
        }

        internal void SetParentQuiet(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        internal void TakeOver(Transform old)
        {
            parent = old.parent;
            if (parent != null) parent.children[parent.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (var child in children) child.parent = this;
            localPosition = old.localPosition;
            localScale = old.localScale;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right, in world space.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            var p = position;
            fourCornersArray[0] = p + new Vector3(r.xMin, r.yMin);
            fourCornersArray[1] = p + new Vector3(r.xMin, r.yMax);
            fourCornersArray[2] = p + new Vector3(r.xMax, r.yMax);
            fourCornersArray[3] = p + new Vector3(r.xMax, r.yMin);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local);
            return rect.rect.Contains(local);
        }

        /// <summary>
        /// Always true here, and cam is ignored; Unity returns false when the point cannot reach
        /// the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
