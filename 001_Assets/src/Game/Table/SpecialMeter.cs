/*
 * A two-handle measuring tool placed on the table. Handle positions are stored in Model.info as
 * "x1_y1_x2_y2" in en-US number format. OnModelChange reparses that text only when it differs from
 * the last string this object applied or wrote. A drag moves the touched handle and redraws the
 * bar. It also creates, on the first movement, an undo command holding the starting positions. On
 * release, the new positions are written to Model.info and the command runs through the table's
 * undo manager. SetBarAndText places the bar between the handles and shows distance and angle.
 */
using System;
using System.Globalization;

using Framework.Touch;
using Framework.Common;
using Framework.Data;
using Framework.Extensions;
using Framework.Tweens;
using Game.Data;
using Game.Table.UndoCommands;

using TMPro;

using UnityEngine;

namespace Game.Table
{
    public class SpecialMeter : ElementOnTable
    {
        [SerializeField] private TouchManager _circle1;
        [SerializeField] private TouchManager _circle2;

        [SerializeField] private Transform _bar;
        [SerializeField] private TMP_Text _text;

        /// <summary>
        /// A fixed en-US format keeps '.' as the decimal separator in every locale, so the
        /// '_'-joined text is written and parsed the same way everywhere.
        /// </summary>
        static IFormatProvider culture = new CultureInfo("en-US").NumberFormat;

        private SpriteRenderer _barSpriteRenderer;
        private BoxCollider2D _barBoxCollider2d;

        /// <summary>
        /// Last position text applied or written here; comparing it with Model.info skips reparsing
        /// this object's own writes.
        /// </summary>
        private string _positionsInfo;
        private MoveSpecialMeterCirclesCommand _moveCommand;

        protected override void LocateServiceModel()
        {
            _circle1.SetTouchDelegate(OnCircleTouch, true);
            _circle2.SetTouchDelegate(OnCircleTouch, true);
            _barSpriteRenderer = _bar.GetComponent<SpriteRenderer>();
            _barBoxCollider2d = _bar.GetComponent<BoxCollider2D>();
        }

        protected override void OnModelChange()
        {
            if (_positionsInfo != Model.info)
            {
                // Handles snap into place on the first load, when nothing was applied yet, and
                // animate on later changes.
                ParseCirclesPosition(!string.IsNullOrEmpty(_positionsInfo));
                _positionsInfo = Model.info;
            }
            base.OnModelChange();
        }

        private void OnCircleTouch(TouchManager touchManager)
        {
            // Spectators cannot move the handles.
            if (!Locator.Get<IDataService>().PlayerBasicData.isSpectator)
            {
                if (touchManager.isMoving)
                {
                    if (_moveCommand == null)
                    {
                        // The command is created once per drag, before this movement is applied,
                        // so it holds the positions from the start of the drag.
                        _moveCommand = new MoveSpecialMeterCirclesCommand(Model.uniqueId, GetCirclesPositionString());
                    }
                    // The touch delta is divided by the scale of the grandparent transform, and
                    // its sign is flipped when the table map is rotated, so the handle follows the
                    // pointer.
                    var movements = (touchManager.deltaMovementPosition / transform.parent.parent.transform.GetScale());
                    if (Locator.Get<TableMapService>().Model.Rotated)
                    {
                        movements *= -1;
                    }
                    touchManager.transform.SetX(movements.x, true);
                    touchManager.transform.SetY(movements.y, true);
                    
                    Locator.Get<TableComponents>().TableContent.PositionAroundModelModifiers();
                    SetBarAndText();
                }
                else if (touchManager.State == TouchManager.States.Up && _moveCommand != null)
                {
                    // Setting _positionsInfo together with Model.info makes the next OnModelChange
                    // see them equal and not reparse.
                    Model.info = _positionsInfo = GetCirclesPositionString();
                    _moveCommand.SetPositionInfo(_positionsInfo);
                    Locator.Get<TableComponents>().TableCommandsUndoRedo.ExecuteCommand(_moveCommand);
                    _moveCommand = null;
                }
            }
        }

        private string GetCirclesPositionString()
        {
            return _circle1.transform.GetX().ToString(culture) + "_" + _circle1.transform.GetY().ToString(culture) + "_" + _circle2.transform.GetX().ToString(culture) + "_" + _circle2.transform.GetY().ToString(culture);
        }

