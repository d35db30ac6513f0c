/*
 * Drives the activate/deactivate control for units on the table. It follows the selected element
 * to choose one of four control states. From the current selection, or from every model base and
 * model when nothing is selected, it builds one ModelsActivation message and sends it to the room.
 * ModelsActivation applies a received id list to the table elements and then refreshes the control
 * state.
 */
using System.Collections.Generic;
using Framework.Common;
using Framework.Common.Data;
using Framework.Mvvm;
using Game.Common.BinaryData;
using Game.Common.Data;
using Game.Multiplayer;
using UnityEngine;

namespace Game.Table
{
    public class UnitActivationManager : ObservableBehaviour
    {
        /// <summary>
        /// Holds the currently selected element, or null when nothing is selected.
        /// </summary>
        [ObservesAttribute(typeof(ElementBinaryData))] [SerializeField]
        private Observer _selectedElementObserver;

        [SerializeField] private SpriteRenderer _clonableActivation;
        public SpriteRenderer ClonableActivation => _clonableActivation;
        private ObservableAction _setActivation;

        private Observable<SelectionState> _selectionState;

        private TableComponents _tc => Locator.Get<TableComponents>();

        public UnitActivationManager()
        {
            AddObservablesWithReflections();
        }

        private void Start()
        {
            // The action and the selection listener are hooked in Start; OnDestroy disposes the
            // observer.
            _setActivation.Value = SetActivation;

            _selectedElementObserver.AddListener<ElementBinaryData>(OnSelectedElementChanged);
        }

        /// <summary>
        /// Null means no selection, which gives Full. A model or container shows Active when its
        /// activated flag is 1 and Inactive otherwise, and any other element type hides the
        /// control.
        /// </summary>
        private void OnSelectedElementChanged(ElementBinaryData element)
        {
            if (element == null)
            {
                _selectionState.Value = SelectionState.Full;
                return;
            }

            var elementType = element.ElementType;
            if (elementType == ElementType.Model || elementType == ElementType.Container)
            {
                _selectionState.Value = element.activated == 1 ? SelectionState.Active : SelectionState.Inactive;
            }
            else
            {
                _selectionState.Value = SelectionState.Hide;
            }
        }

        private enum SelectionState
        {
            Hide,
            Full,
            Inactive,
            Active
        }

        /// <summary>
        /// Targets the selection, or all model bases plus models when nothing is selected; only
        /// interactable models and containers are counted.
        /// </summary>
        private void SetActivation()
        {
            List<ElementOnTable> allSelected;

            if (_tc.TableContent.SelectedModels.Count > 0)
                allSelected = _tc.TableContent.SelectedModels;
            else
            {
                allSelected = new List<ElementOnTable>(_tc.ModelBases.Elements);
                allSelected.AddRange(_tc.Models.Elements);
            }

            var activateList = new List<int>();
            var deactivateList = new List<int>();
            foreach (var element in allSelected)
            {
                if (element == null)
                    continue;
                if (!element.IsInteractable)
                    continue;
                var elementType = element.ElementType;
                if (!(elementType == ElementType.Model || elementType == ElementType.Container))
                    continue;
                // With exactly one selection, or for an element not linked to a base container,
                // the activation sprite decides: shown means deactivate, hidden means activate. In
                // a larger set, linked models can only be deactivated, and only when their
                // activated flag is 1.
                if (_tc.TableContent.SelectedModels.Count == 1 || !((element as ModelOnTable)?.ModelsBaseContainerLink != null))
                {
                    if (element.ActivationSpriteRenderer != null && element.ActivationSpriteRenderer.gameObject.activeSelf)
                    {
                        deactivateList.Add(element.Model.uniqueId);
                        continue;
                    }

                    activateList.Add(element.Model.uniqueId);
                }
                else
                {
                    if (element.Model.activated == 1)
                        deactivateList.Add(element.Model.uniqueId);
                }
            }

            // Activation takes precedence: if anything is to be activated, only those ids go out
            // with 1; otherwise the deactivate list goes with 0. For example, three selected
            // models with two showing the sprite send just the third with 1, and an empty result
            // sends an empty list with 0.
            var activate = activateList.Count > 0 ? 1 : 0;
            var uniqueIds = new ListIntBinaryData
            {
                ints = activateList.Count > 0 ? activateList : deactivateList
            };

            Locator.Get<IMultiplayerServerService>().SendMessage("ModelsActivation", uniqueIds.GetBinaryData(), activate);
        }

        /// <summary>
        /// Sets activated on each listed model or container on the table, skipping unknown ids and
        /// other element types, then recomputes the control state from the current selection.
        /// </summary>
        public void ModelsActivation(List<int> uniqueIds, int activated)
        {
            foreach (var uniqueId in uniqueIds)
            {
                if (_tc.TableContent.AllElementsOnTable.TryGetValue(uniqueId, out var e))
                {
                    var elementType = e.ElementType;
                    if (elementType == ElementType.Model || elementType == ElementType.Container)
                    {
                        e.Model.activated = activated;
                        e.Model.RaiseChange();
                    }
                }
            }

            OnSelectedElementChanged(_selectedElementObserver.GetValue<ElementBinaryData>());
        }

        /// <summary>
        /// Releases the observer that Start added the listener to.
        /// </summary>
        private void OnDestroy()
        {
            _selectedElementObserver.Dispose();
        }
    }
}
