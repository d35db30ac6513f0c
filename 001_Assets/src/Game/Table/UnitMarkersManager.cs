/*
 * Keeps one marker per unit or base container and lets the player send a unit back to its marked
 * spot. SetMarker works on the selected elements, or on every base and model when nothing is
 * selected. It creates or refreshes markers for elements that moved, and clears unchanged markers
 * only when nothing moved. The marker callbacks are published as observable actions in Start.
 * Moving back goes through the table's undo stack. The selection state is recomputed from the
 * observed selected element on every selection change and after each SetMarker.
 */
using System.Collections.Generic;
using Framework.Extensions;
using Framework.Mvvm;
using Game.Common.BinaryData;
using Game.Common.Data;
using Game.Table.UndoCommands;
using UnityEngine;
using Framework.Common;

namespace Game.Table
{
    public class UnitMarkersManager : ObservableBehaviour
    {
        /// <summary>
        /// Full means nothing is selected; Active or Inactive means a model or container with or
        /// without a marker; Hide covers every other element type.
        /// </summary>
        private enum SelectionState
        {
            Hide = 0,
            Full = 1,
            Inactive = 2,
            Active = 3,
        }

        [SerializeField, Observes(typeof(ElementBinaryData))] private Observer _selectedElementObserver = null;

        [SerializeField] private MarkerVM _clonableMarker = null;
        [SerializeField] private SpriteRenderer _highlighter = null;

        private TableComponents _tc => Locator.Get<TableComponents>();
        
        /// <summary>
        /// Keyed by the element's uniqueId, so an element has at most one marker.
        /// </summary>
        private Dictionary<int, MarkerVM> _allMarkers = new Dictionary<int, MarkerVM>();

        private ObservableAction _setMarker = null;
        private ObservableAction<MarkerModel> _moveElementToPosition = null;
        private ObservableAction<MarkerModel> _highlightElement = null;
        private ObservableAction _hideHighlighter = null;
        
        private Observable<SelectionState> _selectionState = null;

        public UnitMarkersManager() => AddObservablesWithReflections();
#region UNITY
        private void Start()
        {
            _setMarker.Value = SetMarker;
            _moveElementToPosition.Value = MoveElementToPosition;
            _highlightElement.Value = HighlightElement;
            _hideHighlighter.Value = HideHighlighter;

            _selectedElementObserver.AddListener<ElementBinaryData>(OnSelectedElementChanged);
        }
#endregion
        private void SetMarker()
        {
            HideHighlighter();
            
            List<ElementOnTable> allModels;
            if (_tc.TableContent.SelectedModels.Count > 0)
            {
                allModels = _tc.TableContent.SelectedModels;
            }
            else
            {
                allModels = new List<ElementOnTable>(_tc.ModelBases.Elements);
                allModels.AddRange(_tc.Models.Elements);
            }

            var markerVMsToRemove = new List<MarkerVM>();
            var anyMarkerChange = false;
            foreach (var element in allModels)
            {
                if (element == null || !element.IsInteractable) continue;
                switch (element.ElementType)
                {
                    case ElementType.Container:
                    case ElementType.Model:
                    {
                        // Unless exactly one element is selected, models linked to a base
                        // container are skipped, so only the container is marked.
                        if (_tc.TableContent.SelectedModels.Count != 1 && (element as ModelOnTable)?.ModelsBaseContainerLink != null) continue;
                        if (_allMarkers.TryGetValue(element.Model.uniqueId, out var markerVM))
                        {
                            // Compares exact values, so only an element still at its marked spot
                            // counts as unchanged.
                            if (markerVM.Model.x == element.Model.x && markerVM.Model.y == element.Model.y && markerVM.Model.rotation == element.Model.rotation)
                            {
                                markerVMsToRemove.Add(markerVM);
                                continue;
                            }
                        }
                        else
                        {
                            markerVM = Instantiate(_clonableMarker, transform);
                            markerVM.gameObject.SetActive(true);
                            _allMarkers[element.Model.uniqueId] = markerVM;
                        }

                        anyMarkerChange = true;
                        markerVM.Model = new MarkerModel
                        {
                            uniqueId = element.Model.uniqueId,
                            x = element.Model.x,
                            y = element.Model.y,
                            rotation = element.Model.rotation,
                            MarkerX = element.Model.x - Mathf.Sin(element.Model.rotation * Mathf.Deg2Rad) * (element.Model.length * 0.5f),
                            MarkerY = element.Model.y + Mathf.Cos(element.Model.rotation * Mathf.Deg2Rad) * (element.Model.length * 0.5f),
                            ElementsPositionsList = _tc.TableContent.GetElementsPositionsList(new List<ElementOnTable> { element }, false)
                        };
                        break;
                    }
                }
            }

            // Removal happens only when no marker was created or refreshed. Calling SetMarker
            // again on units that have not moved therefore clears their markers, while a single
            // moved unit keeps them all.
            if (!anyMarkerChange)
            {
                foreach (var markerVM in markerVMsToRemove)
                {
                    RemoveMarker(markerVM);
                }
            }
            
            // The marker set may have changed, so the state for the current selection is
            // recomputed.
            OnSelectedElementChanged(_selectedElementObserver.GetValue<ElementBinaryData>());
        }