        private void ParseCirclesPosition(bool tween)
        {
            // Text that is not exactly four non-empty '_'-separated parts leaves the handles
            // unchanged; a part that fails to parse is logged, and it and any later coordinates
            // stay 0 but are still applied.
            if (!string.IsNullOrEmpty(Info))
            {
                string[] split = Info.Split("_", StringSplitOptions.None);
                if (split.Length == 4 && !string.IsNullOrEmpty(split[0]) && !string.IsNullOrEmpty(split[1]) && !string.IsNullOrEmpty(split[2]) && !string.IsNullOrEmpty(split[3]))
                {
                    float x1 = 0, y1 = 0, x2 = 0, y2 = 0;
                    try
                    {
                        x1 = float.Parse(split[0], NumberStyles.Float, culture);
                        y1 = float.Parse(split[1], NumberStyles.Float, culture);
                        x2 = float.Parse(split[2], NumberStyles.Float, culture);
                        y2 = float.Parse(split[3], NumberStyles.Float, culture);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(Info + " " + "Special Meter Error: " + e);
                    }

                    if (tween)
                    {
                        var tweener = _circle1.gameObject.GetOrAddComponent<Tweener>();
                        // Any running tween on each handle is stopped first, and SetBarAndText
                        // runs on every update so the bar follows the moving handles.
                        tweener.TweenerManager.StopTween(true);
                        tweener.TweenerManager.Tween(0.25f, 0f).MoveToX(x1).MoveToY(y1).SetUpdateDelegate(SetBarAndText, true);

                        var tweener2 = _circle2.gameObject.GetOrAddComponent<Tweener>();
                        tweener2.TweenerManager.StopTween(true);
                        tweener2.TweenerManager.Tween(0.25f, 0f).MoveToX(x2).MoveToY(y2).SetUpdateDelegate(SetBarAndText, true);
                    }
                    else
                    {
                        _circle1.transform.SetX(x1, false);
                        _circle1.transform.SetY(y1, false);
                        _circle2.transform.SetX(x2, false);
                        _circle2.transform.SetY(y2, false);
                        SetBarAndText();
                    }
                }
            }
        }

        private void SetBarAndText()
        {
            var distance = Vector2.Distance(_circle1.transform.localPosition, _circle2.transform.localPosition);

            // The angle of the vector from handle 1 to handle 2 is turned back a quarter turn so
            // the bar's vertical axis lies along it, then wrapped into [0, 2π); e.g. handle 2
            // directly right of handle 1 gives atan2 0, then -π/2, then 3π/2, shown as 270°.
            float rotation = Mathf.Atan2(_circle2.transform.localPosition.y - _circle1.transform.localPosition.y, _circle2.transform.localPosition.x - _circle1.transform.localPosition.x);
            rotation -= Mathf.PI * 0.5f;
            rotation = (rotation + Mathf.PI * 2f) % (Mathf.PI * 2f);

            // The bar is centered at the midpoint of the two handles.
            _bar.transform.SetX(_circle1.transform.localPosition.x + (_circle2.transform.localPosition.x - _circle1.transform.localPosition.x) * 0.5f, false);
            _bar.transform.SetY(_circle1.transform.localPosition.y + (_circle2.transform.localPosition.y - _circle1.transform.localPosition.y) * 0.5f, false);

            // The bar is one inch wide and as long as the gap, and the collider gets the same size
            // so the whole bar can be touched.
            _barSpriteRenderer.size = _barBoxCollider2d.size = new Vector2(LocalConstants.INCH_TO_PIXEL, distance);
            _bar.transform.SetRotation2D(rotation * Mathf.Rad2Deg, false);
            _circle1.transform.SetRotation2D(rotation * Mathf.Rad2Deg, false);
            _circle2.transform.SetRotation2D(rotation * Mathf.Rad2Deg, false);
            // The label is counter-rotated so the text stays upright whatever the bar's angle.
            _text.transform.SetRotation2D(-_circle1.transform.GetRotation2D(), false);

            // Inches are rounded to one decimal; centimeters treat 10 units as 1 cm, e.g. a gap of
            // 254 shows 25.4cm; the angle is shown in whole degrees.
            _text.text = Math.Round(distance / LocalConstants.INCH_TO_PIXEL, 1) + "''";
            if (PlayerPrefsProxy.GetInt(LocalConstants.USE_CENTIMETERS, 0) == 1)
            {
                _text.text += "\n" + Math.Round(distance / 10f, 1) + "cm";
            }
            _text.text += "\n" + Mathf.Round(rotation * Mathf.Rad2Deg) + "°";
        }
    }
}
