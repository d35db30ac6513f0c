/*
 * Zooms and pans the table by scaling the ground's parent transform, clamped between a fit-to-view
 * minimum and 20. Each zoom step keeps the point under a given position fixed: it measures that
 * point in local space before and after scaling and shifts the parent by the difference. Buttons
 * zoom around the origin, while touch and scroll wheel zoom around the pointer. After each change
 * modifier positions are recomputed, and IsFitted records whether the table was last left in its
 * fitted state.
 */
using Framework.Common;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Touch;
using UnityEngine;

namespace Game.Table
{
    public class TableZoom : ObservableBehaviour
    {
        public TableZoom()
        {
            SetAction("ZoomIn", () => ZoomIn());
            SetAction("ZoomOut", () => ZoomOut());
            SetAction("ResetTableFit", () => ResetTableFit());
        }

        public bool IsFitted { get; private set; }

        private TableComponents _tc => Locator.Get<TableComponents>();

        public void ZoomIn()
        {
            ZoomIn(1.4f, Vector3.zero);
        }

        public void ZoomOut()
        {
            ZoomOut(0.4f, Vector3.zero);
        }

        public void ResetTableFit()
        {
            _tc.Ground.transform.parent.SetPosition2D(0, 0);
            _tc.Ground.transform.parent.SetScale(GetTableMinScale());
            _tc.TableContent.PositionAroundModelModifiers();
            IsFitted = true;
        }

        /// <summary>
        /// This is the scale at which the ground fits inside the parent's rect on both axes, taken
        /// as the smaller of the width and height ratios. Example: a 1000 by 600 rect with ground
        /// scale 50 by 40 gives min(20, 15) = 15.
        /// </summary>
        public float GetTableMinScale()
        {
            return Mathf.Min((_tc.Ground.transform.parent.transform as RectTransform).rect.width / _tc.Ground.transform.localScale.x,
                (_tc.Ground.transform.parent.transform as RectTransform).rect.height / _tc.Ground.transform.localScale.y);
        }

        public void ZoomIn(float scale)
        {
            ZoomIn(scale, TouchManager.GetTouchPosition());
        }

        private void ZoomIn(float scale, Vector3 centerPoint)
        {
            float mapInvert = 1;
            // The shift direction is negated while the map is rotated.
            if (Locator.Get<TableMapService>().Model.Rotated) mapInvert = -1;

            // The center is measured in local space before and after scaling, and the difference
            // times the new scale goes to SetX/SetY with true, so the point under centerPoint
            // stays in place.
            var pointBeforeScale = _tc.Ground.transform.parent.InverseTransformPoint(centerPoint);

            // Zoom-in is capped at scale 20; for example, 15 × 1.4 = 21 is clamped to 20.
            _tc.Ground.transform.parent.SetScale(Mathf.Min(_tc.Ground.transform.parent.GetScale() * scale, 20));

            var pointAfterScale = _tc.Ground.transform.parent.InverseTransformPoint(centerPoint);
            _tc.Ground.transform.parent.SetX((mapInvert * (pointAfterScale.x - pointBeforeScale.x)) * _tc.Ground.transform.parent.GetScale(), true);
            _tc.Ground.transform.parent.SetY((mapInvert * (pointAfterScale.y - pointBeforeScale.y)) * _tc.Ground.transform.parent.GetScale(), true);

            _tc.TableContent.PositionAroundModelModifiers();
            IsFitted = false;
        }

        public void ZoomOut(float scale)
        {
            ZoomOut(scale, TouchManager.GetTouchPosition());
        }

        private void ZoomOut(float scale, Vector3 centerPoint)
        {
            float mapInvert = 1;
            if (Locator.Get<TableMapService>().Model.Rotated) mapInvert = -1;

            var pointBeforeScale = _tc.Ground.transform.parent.InverseTransformPoint(centerPoint);

            // Zoom-out never goes below the fit scale, so the table cannot shrink smaller than the
            // view.
            _tc.Ground.transform.parent.SetScale(Mathf.Max(_tc.Ground.transform.parent.GetScale() * scale,
                GetTableMinScale()));

            var pointAfterScale = _tc.Ground.transform.parent.InverseTransformPoint(centerPoint);
            _tc.Ground.transform.parent.SetX((mapInvert * (pointAfterScale.x - pointBeforeScale.x)) * _tc.Ground.transform.parent.GetScale(), true);
            _tc.Ground.transform.parent.SetY((mapInvert * (pointAfterScale.y - pointBeforeScale.y)) * _tc.Ground.transform.parent.GetScale(), true);

            // Reaching the minimum snaps back to the centered fit, but not while two or more
            // touches are down, so a pinch in progress is not interrupted. Otherwise IsFitted is
            // left unchanged here.
            if (_tc.Ground.transform.parent.GetScale() <= GetTableMinScale() && Input.touchCount < 2)
                ResetTableFit();

            _tc.TableContent.PositionAroundModelModifiers();
        }

        /// <summary>
        /// The scroll wheel zooms only when the pointer is over the background, the ground
        /// collider, or an object whose grandparent or great-grandparent is the ground collider's
        /// parent. Each notch steps by 1.1 in or 0.9 out around the pointer.
        /// </summary>
        public void Update()
        {
            var pointerEnter = ExtendedStandaloneInputModule.Instance.GetPointerEventData().pointerEnter;

            if (pointerEnter != null)
                if (pointerEnter == _tc.Background || pointerEnter == _tc.GroundCollider.gameObject ||
                    (pointerEnter.transform.parent != null &&
                     pointerEnter.transform.parent.parent == _tc.GroundCollider.transform.parent) ||
                    (pointerEnter.transform.parent != null && pointerEnter.transform.parent.parent != null &&
                     pointerEnter.transform.parent.parent.parent == _tc.GroundCollider.transform.parent))
                {
                    float scrollDelta = Input.GetAxis("Mouse ScrollWheel");
                    if (scrollDelta > 0)
                    {
                        //scroll up
                        ZoomIn(1.1f, TouchManager.GetTouchPosition());
                    }
                    else if (scrollDelta < 0)
                    {
                        //scroll down
                        ZoomOut(0.9f, TouchManager.GetTouchPosition());
                    }
                }
        }
    }
}