        private void RemoveMarker(MarkerVM marker)
        {
            HideHighlighter();

            _allMarkers.Remove(marker.Model.uniqueId);
            marker.SafeDestroy();
        }

        private void MoveElementToPosition(MarkerModel marker)
        {
            HideHighlighter();
            var elementBase = GetElementOnTable(marker.uniqueId);
            if (elementBase)
            {
                // The command is built from the element's current positions and is then given the
                // marker's saved list before it runs through the undo stack.
                var command = new MoveRotateElementsCommand(_tc.TableContent.GetElementsPositionsList(new List<ElementOnTable> { elementBase }, true), default);
                command.SetPositionsListSummed(marker.ElementsPositionsList);
                _tc.TableCommandsUndoRedo.ExecuteCommand(command);
                _tc.TableContent.PositionAroundModelModifiers();
            }
        }

        private void HighlightElement(MarkerModel marker)
        {
            var elementBase = GetElementOnTable(marker.uniqueId);
            if (elementBase)
            {
                _highlighter.transform.SetPositionAndRotation2D(elementBase.Model.x, elementBase.Model.y, elementBase.Model.rotation);
                // Highlight size grows with the element: width 250 gives 250 / 10 + 3 = 28.
                _highlighter.size = new Vector2(elementBase.Model.width / 10f + 3f, elementBase.Model.length / 10f + 3f);
                _highlighter.gameObject.SetActive(true);
            }
        }

        private void HideHighlighter() => _highlighter.gameObject.SetActive(false);

        /// <summary>
        /// A marker whose element is no longer on the table is removed here as a side effect, and
        /// null is returned.
        /// </summary>
        private ElementOnTable GetElementOnTable(int uniqueId)
        {
            if (_tc.TableContent.AllElementsOnTable.TryGetValue(uniqueId, out var elementBase))
            {
                return elementBase;
            }

            if (_allMarkers.TryGetValue(uniqueId, out var marker))
            {
                RemoveMarker(marker);
            }

            return null;
        }
        
        private void OnSelectedElementChanged(ElementBinaryData element)
        {
            if (element == null)
            {
                _selectionState.Value = SelectionState.Full;
                return;
            }
            
            switch (element.ElementType)
            {
                case ElementType.Container:
                case ElementType.Model:
                    _selectionState.Value = _allMarkers.ContainsKey(element.uniqueId) ? SelectionState.Active : SelectionState.Inactive;
                    break;
                default:
                    _selectionState.Value = SelectionState.Hide;
                    break;
            }
        }

#region UNITY
        /// <summary>
        /// Releases the selection observer subscribed in Start.
        /// </summary>
        private void OnDestroy()
        {
            _selectedElementObserver.Dispose();
        }
        #endregion
    }
}
