/*
 * Drives the table ground: sizes and textures it from the shared map model, and turns pointer
 * input on the ground and the background into panning, pinch zoom, measuring lines, rectangle
 * selection or, in drawing mode, freehand drawing. LocateServiceModel connects the TouchManagers
 * of both surfaces to OnGroundTouch and takes the model from TableMapService; after that, each
 * model change runs OnModelChange. OnGroundTouch picks one gesture per event in a fixed order. The
 * selection rectangle is built up on move events in _squaredLinesRect and is only converted and
 * applied to elements on release.
 */
using Framework.Assets;
using Framework.Common;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Touch;
using Game.Data;
using UnityEngine;

namespace Game.Table
{
    public class TableGround : ViewModel<TableMapModel>
    {
        private int _groundTextureId;
        /// <summary>
        /// Finger spacing from the last two-finger move; zero means there is no baseline yet, and
        /// it is reset on every press.
        /// </summary>
        private float _previousTwoFingersDistance;
        /// <summary>
        /// Selection rectangle carried from the move events to the release that applies it; its
        /// units change between those two stages.
        /// </summary>
        private Rect _squaredLinesRect;

        /// <summary>
        /// Each access looks the component up again through Locator instead of keeping a reference.
        /// </summary>
        private TableComponents _tc { get { return Locator.Get<TableComponents>(); } }
        private IDataService _dataService { get { return Locator.Get<IDataService>(); } }
        private TableService _tableService { get { return Locator.Get<TableService>(); } }

        public TableGround()
        {
            // TableMapService must already be registered when this object is constructed, because
            // the action is bound here.
            SetAction("ToggleGrid", Locator.Get<TableMapService>().ToggleGrid);
        }

        protected override void SetObservables()
        {
            // With no model yet, both values are published as null.
            Set("Rotated", M?.Rotated);
            Set("HasGrid", M?.HasGrid);
        }

        protected override void LocateServiceModel()
        {
            // Ground and background both lead into OnGroundTouch, so a gesture behaves the same
            // whether it starts on the table or around it.
            var touchGround = _tc.GroundCollider.gameObject.GetOrAddComponent<TouchManager>();
            touchGround.SetTouchDelegate(OnGroundTouch, true);
            touchGround.disablePointerExitHandler = true;

            var touchBackground = _tc.Background.gameObject.GetOrAddComponent<TouchManager>();
            touchBackground.SetTouchDelegate(OnBackgroundTouch, true);
            touchBackground.disablePointerExitHandler = true;

            // Rotated is set back to false on every hookup, and the change is raised so views and
            // OnModelChange get the current values at once.
            Model = Locator.Get<TableMapService>().Model;
            Model.Rotated = false;
            Model.RaiseChange();
        }

        protected override void OnModelChange()
        {
            // The size is in inches, and this block is skipped while either side is zero. Collider
            // and ground take the pixel size as their scale, and the borders add 48 pixels to each
            // dimension.
            if (Model.Width != 0 && Model.Height != 0)
            {
                float groundWidth = Model.Width * LocalConstants.INCH_TO_PIXEL;
                float groundHeight = Model.Height * LocalConstants.INCH_TO_PIXEL;

                Vector3 targetScale = new Vector3(groundWidth, groundHeight, 1);
                _tc.GroundCollider.transform.localScale = targetScale;
                _tc.Ground.transform.localScale = targetScale;
                _tc.TableBorders.sizeDelta = new Vector2(groundWidth + 48, groundHeight + 48);

                // The texture repeats once per 1000 pixels; for example, a ground 2500 pixels wide
                // tiles 2.5 times across.
                _tc.Ground.material.mainTextureScale = new Vector2(groundWidth / 1000, groundHeight / 1000);
                _tc.TableZoom.ResetTableFit();
            }

            // The id is stored before the async load finishes, so another change to the same id
            // starts no second load. A null result leaves the previous texture in place until the
            // id changes.
            if (Model.GroundId != 0 && _groundTextureId != Model.GroundId)
            {
                _groundTextureId = Model.GroundId;
                var source = new AssetSource(_groundTextureId + "_compressed.png", "dlc/grounds/" + _groundTextureId);
                Locator.Get<IAssetService>().CreateAssetAsync<Texture>(source, (t) =>
                {
                    if (t != null) _tc.Ground.material.mainTexture = t;
                });
            }
        }

        private void OnBackgroundTouch(TouchManager touchManager)
        {
            if (touchManager.isMoving)
                OnGroundTouch(touchManager);
            else
                OnGroundTouch(touchManager);
        }

