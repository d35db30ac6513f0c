/*
 * Lets the user draw freehand lines on the table ground and shows the running length of the
 * current stroke. TableGround forwards touches here while IsDrawing is on. A touch-down starts a
 * new LineRenderer cloned from a template. Each move past a distance threshold appends a point,
 * adds to the total and updates the distance text. Every new point or clear is also sent to other
 * players as a "Drawing" message, with state 0 for a start, 1 for a continuation or -1 for a
 * clear.
 */
using System;
using Framework.Common;
using Framework.Data;
using Framework.Mvvm;
using Framework.Touch;
using Game.Multiplayer;
using UnityEngine;

namespace Game.Table
{
    public class TableDrawing : ObservableBehaviour
    {
        private readonly Observable<bool> _isDrawing;
        private readonly Observable<bool> _touchDown;
        private readonly Observable<string> _distanceString;
        private readonly ObservableAction _toggleDrawing;
        private readonly ObservableAction _removeDrawing;

        private IMultiplayerServerService _multiplayer;

        /// <summary>
        /// Kept unscaled, in the touch manager's local space, and only moved forward when a point
        /// is drawn, so several small moves add up until one of them passes the threshold.
        /// </summary>
        private Vector2 _lastDrawnLinePos;
        private LineRenderer _currentDrawingLine;
        private float _totalDistance;

        public bool IsDrawing => _isDrawing.Value;

        public TableDrawing()
        {
            // Registers the bound values under their field names with starting values false, false
            // and null; the two actions call ToggleDrawing and RemoveDrawing.
            AddObservable("_isDrawing", ref _isDrawing, false);
            AddObservable("_touchDown", ref _touchDown, false);
            AddObservable("_distanceString", ref _distanceString, null);
            
            AddObservable("_toggleDrawing", ref _toggleDrawing).Value = () => ToggleDrawing();
            AddObservable("_removeDrawing", ref _removeDrawing).Value = () => RemoveDrawing();
        }

        private void Awake()
        {
            // Resolved only once, here; OnGroundTouchWhileDrawing and RemoveDrawing both use it,
            // so they must not run before Awake.
            _multiplayer = Locator.Get<IMultiplayerServerService>();
        }

        public void OnGroundTouchWhileDrawing(TouchManager touchManager)
        {
            // The point is the local touch position scaled by the touch object's local scale; the
            // same x and y are drawn here and sent to the other players.
            float x = touchManager.currentLocalTouchPosition.x * touchManager.transform.localScale.x;
            float y = touchManager.currentLocalTouchPosition.y * touchManager.transform.localScale.y;

            // if the distance between the current touch position and the last drawn position is greater than a tenth of an inch, then draw a line.
            if (touchManager.isMoving)
            {
                // Both positions are scaled before measuring. Example: last (0,0), current
                // (0.3,0), scale 10 gives a distance of 3, which is over 2.54, so a point is added
                // and 3 is added to the total; current (0.2,0) gives 2, so nothing is drawn yet.
                float distanceDelta = Vector2.Distance(_lastDrawnLinePos * (Vector2)touchManager.transform.localScale, touchManager.currentLocalTouchPosition * (Vector2)touchManager.transform.localScale);
                if (distanceDelta > 2.54f)
                {
                    _totalDistance += distanceDelta;
                    CalculateDistanceInInches();
                    DrawLine(1, x, y);
                    _lastDrawnLinePos = touchManager.currentLocalTouchPosition;
                    _multiplayer.SendMessage("Drawing", 1, x, y);
                }
            }
            else
            {
                if (touchManager.State == TouchManager.States.Down)
                {
                    // A press starts a fresh stroke, so the total goes back to zero and the text
                    // shows 0.00'' before any move.
                    _totalDistance = 0;
                    CalculateDistanceInInches();
                    _touchDown.Value = true;
                    DrawLine(0, x, y);
                    _lastDrawnLinePos = touchManager.currentLocalTouchPosition;
                    _multiplayer.SendMessage("Drawing", 0, x, y);
                }
                else if (touchManager.State == TouchManager.States.Up)
                {
                    _touchDown.Value = false;
                }
            }
        }

        private void CalculateDistanceInInches()
        {
            // The inch value is rounded to two decimals and followed by two single quotes. When
            // the preference is 1, a second line holds the total divided by 10; for example,
            // 123.456 gives 12.35cm.
            float distanceInInches = (float)Math.Round(_totalDistance / LocalConstants.INCH_TO_PIXEL, 2);
            string distanceString = distanceInInches.ToString("F2") + "''";

            int useCentimeters = PlayerPrefsProxy.GetInt(LocalConstants.USE_CENTIMETERS, 0);

            if (useCentimeters == 1)
                distanceString += "\n" + Math.Round(_totalDistance / 10f, 2).ToString("F2") + "cm";

            _distanceString.Value = distanceString;
        }

        public void DrawLine(int state, float x, float y)
        {
            // State 0 always starts a new line; any other state continues the current line, or
            // starts one if none exists yet. The clone shares the template's parent, which
            // DestroyLines relies on.
            if (state == 0 || _currentDrawingLine == null)
            {
                _currentDrawingLine = Instantiate(Locator.Get<TableComponents>().LineClonable, Locator.Get<TableComponents>().LineClonable.transform.parent, worldPositionStays: false);
                _currentDrawingLine.gameObject.SetActive(true);
            }

            _currentDrawingLine.positionCount++;
            _currentDrawingLine.SetPosition(_currentDrawingLine.positionCount - 1, new Vector2(x, y));
        }

        private void ToggleDrawing()
        {
            _isDrawing.Value = !_isDrawing.Value;
        }

        private void RemoveDrawing()
        {
            // Tells the other players to clear their lines before the local lines are removed.
            _multiplayer.SendMessage("Drawing", -1, 0, 0);
            DestroyLines();
        }

        public void DestroyLines()
        {
            // Removes every child of the template's parent except the template itself, so all
            // drawn lines go and the template stays for later clones.
            foreach (Transform child in Locator.Get<TableComponents>().LineClonable.transform.parent)
            {
                if (child != Locator.Get<TableComponents>().LineClonable.transform)
                    Destroy(child.gameObject);
            }
        }
    }
}
