// Stand-in for the Unity engine (UnityEngine): Canvas, CanvasGroup, CanvasRenderer and the RectTransform helpers of the UI.
// Nothing is drawn; the values are kept.
using System;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [field: SerializeField] public bool overrideSorting { get; set; }
        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
        [field: SerializeField] public int sortingOrder { get; set; }
    }

    public sealed class CanvasRenderer : Component { }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get => m_Alpha; set { if (m_Alpha != value) { m_Alpha = value; Changed(); } } }
        public bool interactable { get => m_Interactable; set { if (m_Interactable != value) { m_Interactable = value; Changed(); } } }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set { if (m_BlocksRaycasts != value) { m_BlocksRaycasts = value; Changed(); } } }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set { if (m_IgnoreParentGroups != value) { m_IgnoreParentGroups = value; Changed(); } } }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => blocksRaycasts;

        // Unity sends OnCanvasGroupChanged to the scripts of the group's hierarchy when a value changes.
        private void Changed()
        {
            if (gameObject == null || !gameObject.activeInHierarchy) return;
            foreach (var mb in gameObject.GetComponentsInChildren<MonoBehaviour>())
                if (Lifecycle.Has(mb, "OnCanvasGroupChanged")) Lifecycle.Call(mb, "OnCanvasGroupChanged");
        }
    }

    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0, All = -1, AnchoredPositionX = 2, AnchoredPositionY = 4, AnchoredPositionZ = 8, Rotation = 16,
        ScaleX = 32, ScaleY = 64, ScaleZ = 128, AnchorMinX = 256, AnchorMinY = 512, AnchorMaxX = 1024, AnchorMaxY = 2048,
        SizeDeltaX = 4096, SizeDeltaY = 8192, PivotX = 16384, PivotY = 32768,
        AnchoredPosition = AnchoredPositionX | AnchoredPositionY, AnchoredPosition3D = AnchoredPosition | AnchoredPositionZ,
        Scale = ScaleX | ScaleY | ScaleZ, AnchorMin = AnchorMinX | AnchorMinY, AnchorMax = AnchorMaxX | AnchorMaxY,
        Anchors = AnchorMin | AnchorMax, SizeDelta = SizeDeltaX | SizeDeltaY, Pivot = PivotX | PivotY
    }

    // Only marks properties as driven in the editor: nothing to do here.
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
        public void Clear() { }
    }

    public sealed class RectTransformUtility
    {
        // The screen point's ray (from the camera, or straight into the screen without one) meets the rect's plane.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            var origin = cam != null ? cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f)) : new Vector3(screenPoint.x, screenPoint.y, -100f);
            // Every ray here runs along the camera's forward axis. Unity casts through the screen
            // point instead (cam.ScreenPointToRay), so with a perspective camera, points away from
            // the screen centre land elsewhere in Unity.
            var direction = cam != null ? cam.transform.forward : Vector3.forward;
            var normal = rect.rotation * Vector3.back;
            var denominator = Vector3.Dot(direction, normal);
            if (Mathf.Abs(denominator) < 1e-6f) return false;
            var distance = Vector3.Dot(rect.position - origin, normal) / denominator;
            localPoint = rect.InverseTransformPoint(origin + direction * distance);
            return true;
        }
    }
}
