/*
 * Binds a reformation panel to the selected table element. When the observed element is an
 * interactable ModelsBaseContainer, OnChange publishes its columns, its rows and whether it uses
 * formation space, and seeds the editable column and row values. Any other element clears the
 * selection and closes the submenu. The toggle actions flip flags. Reform issues a
 * ModelBaseContainerResizeCommand through the undo/redo stack only when the edited grid or
 * formation-space flag differs, and closes the submenu either way.
 */
using Framework.Common;
using Framework.Mvvm;
using Game.Table.UndoCommands;
using UnityEngine;

namespace Game.Table
{
    public class ReformationBinder : ObservableBehaviour
    {
        [Observes(typeof(ElementOnTable))]
        [SerializeField]
        private Observer _baseElement;

        private Observable<bool> _isBaseContainerSelected;
        private Observable<bool> _submenuVisible;
        private Observable<bool> _onlyBase;
        private Observable<int> _columns;
        private Observable<int> _newColumns;
        private Observable<int> _rows;
        private Observable<int> _newRows;
        private Observable<bool> _hasFormationSpace;
        private ObservableAction _reform;
        private ObservableAction _toggleSubmenu;
        private ObservableAction _toggleFormationSpace;
        private ObservableAction _toggleOnlyBase;

        private ModelsBaseContainer _modelsBaseContainer;

        /// <summary>
        /// Registers each observable and action under its field name. Flags start false and counts
        /// start at 0 until an element arrives.
        /// </summary>
        public ReformationBinder()
        {
            AddObservable(nameof(_isBaseContainerSelected), ref _isBaseContainerSelected, false);
            AddObservable(nameof(_onlyBase), ref _onlyBase, false);
            AddObservable(nameof(_columns), ref _columns, 0);
            AddObservable(nameof(_newColumns), ref _newColumns, 0);
            AddObservable(nameof(_rows), ref _rows, 0);
            AddObservable(nameof(_newRows), ref _newRows, 0);
            AddObservable(nameof(_hasFormationSpace), ref _hasFormationSpace, false);
            AddObservable(nameof(_reform), ref _reform).Value = Reform;
            AddObservable(nameof(_submenuVisible), ref _submenuVisible, false);
            AddObservable(nameof(_toggleSubmenu), ref _toggleSubmenu).Value = ToggleSubmenu;
            AddObservable(nameof(_toggleFormationSpace), ref _toggleFormationSpace).Value = ToggleFormationSpace;
            AddObservable(nameof(_toggleOnlyBase), ref _toggleOnlyBase).Value = ToggleOnlyBase;
        }

        private void Start()
        {
            _baseElement.AddListener<ElementOnTable>(OnChange);
        }

        private void OnChange(ElementOnTable element)
        {
            // The cast gives null for any other element type or for no element.
            this._modelsBaseContainer = element as ModelsBaseContainer;
            if (this._modelsBaseContainer != null && this._modelsBaseContainer.IsInteractable)
            {
                _isBaseContainerSelected.Value = true;
                // The current and editable counts start equal, so Reform does nothing until a
                // count or the formation-space flag is changed.
                _columns.Value = _newColumns.Value = _modelsBaseContainer.Columns;
                _rows.Value = _newRows.Value = _modelsBaseContainer.Rows;
                _hasFormationSpace.Value = _modelsBaseContainer.FormationSpace > 0;
            }
            else
            {
                _isBaseContainerSelected.Value = false;
                _submenuVisible.Value = false;
            }
        }

        private void ToggleSubmenu()
        {
            _submenuVisible.Value = !_submenuVisible.Value;
        }

        private void ToggleFormationSpace()
        {
            _hasFormationSpace.Value = !_hasFormationSpace.Value;
        }

        private void ToggleOnlyBase()
        {
            _onlyBase.Value = !_onlyBase.Value;
        }

        private void Reform()
        {
            // Unity's bool check also rejects a container destroyed since it was selected.
            if (_modelsBaseContainer && _modelsBaseContainer.IsInteractable)
            {
                if (_modelsBaseContainer.Columns != _newColumns || _modelsBaseContainer.Rows != _newRows ||
                    _modelsBaseContainer.FormationSpace > 0 != _hasFormationSpace)
                {
                    // The command receives the container's id rather than the object, along with
                    // the new grid, the formation-space flag and the only-base flag.
                    Locator.Get<TableComponents>().TableCommandsUndoRedo.ExecuteCommand(new ModelBaseContainerResizeCommand(_modelsBaseContainer.UniqueId, _newColumns, _newRows, _hasFormationSpace, _onlyBase));
                }
            }

            _submenuVisible.Value = false;
        }

        protected void OnDestroy()
        {
            // Releases the element observer when this behaviour is destroyed.
            _baseElement.Dispose();
        }
    }
}