        /// <summary>
        /// Drawing mode takes every event. Otherwise, while moving, the first matching rule wins:
        /// two fingers pan and pinch-zoom; Shift or the middle button pans; spectators, Ctrl/Cmd
        /// drags and mobile double taps measure; everyone else drags a selection box. Press and
        /// release events set baselines, handle taps and finish the box.
        /// </summary>
        private void OnGroundTouch(TouchManager touchManager)
        {
            if (_tc.TableDrawing.IsDrawing)
            {
                _tc.TableDrawing.OnGroundTouchWhileDrawing(touchManager);
            }
            else if (touchManager.isMoving)
            {
                if (Input.touchCount == 2)
                {
                    MoveGround(touchManager.deltaMovementPosition);

                    // Zoom uses the ratio of the new spacing to the old one: 200 to 220 pixels
                    // calls ZoomIn(1.1), and 200 to 180 calls ZoomOut(0.9). The first two-finger
                    // move only records the spacing.
                    var currentDistance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                    if (_previousTwoFingersDistance > 0)
                    {
                        if (_previousTwoFingersDistance < currentDistance)
                        {
                            _tc.TableZoom.ZoomIn(currentDistance / _previousTwoFingersDistance);
                        }
                        else
                        {
                            _tc.TableZoom.ZoomOut(currentDistance / _previousTwoFingersDistance);
                        }
                    }
                    
                    _previousTwoFingersDistance = currentDistance;
                }
                else if (KeyboardHelper.IsShiftPressed() || Input.GetMouseButton(2)) // Shift pressed or middle mouse button is pressed.
                {
                    MoveGround(touchManager.deltaMovementPosition);
                }
                else if (_tableService.IsSpectator()
                         || KeyboardHelper.IsControlOrCommandPressed() // Or ctrl+left mouse button is pressed
                         || touchManager.currentPointerEventData.clickCount == 2 && Locator.Get<Framework.Utils.DeviceService>().IsMobile()
                        ) // Or double touch on mobile for distance.
                {
                    // The drag is divided by the ground parent's scale, so the measured length is
                    // in unzoomed table units; z is cleared so only the flat drag counts, and
                    // Atan2 gives the angle in radians.
                    var dragScaled = (Vector3)(touchManager.currentWorldTouchPosition - touchManager.initialWorldTouchPosition) / _tc.Ground.transform.parent.GetScale();
                    dragScaled.z = 0;

                    var targetAngle = Mathf.Atan2(dragScaled.y, dragScaled.x);

                    _tc.TableContent.DistanceLine(dragScaled.magnitude, targetAngle, 2);
                }
                else if (!_tableService.IsSpectator())
                {
                    // Reached only by non-spectators, since spectators already took the branch
                    // above.
                    _tc.SquaredLine.gameObject.SetActive(true);

                    // The start corner is the press point in the ground collider's local space,
                    // rescaled and shifted by the ground parent's local position; width and height
                    // are the raw world drag since the press.
                    var localPos = _tc.GroundCollider.transform.InverseTransformPoint(touchManager.initialWorldTouchPosition);

                    _squaredLinesRect = new Rect();
                    _squaredLinesRect.x = localPos.x * _tc.GroundCollider.transform.lossyScale.x + _tc.Ground.transform.parent.localPosition.x;
                    _squaredLinesRect.y = localPos.y * _tc.GroundCollider.transform.lossyScale.y + _tc.Ground.transform.parent.localPosition.y;
                    _squaredLinesRect.width = touchManager.currentWorldTouchPosition.x - touchManager.initialWorldTouchPosition.x;
                    _squaredLinesRect.height = touchManager.currentWorldTouchPosition.y - touchManager.initialWorldTouchPosition.y;

                    // On a rotated table, the corner is mirrored through the origin.
                    if (Model.Rotated)
                    {
                        _squaredLinesRect.x *= -1;
                        _squaredLinesRect.y *= -1;
                    }

                    // Negative sizes are turned around so the rectangle always grows right and up:
                    // x 100 with width -30 becomes x 70 with width 30, and the same is done for
                    // height.
                    if (_squaredLinesRect.width < 0)
                    {
                        _squaredLinesRect.width = Mathf.Abs(_squaredLinesRect.width);
                        _squaredLinesRect.x -= _squaredLinesRect.width;
                    }

                    if (_squaredLinesRect.height < 0)
                    {
                        _squaredLinesRect.height = Mathf.Abs(_squaredLinesRect.height);
                        _squaredLinesRect.y -= _squaredLinesRect.height;
                    }

                    _tc.SquaredLine.sizeDelta = _squaredLinesRect.size;
                    _tc.SquaredLine.transform.localPosition = _squaredLinesRect.position;
                }
            }
            else
            {
                if (touchManager.State == TouchManager.States.Down)
                {
                    // A new press drops the old pinch baseline, so the next two-finger move starts
                    // fresh.
                    _previousTwoFingersDistance = 0;
                    _tc.TableContent.SetDistanceLineWorldPosition(touchManager.currentWorldTouchPosition);
                }
                else if (touchManager.State == TouchManager.States.Up)
                {
                    _tc.TableContent.ClearDistanceLine();

                    if (touchManager.isDoubleClick) _tc.TableZoom.ZoomIn(1.3f);

                    // Less than 10 world units between press and release counts as a tap, which
                    // clears linking and selection instead of finishing a box.
                    if (Vector3.Distance(touchManager.initialWorldTouchPosition, touchManager.currentWorldTouchPosition) < 10)
                    {
                        _tc.TableContent.ResetLinking();
                        _tc.TableContent.UnselectAll();
                    }
                    else if (_tc.SquaredLine.gameObject.activeSelf)
                    {
                        // Undoes the rotation mirror and converts the rectangle into the table's
                        // unzoomed, unpanned units to match the element bounds below. Example:
                        // with parent x 100 and scale 2, a rectangle x of 300 becomes (300 - 100)
                        // / 2 = 100.
                        if (Model.Rotated)
                            _squaredLinesRect.center *= -1;

                        _squaredLinesRect.x -= _tc.Ground.transform.parent.localPosition.x;
                        _squaredLinesRect.y -= _tc.Ground.transform.parent.localPosition.y;
                        _squaredLinesRect.x /= _tc.Ground.transform.parent.GetScale();
                        _squaredLinesRect.y /= _tc.Ground.transform.parent.GetScale();
                        _squaredLinesRect.width /= _tc.Ground.transform.parent.GetScale();
                        _squaredLinesRect.height /= _tc.Ground.transform.parent.GetScale();

                        // Box selection replaces the current selection instead of adding to it.
                        _tc.TableContent.UnselectAll();

                        ElementOnTable element;
                        for (int i = 0; i < _tc.Models.Elements.Count; i++)
                        {
                            element = _tc.Models.Elements[i];
                            if (element.IsInteractable)
                            {
                                var bounds = element.transform.GetBounds(_tc.Models.transform);
                                if (_squaredLinesRect.Overlaps(bounds))
                                {
                                    _tc.TableContent.AddToSelectedModels(element);
                                }
                            }
                        }

                        for (int i = 0; i < _tc.Tools.Elements.Count; i++)
                        {
                            element = _tc.Tools.Elements[i];
                            if (element.IsInteractable)
                            {
                                var bounds = element.transform.GetBounds(_tc.Tools.transform);
                                if (_squaredLinesRect.Overlaps(bounds))
                                {
                                    _tc.TableContent.AddToSelectedModels(element);
                                }
                            }
                        }

                        // Scenery is checked through its BoxCollider2D instead of IsInteractable,
                        // so scenery switched off by a locked map is never box-selected.
                        for (int i = 0; i < _tc.Scenics.Elements.Count; i++)
                        {
                            element = _tc.Scenics.Elements[i];
                            if (!element.GetComponent<BoxCollider2D>().enabled) continue;

                            var bounds = element.transform.GetBounds(_tc.Scenics.transform);
                            if (_squaredLinesRect.Overlaps(bounds))
                            {
                                _tc.TableContent.AddToSelectedModels(element);
                            }
                        }

                        // Must run after the model loop: a base is selected only if every model on
                        // it is already selected. A base with no models counts as fully selected.
                        for (int i = 0; i < _tc.ModelBases.Elements.Count; i++)
                        {
                            element = _tc.ModelBases.Elements[i];
                            if (element.IsInteractable)
                            {
                                var bounds = element.transform.GetBounds(_tc.ModelBases.transform);
                                if (_squaredLinesRect.Overlaps(bounds))
                                {
                                    var allWereSelected = true;
                                    var modelBase = (ModelsBaseContainer)element;
                                    foreach (var model in modelBase.ModelsOnTable)
                                    {
                                        if (!_tc.TableContent.SelectedModels.Contains(model))
                                        {
                                            allWereSelected = false;
                                            break;
                                        }
                                    }
                                    if (allWereSelected)
                                        _tc.TableContent.AddToSelectedModels(element);
                                }
                            }
                        }

                        // Refreshes selection state and modifier positions, then hides the box, so
                        // a later release does not enter this branch again.
                        _tc.TableContent.UpdateSelectionState();
                        _tc.TableContent.PositionAroundModelModifiers();
                        _tc.SquaredLine.gameObject.SetActive(false);
                    }
                }
            }
        }

        private void MoveGround(Vector2 delta)
        {
            // Passes the drag delta to SetX and SetY on the ground's parent, then moves the
            // modifiers around the selected models so they follow the table.
            _tc.Ground.transform.parent.SetX(delta.x, true);
            _tc.Ground.transform.parent.SetY(delta.y, true);

            _tc.TableContent.PositionAroundModelModifiers();
        }
    }
}
