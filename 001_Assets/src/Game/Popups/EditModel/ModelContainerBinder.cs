/*
 * Runs the model editor's canvas. It exposes observables and actions that are registered by name,
 * keeps the list of selected pieces, and turns touch drags into move, scale and rotate commands
 * for EditModelService. Commands that take `_undoGroupId` share one id until the next mouse
 * release. After a change to selection or layout, FitModelInContainer rescales the pieces
 * container to a fixed on-screen size, then places the selection frame and tool handles, then
 * rebuilds the variant and colouring pagination when exactly one piece is selected. Saving renders
 * the container through a camera into a PNG and posts it with the model's JSON code to the server.
 */
using Framework;
using Framework.Assets;
using Framework.Common;
using Framework.Data;
using Framework.Display;
using Framework.Events;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Popups;
using Framework.Popups.Message;
using Framework.Text;
using Framework.Touch;
using Game.Data;
using Game.Languages;
using Game.Popups.EditArmy;
using Game.Popups.EditModel;
using Game.Popups.EditModel.Commands;
using Game.Popups.PromoPurchasePro;
using Game.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Popups.EditModel
{
    /// <summary>
    /// Implements ISaveClone, and Clone passes this instance to the clone popup.
    /// </summary>
    public class ModelContainerBinder : ObservableBehaviour, ISaveClone
    {
        /// <summary>
        /// Model base: its size always joins the fit bounds when the view is not zoomed onto a
        /// selection.
        /// </summary>
        [SerializeField] private RectTransform _modelBase;
        [SerializeField] private ListBinder _piecesContainer;
        /// <summary>
        /// Selection frame. It is a drag rectangle while MoveSquaredLines runs, and otherwise the
        /// box around the selection. Its centre is the pivot for rotate, scale and mirror.
        /// </summary>
        [SerializeField] private RectTransform _squaredLine;
        [SerializeField] private RectTransform _rotationArrow;
        [SerializeField] private RectTransform _scaleArrow;
        [SerializeField] private RectTransform _removeModelPieceButton;
        /// <summary>
        /// Only enabled for the short time Save renders the model into a texture.
        /// </summary>
        [SerializeField] private Camera _renderCamera;
        [SerializeField] private AssetSource _clonePopup;

        /// <summary>
        /// Set in ArrangeTools from the number of selected pieces: 0, 1, or more than 1.
        /// </summary>
        public enum Selection
        {
            None,
            One,
            Multi
        }
        private Observable<Selection> _selection;
        private Observable<bool> _isZoomed;
        private ObservableAction _toggleIsZoomed;
        private ObservableAction _fitModelInContainer;
        private ObservableAction _arrangeTools;
        private ObservableAction<ModelPiecePositionModel> _selectPiece;
        private ObservableAction _selectLastPiece;
        private ObservableAction _deselect;
        private ObservableAction _save;
        private ObservableAction _clone;
        private ObservableAction _delete;

        private ObservableAction _moveSquaredLines;
        private ObservableAction _selectPiecesUnderSquaredLines;
        private ObservableAction _moveSelectedPieces;
        private ObservableAction _scaleSelectedPieces;
        private ObservableAction _rotateSelectedPieces;

        private Observable<PaginationModel> _coloringGroup;
        private ObservableAction _resetColors;
        private ObservableAction _onColoringGroupChange;
        private ObservableAction<Color> _setPieceColor;
        private ObservableAction<float> _setPieceHue;
        private ObservableAction<float> _setPieceSaturation;
        private ObservableAction<float> _setPieceValueLight;
        private Observable<Color> _selectedColor;
        private Observable<float> _selectedHue;
        private Observable<float> _selectedSaturation;
        private Observable<float> _selectedValueLight;

        private ObservableAction _mirrorSelected;
        private ObservableAction _duplicateSelected;
        private ObservableAction _copySelected;
        private ObservableAction _paste;
        private Observable<bool> _canPaste;

        private ObservableAction<int> _shiftLayerIndexSelectedPieces;

        private Observable<int> _layerIndex;

        private ObservableList<PaginationModel> _paginationPieces;
        private ObservableAction<PaginationModel> _paginationPieceChange;

        private ObservableAction _removeSelectedPiecesRequest;
        private ObservableTrigger _deletedModelTrigger, _saveTrigger;

        /// <summary>
        /// Holds the piece model objects of the editing model in the order they were selected.
        /// GetIndexesOfSelectedPieces maps them to array positions for commands.
        /// </summary>
        private List<ModelPiecePositionModel> _selectedPieces;
        /// <summary>
        /// Index 0 is always the whole piece. Later entries line up one-to-one with the names in
        /// `_coloringGroup`, so a pagination value can index this list directly.
        /// </summary>
        private List<List<Transform>> _coloringPieceTransformGroups;
        /// <summary>
        /// Maps each variant pagination to the transform whose children are the alternative
        /// options, one of which is active.
        /// </summary>
        private Dictionary<PaginationModel, Transform> _pieceArrowsSelectors;
        /// <summary>
        /// Piece whose pagination was last built. SetPiecesAndColorPagination skips rebuilding for
        /// the same piece, so setting this to null forces a rebuild.
        /// </summary>
        private ModelPiecePositionModel _lastModelPiecesAnalyzed;
        /// <summary>
        /// Read through the service on every access rather than kept in a field.
        /// </summary>
        private ModelDataModel _editingModel { get { return Locator.Get<EditModelService>().Model.EditingModel; } }

        /// <summary>
        /// Non-zero only after SaveClone; sent as cloneInArmyId and checked in OnSaveResponse to
        /// show the clone message.
        /// </summary>
        private int _cloneInArmyId;
        private string _cloneInArmyName = "";
        /// <summary>
        /// Passed to move, scale, rotate and colour commands. Update increments it on each mouse
        /// release, so the commands from one drag share a value.
        /// </summary>
        private int _undoGroupId;
        /// <summary>
        /// Starts true so the first LateUpdate fits the model.
        /// </summary>
        private bool _containerDirty = true;
        /// <summary>
        /// JSON of the last copied pieces, or null when nothing was copied. Being static, it
        /// outlives this binder, and a new binder starts with `_canPaste` taken from it.
        /// </summary>
        private static string _copiedParts;
        
        /// <summary>
        /// Registers each observable or action under a string equal to its field name, and assigns
        /// the handler methods for the actions.
        /// </summary>
        public ModelContainerBinder()
        {
            _selectedPieces = new List<ModelPiecePositionModel>();
            AddObservable("_selection", ref _selection, Selection.None);
            AddObservable("_isZoomed", ref _isZoomed, false);
            AddObservable("_toggleIsZoomed", ref _toggleIsZoomed).Value = ToggleIsZoomed;
            AddObservable("_fitModelInContainer", ref _fitModelInContainer).Value = FitModelInContainer;
            AddObservable("_arrangeTools", ref _arrangeTools).Value = ArrangeTools;
            AddObservable("_selectPiece", ref _selectPiece).Value = SelectPiece;
            AddObservable("_selectLastPiece", ref _selectLastPiece).Value = SelectLastPiece;
            AddObservable("_deselect", ref _deselect).Value = Deselect;
            AddObservable("_save", ref _save).Value = Save;
            AddObservable("_clone", ref _clone).Value = Clone;
            AddObservable("_delete", ref _delete).Value = Delete;

            AddObservable("_moveSquaredLines", ref _moveSquaredLines).Value = MoveSquaredLines;
            AddObservable("_selectPiecesUnderSquaredLines", ref _selectPiecesUnderSquaredLines).Value = SelectPiecesUnderSquaredLines;
            AddObservable("_moveSelectedPieces", ref _moveSelectedPieces).Value = MoveSelectedPieces;
            AddObservable("_scaleSelectedPieces", ref _scaleSelectedPieces).Value = ScaleSelectedPieces;
            AddObservable("_rotateSelectedPieces", ref _rotateSelectedPieces).Value = RotateSelectedPieces;

            // Wraps around. Its range and names are filled in by SetPiecesAndColorPagination.
            AddObservable("_coloringGroup", ref _coloringGroup, null).Value = new PaginationModel { Wrap = true };
            AddObservable("_onColoringGroupChange", ref _onColoringGroupChange).Value = OnColoringGroupChange;
            AddObservable("_resetColors", ref _resetColors).Value = ResetColors;
            AddObservable("_setPieceColor", ref _setPieceColor).Value = SetPieceColor;
            AddObservable("_setPieceHue", ref _setPieceHue).Value = SetPieceHue;
            AddObservable("_setPieceSaturation", ref _setPieceSaturation).Value = SetPieceSaturation;
            AddObservable("_setPieceValueLight", ref _setPieceValueLight).Value = SetPieceValueLight;
            AddObservable("_selectedColor", ref _selectedColor);
            AddObservable("_selectedHue", ref _selectedHue, 0f);
            AddObservable("_selectedSaturation", ref _selectedSaturation, 0f);
            AddObservable("_selectedValueLight", ref _selectedValueLight, 0f);

            AddObservable("_mirrorSelected", ref _mirrorSelected).Value = MirrorSelectedPieces;
            AddObservable("_duplicateSelected", ref _duplicateSelected).Value = DuplicateSelectedPieces;
            AddObservable("_copySelected", ref _copySelected).Value = CopySelectedPieces;
            AddObservable("_paste", ref _paste).Value = Paste;
            AddObservable("_canPaste", ref _canPaste, _copiedParts != null);

            AddObservable("_shiftLayerIndexSelectedPieces", ref _shiftLayerIndexSelectedPieces).Value = ShiftLayerIndexSelectedPieces;

            AddObservable("_layerIndex", ref _layerIndex, 0);

            AddObservable("_paginationPieces", ref _paginationPieces);
            AddObservable("_paginationPieceChange", ref _paginationPieceChange).Value = PaginationPieceChange;

            AddObservable("_removeSelectedPiecesRequest", ref _removeSelectedPiecesRequest).Value = RemoveSelectedPiecesRequest;
            
            AddObservable("_deletedModelTrigger", ref _deletedModelTrigger);
            AddObservable("_saveTrigger", ref _saveTrigger);
        }

        /// <summary>
        /// The rotation handle's angle is set to the vertical drag divided by 3, so a drag of -30
        /// units gives 10 degrees. The command receives that angle and the arrow's rotation, and
        /// the arrow is then reset to 0 so each call carries only this frame's increment.
        /// </summary>
        private void RotateSelectedPieces()
        {
            Vector2 touchDelta = TouchManager.GetTouchDeltaPosition();
            float scale = _piecesContainer.transform.parent.GetScale();

            _rotationArrow.transform.SetRotation2D(-touchDelta.y / 3f);

            // Pivot is the frame centre converted into the container's unscaled space. With the
            // parent at x 100 and scale 2, and the frame at x 300 with width 100: (-100 + 300 +
            // 50) / 2 = 125.
            Vector2 pivot = new Vector2((-_piecesContainer.transform.parent.GetX() + _squaredLine.transform.GetX() + _squaredLine.transform.GetWidth() / 2f) / scale, (-_piecesContainer.transform.parent.GetY() + _squaredLine.transform.GetY() + _squaredLine.transform.GetHeight() / 2f) / scale);
            
            Locator.Get<EditModelService>().ExecuteCommand(new RotatePiecesCommand(_undoGroupId, _editingModel, GetIndexesOfSelectedPieces(), pivot, _rotationArrow.transform.GetRotation2D(), _rotationArrow.transform.rotation));

            _rotationArrow.transform.SetRotation2D(0f);
        }

        /// <summary>
        /// Converts a drag into scale factors: 1 + dx/150 across and 1 - dy/150 up. A 15-unit move
        /// right gives x 1.1.
        /// </summary>
        private void ScaleSelectedPieces()
        {
            Vector2 touchDelta = TouchManager.GetTouchDeltaPosition();

            Vector2 scale = new Vector2(1f + touchDelta.x / 150, 1f + -touchDelta.y / 150);

            // Multi-selections always scale uniformly. A single piece also scales uniformly when
            // the two factors differ by under 0.015: for example, 1.1 and 1.09 both become 1.095.
            if (_selectedPieces.Count > 1 || Mathf.Abs(scale.x - scale.y) < 0.015f)
            {
                scale.x = scale.y = (scale.x + scale.y) / 2f;
            }

            float containerScale = _piecesContainer.transform.parent.GetScale();
            Vector2 pivot = new Vector2((-_piecesContainer.transform.parent.GetX() + _squaredLine.transform.GetX() + _squaredLine.transform.GetWidth() / 2f) / containerScale, (-_piecesContainer.transform.parent.GetY() + _squaredLine.transform.GetY() + _squaredLine.transform.GetHeight() / 2f) / containerScale);
            Locator.Get<EditModelService>().ExecuteCommand(new ScalePiecesCommand(_undoGroupId, _editingModel, GetIndexesOfSelectedPieces(), pivot, scale));
        }

        /// <summary>
        /// Hides the frame and handles while dragging. They reappear after release, because Update
        /// marks the container dirty and the refit calls ArrangeTools.
        /// </summary>
        private void MoveSelectedPieces()
        {
            DisableTools();

            // Divides by the container parent's scale to turn screen movement into container
            // units: 10 units at scale 2 moves pieces 5.
            Vector2 delta = TouchManager.GetTouchDeltaPosition() / (Vector2)(_piecesContainer.transform.parent.localScale);

            Locator.Get<EditModelService>().ExecuteCommand(new MovePiecesCommand(_undoGroupId, _editingModel, GetIndexesOfSelectedPieces(), delta));
        }

        /// <summary>
        /// Returns array positions in ascending order, whatever the selection order. Selected
        /// objects no longer in the array give no index.
        /// </summary>
        private int[] GetIndexesOfSelectedPieces()
        {
            List<int> indexes = new List<int>();
            for (int i = 0; i < _editingModel.parsedCode.modelPiecePositions.Length; i++)
            {
                ModelPiecePositionModel piece = _editingModel.parsedCode.modelPiecePositions[i];
                if (_selectedPieces.Contains(piece))
                {
                    indexes.Add(i);
                }
            }

            return indexes.ToArray();
        }

        /// <summary>
        /// A mouse release schedules a refit for LateUpdate and starts a new undo group.
        /// </summary>
        private void Update()
        {
            if (TouchManager.MouseUpTrigger())
            {
                _containerDirty = true;
                _undoGroupId++;
            }
            // Delete or Backspace removes the selected pieces unless a TextMeshPro input field is
            // focused, so editing text such as the name does not remove pieces.
            GameObject selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
            TMP_InputField typingField = selected ? selected.GetComponent<TMP_InputField>() : null;
            if ((Input.GetKeyDown(KeyCode.Delete) || Input.GetKeyDown(KeyCode.Backspace)) && !(typingField && typingField.isFocused))
            {
                RemoveSelectedPiecesRequest();
                _containerDirty = true;
            }
        }

        private void LateUpdate()
        {
            //Due to some cpu load synchronizations, the next line doesnt work as expected so is placed into the LateUpdate
            if (_containerDirty)
            {
                // Clearing the flag first means the refit runs at most once per frame, however
                // many triggers set it.
                _containerDirty = false;
                FitModelInContainer();
            }
        }

        /// <summary>
        /// Zoom only affects the fit while at least one piece is selected.
        /// </summary>
        private void ToggleIsZoomed()
        {
            _isZoomed.Value = !_isZoomed.Value;
            FitModelInContainer();
        }

        /// <summary>
        /// Needs a non-empty piece array, because it indexes Length - 1.
        /// </summary>
        private void SelectLastPiece()
        {
            var piecePositions = _editingModel.parsedCode.modelPiecePositions;
            SelectPiece(piecePositions[piecePositions.Length -1]);
        }

        /// <summary>
        /// Without Ctrl or Command, clicking an unselected piece replaces the selection, while
        /// clicking a selected one leaves the selection unchanged. With the key held, the click
        /// adds or removes that piece.
        /// </summary>
        private void SelectPiece(ModelPiecePositionModel piece)
        {
            if (!_selectedPieces.Contains(piece))
            {
                if (!KeyboardHelper.IsControlOrCommandPressed())
                {
                    _selectedPieces.Clear();
                }

                _selectedPieces.AddUnique(piece);
            }
            else if (KeyboardHelper.IsControlOrCommandPressed())
            {
                _selectedPieces.Remove(piece);
            }
            FitModelInContainer();
        }

        private void Deselect()
        {
            _selectedPieces.Clear();
            FitModelInContainer();
        }

        /// <summary>
        /// Target size, in the parent's local units, for the longer side of the fitted bounds.
        /// </summary>
        private const float MAX_PIXELS_ON_SCREEN = 552;

        /// <summary>
        /// Finds the bounds to frame, then scales and offsets the container's parent so those
        /// bounds are centred. Bounds of 276 by 138 give scale 552/276 = 2, and the parent moves by
        /// minus the centre times 2.
        /// </summary>
        private void FitModelInContainer()
        {

            Rect parentBounds = new Rect();
            if (_isZoomed && _selectedPieces.Count > 0)
            {
                parentBounds = _piecesContainer.GetVMOfModel(_selectedPieces[0]).transform.GetBounds(_piecesContainer.transform);
                for (var i = 1; i < _selectedPieces.Count; i++)
                {
                    parentBounds = parentBounds.Union(_piecesContainer.GetVMOfModel(_selectedPieces[i]).transform.GetBounds(_piecesContainer.transform));
                }

            }

            // Covers the no-zoom case, where the Rect stays empty, and any degenerate selection.
            // The fallback joins the whole container's bounds in parent space with the base rect
            // centred on the origin.
            if (parentBounds.width == 0 || parentBounds.height == 0)
            {
                Rect modelbaseBounds = new Rect
                {
                    xMin = -_modelBase.GetSizeWidth() / 2f,
                    xMax = _modelBase.GetSizeWidth() / 2f,
                    yMin = -_modelBase.GetSizeHeight() / 2f,
                    yMax = _modelBase.GetSizeHeight() / 2f
                };
                parentBounds = _piecesContainer.transform.GetBounds(_piecesContainer.transform.parent).Union(modelbaseBounds);
            }

            float scale = MAX_PIXELS_ON_SCREEN / Mathf.Max(parentBounds.width, parentBounds.height);

            _piecesContainer.transform.parent.localPosition = -parentBounds.center * scale;
            _piecesContainer.transform.parent.localScale = new Vector3(scale, scale, scale);

            // Tools and pagination depend on the new scale and position, so they run after the
            // transform change.
            ArrangeTools();

            SetPiecesAndColorPagination();
        }

        private void DisableTools()
        {
            _squaredLine.gameObject.SetActive(false);
            _rotationArrow.gameObject.SetActive(false);
            _scaleArrow.gameObject.SetActive(false);
            _removeModelPieceButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Updates the selection state and then places the tools around the union of the selected
        /// pieces. If any selected piece has no view model in the list, the whole selection is
        /// cleared: Deselect refits, which calls back here with nothing selected.
        /// </summary>
        private void ArrangeTools()
        {
            if (_selectedPieces.Count == 0)
            {
                _selection.Value = Selection.None;
                DisableTools();
            }
            else if (_selectedPieces.Count == 1)
            {
                _selection.Value = Selection.One;
            }
            else
            {
                _selection.Value = Selection.Multi;
            }

            if (_selection.Value != Selection.None)
            {
                ViewModelBase selectedPiece = _piecesContainer.GetVMOfModel(_selectedPieces[0]);
                if (selectedPiece == null)
                {
                    Deselect();
                    return;
                }
                Rect pivotBounds = selectedPiece.transform.GetBounds(_piecesContainer.transform);
                for (int i = 1; i < _selectedPieces.Count; i++)
                {
                    selectedPiece = _piecesContainer.GetVMOfModel(_selectedPieces[i]);
                    if (selectedPiece == null)
                    {

                        Deselect();
                        return;
                    }
                    pivotBounds = pivotBounds.Union(selectedPiece.transform.GetBounds(_piecesContainer.transform));
                }

                float scale = _piecesContainer.transform.parent.GetScale();
                // Adds the parent's offset divided by scale, so multiplying by scale below gives
                // bounds × scale + parent position. That is the selection's rect in the same space
                // as the parent's position.
                pivotBounds.x += _piecesContainer.transform.parent.GetX() / scale;
                pivotBounds.y += _piecesContainer.transform.parent.GetY() / scale;

                _squaredLine.gameObject.SetActive(true);
                _squaredLine.sizeDelta = new Vector2(pivotBounds.width * scale, pivotBounds.height * scale);
                _squaredLine.transform.localPosition = new Vector3(pivotBounds.x * scale, pivotBounds.y * scale);

                _rotationArrow.gameObject.SetActive(true);
                // Rotation handle at the midpoint of the frame's x edge. The scale handle and
                // remove button sit at the (x+width, y) and (x+width, y+height) corners.
                _rotationArrow.transform.localPosition = new Vector3(pivotBounds.x * scale, (pivotBounds.y + pivotBounds.height / 2) * scale);

                _scaleArrow.gameObject.SetActive(true);
                _scaleArrow.transform.localPosition = new Vector3((pivotBounds.x + pivotBounds.width) * scale, pivotBounds.y * scale);

                _removeModelPieceButton.gameObject.SetActive(true);
                _removeModelPieceButton.transform.localPosition = new Vector3((pivotBounds.x + pivotBounds.width) * scale, (pivotBounds.y + pivotBounds.height) * scale);
            }
        }

        /// <summary>
        /// Builds the rubber-band frame from the press point to the current touch. Negative extents
        /// are flipped so the size stays positive and the position becomes the minimum corner. For
        /// example, press (100,100) and touch (60,130) give size (40,30) at (60,100).
        /// </summary>
        private void MoveSquaredLines()
        {
            _squaredLine.gameObject.SetActive(true);
            Vector2 pressPosition = TouchManager.GetTouchPressPosition();
            Vector2 diff = TouchManager.GetTouchPosition() - pressPosition;
            if (diff.x < 0)
            {
                diff.x = Mathf.Abs(diff.x);
                pressPosition.x -= diff.x;
            }
            if (diff.y < 0)
            {
                diff.y = Mathf.Abs(diff.y);
                pressPosition.y -= diff.y;
            }
            _squaredLine.sizeDelta = diff;
            _squaredLine.position = pressPosition;
        }

        /// <summary>
        /// Called as ObservableAction
        /// </summary>
        public void SelectPiecesUnderSquaredLines()
        {
            // Acts only when MoveSquaredLines has shown the frame. A frame at most 1 unit wide and
            // 1 unit high counts as a tap and selects nothing.
            if (_squaredLine.gameObject.activeSelf)
            {
                Rect squaredlineRect = _squaredLine.transform.GetBounds(_piecesContainer.transform);
                _squaredLine.gameObject.SetActive(false);
                if (squaredlineRect.width > 1 || squaredlineRect.height > 1)
                {
                    for (int i = 0; i < _piecesContainer.transform.childCount; i++)
                    {
                        Transform holder = _piecesContainer.transform.GetChild(i);
                        // Adds every active child whose bounds overlap the frame, keeping pieces
                        // already selected. AddUnique prevents duplicates.
                        if (holder.gameObject.activeSelf && squaredlineRect.Overlaps(holder.GetBounds(_piecesContainer.transform)))
                        {
                            _selectedPieces.AddUnique(holder.gameObject.GetComponent<ModelPiecePositionVMLoader>().Model);
                        }
                    }
                    FitModelInContainer();
                }
            }
        }

        /// <summary>
        /// Clears the selection first, which hides the frame and handles through ArrangeTools. Then
        /// it checks for pieces and a name; each check shows a prompt and stops before any request.
        /// </summary>
        private void Save()
        {
            Deselect();

            if (_editingModel.parsedCode.modelPiecePositions.Length == 0)
            {
                Locator.Get<MessagePromptDeliveryService>().Deliver(Words.pleaseAddModelPieces.Localize());
                return;
            }
            if (string.IsNullOrEmpty(_editingModel.name))
            {
                Locator.Get<MessagePromptDeliveryService>().Deliver(Words.pleaseEnterAName.Localize());
                return;
            }

            // Tags are the distinct filenames of the piece definitions used, joined with commas
            // below.
            List<string> tags = new List<string>();
            foreach (ModelPiecePositionModel modelPiece in _editingModel.parsedCode.modelPiecePositions)
            {
                tags.AddUnique(Locator.Get<IDataService>().GameData.GetModelPieceById(modelPiece.id).filename);
            }

            Rect piecesBounds = _piecesContainer.transform.GetBounds().Union(_modelBase.GetBounds());
            Debug.Log("Bounds " + piecesBounds);

            // By default the image scale is 6 and the size limit comes from the server config. Two
            // specific usernames use fixed alternatives.
            float imageScale = 6f;
            IDataService dataService = Locator.Get<IDataService>();
            int serverValueLimit = Convert.ToInt32(dataService.GameData.game_configs.image_max_side);
            if (dataService.UserData.username == "Tools")
            {
                imageScale = 5f;
                serverValueLimit = 1024;
            }else if (dataService.UserData.username == "Terrain")
            {
                imageScale = 2f;
                serverValueLimit = 2048;
            }
            _renderCamera.gameObject.SetActive(true);
            _renderCamera.orthographicSize = 300 * _renderCamera.transform.lossyScale.x;              
            float containerScale = _piecesContainer.transform.parent.lossyScale.x;
            Debug.Log("Scale " + containerScale);
            // Full-resolution side is int(imageScale × orthographicSize / containerScale) × 2. It
            // is capped at the limit, and imageScale shrinks by the same ratio. For example, 6 ×
            // 300 / 2 = 900, doubled to 1800; a 1024 limit makes the size 1024 and the scale 6 ×
            // 1024/1800 ≈ 3.41.
            int maxTextureValue = (int)(imageScale * _renderCamera.orthographicSize / containerScale) * 2;
            int size = Mathf.Min(serverValueLimit, maxTextureValue);
            imageScale *= size / (float)maxTextureValue;
            DisplayUtils.RenderedTexture renderedTexture = DisplayUtils.RenderCameraToTexture2D(_renderCamera, size, size, keepAlpha: true);
            Texture2D renderedCameraPicture = renderedTexture.texture;
            _renderCamera.gameObject.SetActive(false);

            Debug.Log("Trimmed " + renderedTexture.trimmedRect);

            // Pivot is the texture centre's offset from the trimmed rect's origin, converted back
            // to model units by dividing by imageScale, plus the parent's offset over its scale.
            // With size 1024, trimmed x 212 and scale 4, the first term is (512 - 212) / 4 = 75.
            float pivotX = ((size / 2f - renderedTexture.trimmedRect.x) / imageScale) + _piecesContainer.transform.parent.localPosition.x / _piecesContainer.transform.parent.localScale.x;
            float pivotY = ((size / 2f - renderedTexture.trimmedRect.y) / imageScale) + _piecesContainer.transform.parent.localPosition.y / _piecesContainer.transform.parent.localScale.y;

            // Request body: model identity and base, rounded pivot, texture size and scale, tags,
            // info, JSON piece code and the base64 PNG.
            Dictionary<string, object> data = EndPoints.GetRequestBase("event", "save");
            data.Add("id", _editingModel.id);
            data.Add("armyId", _editingModel.army_id);
            data.Add("cloneInArmyId", _cloneInArmyId);
            data.Add("name", _editingModel.name);
            data.Add("base_shape", _editingModel.parsedCode.modelbase.shape);
            data.Add("width", _editingModel.parsedCode.modelbase.width);
            data.Add("length", _editingModel.parsedCode.modelbase.length);
            data.Add("pivotX", (float)Math.Round(pivotX, 2));
            data.Add("pivotY", (float)Math.Round(pivotY, 2));
            data.Add("texture_width", renderedCameraPicture.width);
            data.Add("texture_height", renderedCameraPicture.height);
            data.Add("imageScale", imageScale);
            data.Add("tags", string.Join(",", tags.ToArray()));
            data.Add("info", _editingModel.info ?? "");
            data.Add("ismap", _editingModel.ismap);
            data.Add("code", _editingModel.parsedCode.ToJsonString());
            data.Add("image", Convert.ToBase64String(renderedCameraPicture.EncodeToPNG()));
            // The spinner service tracks the call; OnSaveResponse handles the result.
            IRemoteCall remoteCall = Locator.Get<IRemoteCaller>().Call<ModelDataModel>(EndPoints.Model, data, OnSaveResponse);
            Locator.Get<LoadingSpinnerService>().Add(remoteCall);
        }

        /// <summary>
        /// A null result shows a generic server error. On success it drops the cached image for
        /// this model id so the new PNG is loaded, raises ModelSavedEvent, shows a clone message
        /// when cloning, and fires the save trigger.
        /// </summary>
        private void OnSaveResponse(ModelDataModel savedModel)
        {

            if (savedModel != null)
            {
                Locator.Get<IAssetService>().UnloadCachedAsset("models/" + savedModel.id + ".png");
                DomainEvents.Raise(new ModelSavedEvent(savedModel));
                if (_cloneInArmyId != 0)
                {
                    MessagePromptModel message = new MessagePromptModel
                    {
                        Title = Words.SUCCESS.Localize(),
                        Message = string.Format(Words.SUCCESS_CLONE.Localize(), _editingModel.name, _cloneInArmyName)
                    };
                    Locator.Get<MessagePromptDeliveryService>().Deliver(message);
                }
                _saveTrigger.Invoke();
            }
            else
            {
                Locator.Get<MessagePromptDeliveryService>().Deliver(Words.unexpectedServerError.Localize());
            }
        }

        /// <summary>
        /// Stops silently when the gate service denies access. Otherwise it opens the clone popup
        /// with this binder as its argument.
        /// </summary>
        private void Clone()
        {
            if (!Locator.Get<BuyProOrRegisterGateService>().CanAccessGatedArea())
            {
                return;
            }
            Locator.Get<IPopupsStackService>().AddPopup(_clonePopup, this);
        }

        /// <summary>
        /// Stores the target army and then runs the ordinary Save, which sends the id and uses the
        /// name in the success message.
        /// </summary>
        public void SaveClone(int armyId, string armyName)
        {
            _cloneInArmyId = armyId;
            _cloneInArmyName = armyName;
            Save();
        }

        private void Delete()
        {
            // The callback deletes the model through ArmiesService and then fires the deleted
            // trigger.
            Locator.Get<MessagePromptDeliveryService>().Deliver("DELETE_MODEL", Words.areYouSureDeleteModel.Localize(), true, () =>
            {
                Locator.Get<ArmiesService>().DeleteModel(_editingModel);
                _deletedModelTrigger.Invoke();
            });
        }

        /// <summary>
        /// Variant paginations are 1-based. Value 3 hides all options and shows the child at index
        /// 2, then refits.
        /// </summary>
        private void PaginationPieceChange(PaginationModel paginationModel)
        {
            Transform pieceArrowsSelector = _pieceArrowsSelectors[paginationModel];
            for (int i = 0; i < pieceArrowsSelector.childCount; i++)
            {
                pieceArrowsSelector.GetChild(i).gameObject.SetActive(false);
            }
            GameObject activeOption = pieceArrowsSelector.GetChild(paginationModel.CurrentValue - 1).gameObject;
            activeOption.SetActive(true);
            FitModelInContainer();

            // Stores the active option's name in the `i` field of the piece's layer entry,
            // directly rather than through a command.
            ModelPiecePositionModel modelPiecePosition = EditModelHelper.GetPieceModelByTransform(_editingModel, pieceArrowsSelector.parent);
            LayerNameIndexColor layerNameIndexColor = EditModelHelper.GetLayerNameIndexColor(modelPiecePosition, pieceArrowsSelector);
            layerNameIndexColor.i = activeOption.name;
        }

        /// <summary>
        /// Rebuilds the paginations only when exactly one piece is selected and it differs from the
        /// cached one. Each child of the piece transform whose name is a PiecesNames key gets a
        /// variant pagination and its own colouring group. Other children are grouped by the name
        /// part before the first underscore, if that part is a key. Those shared groups follow the
        /// direct ones in the names list.
        /// </summary>
        private void SetPiecesAndColorPagination()
        {
            if (_selectedPieces.Count == 1 && _selectedPieces[0] != _lastModelPiecesAnalyzed)
            {
                Transform parentPiece = EditModelHelper.GetPieceTransformByModel(_editingModel, _selectedPieces[0], _piecesContainer.transform);
                // If the piece transform is not found, the cache stays unchanged, so the next fit
                // tries again.
                if (parentPiece)
                {
                    _lastModelPiecesAnalyzed = _selectedPieces[0];
                    _coloringGroup.Value.NamesList = new List<LocalizableString>();
                    _coloringGroup.Value.NamesList.Add(Words.all);

                    _coloringPieceTransformGroups = new List<List<Transform>>();
                    _coloringPieceTransformGroups.Add(new List<Transform> { parentPiece });

                    _pieceArrowsSelectors = new Dictionary<PaginationModel, Transform>();

                    Dictionary<string, List<Transform>> coloringGroup = new Dictionary<string, List<Transform>>();
                    List<PaginationModel> paginationItems = new List<PaginationModel>();
                    for (int i = 0; i < parentPiece.childCount; i++)
                    {
                        Transform pieceArrowsSelector = parentPiece.GetChild(i);
                        // Stays 0 when no option is active, so the pagination starts at 1.
                        int activeChildIndex = 0;
                        for (int j = 0; j < pieceArrowsSelector.childCount; j++)
                        {
                            if (pieceArrowsSelector.GetChild(j).gameObject.activeSelf)
                            {
                                activeChildIndex = j;
                                break;
                            }
                        }

                        string pieceArrowsSelectorName = pieceArrowsSelector.name;
                        if (EditModelHelper.PiecesNames.ContainsKey(pieceArrowsSelectorName))
                        {
                            PaginationModel paginationModel = new PaginationModel();
                            paginationModel.Min = 1;
                            paginationModel.Max = pieceArrowsSelector.childCount;
                            paginationModel.Name = EditModelHelper.PiecesNames[pieceArrowsSelectorName];
                            paginationModel.CurrentValue = activeChildIndex + 1;
                            paginationModel.Wrap = true;
                            paginationItems.Add(paginationModel);


                            _pieceArrowsSelectors[paginationModel] = pieceArrowsSelector;

                            _coloringGroup.Value.NamesList.Add(EditModelHelper.PiecesNames[pieceArrowsSelectorName]);
                            _coloringPieceTransformGroups.Add(new List<Transform> { pieceArrowsSelector });
                        }
                        else
                        {
                            pieceArrowsSelectorName = pieceArrowsSelectorName.Split("_")[0];
                            if (EditModelHelper.PiecesNames.ContainsKey(pieceArrowsSelectorName))
                            {
                                if (!coloringGroup.ContainsKey(pieceArrowsSelectorName))
                                {
                                    coloringGroup.Add(pieceArrowsSelectorName, new List<Transform>());
                                }
                                coloringGroup[pieceArrowsSelectorName].Add(pieceArrowsSelector);
                            }
                        }
                    }

                    // Variant paginations are published before the shared colouring groups are
                    // appended, so they hold only directly named children.
                    _paginationPieces.Value = paginationItems;
                    foreach (KeyValuePair<string, List<Transform>> keyValuePair in coloringGroup)
                    {
                        _coloringGroup.Value.NamesList.Add(EditModelHelper.PiecesNames[keyValuePair.Key]);
                        _coloringPieceTransformGroups.Add(keyValuePair.Value);
                    }

                    // Colouring range is 0 for the whole piece up to the last group. It resets to
                    // 0, and the colour fields are reloaded for it.
                    _coloringGroup.Value.Min = 0;
                    _coloringGroup.Value.Max = _coloringGroup.Value.NamesList.Count - 1;
                    _coloringGroup.Value.Wrap = true;

                    _coloringGroup.Value.SetValue(0);

                    OnColoringGroupChange();

                    // Layer index is the sibling position of the piece transform's parent.
                    _layerIndex.Value = parentPiece.parent.GetSiblingIndex();
                }
            }
        }

        /// <summary>
        /// Group 0 reads the piece-level colour. Any other group reads the layer colour stored for
        /// the first transform in that group.
        /// </summary>
        private void OnColoringGroupChange()
        {
            if (_coloringPieceTransformGroups?.Count > 0)
            {
                ModelPiecePositionModel modelPiecePosition = EditModelHelper.GetPieceModelByTransform(_editingModel, _coloringPieceTransformGroups[0][0]);
                if (_coloringGroup.Value.CurrentValue == 0)
                {
                    _selectedColor.Value = new Color(modelPiecePosition.cr, modelPiecePosition.cg, modelPiecePosition.cb);
                    _selectedHue.Value = modelPiecePosition.ch;
                    _selectedSaturation.Value = modelPiecePosition.cs;
                    _selectedValueLight.Value = modelPiecePosition.cv;
                }
                else
                {
                    LayerNameIndexColor layerNameIndexColor = EditModelHelper.GetLayerNameIndexColor(modelPiecePosition, _coloringPieceTransformGroups[_coloringGroup.Value.CurrentValue][0]);
                    _selectedColor.Value = new Color(layerNameIndexColor.cr, layerNameIndexColor.cg, layerNameIndexColor.cb);
                    _selectedHue.Value = layerNameIndexColor.ch;
                    _selectedSaturation.Value = layerNameIndexColor.cs;
                    _selectedValueLight.Value = layerNameIndexColor.cv;
                }
            }
        }

        /// <summary>
        /// Applies to the first selected piece in array order, and passes null for each colour part
        /// not being set.
        /// </summary>
        private void SetPieceColor(int coloringPieceGroupIndex, Color? color = null, float? hue = null, float? saturation = null, float? valueLight = null)
        {
            Locator.Get<EditModelService>().ExecuteCommand(new SetPieceColorCommand(_undoGroupId, _editingModel, GetIndexesOfSelectedPieces()[0], _piecesContainer.transform, coloringPieceGroupIndex, color, hue, saturation, valueLight));
        }

        /// <summary>
        /// Only the colour observable is updated here. Hue, saturation and value observables are
        /// left unchanged by their setters.
        /// </summary>
        private void SetPieceColor(Color color)
        {
            _selectedColor.Value = color;
            SetPieceColor(_coloringGroup.Value.CurrentValue, color: color);
        }

        private void SetPieceHue(float hue)
        {
            SetPieceColor(_coloringGroup.Value.CurrentValue, hue: hue);
        }

        private void SetPieceSaturation(float saturation)
        {
            SetPieceColor(_coloringGroup.Value.CurrentValue, saturation: saturation);
        }

        private void SetPieceValueLight(float valueLight)
        {
            SetPieceColor(_coloringGroup.Value.CurrentValue, valueLight: valueLight);
        }

        /// <summary>
        /// Sets every colouring group to white, hue 0, saturation 1 and value 1. It then clears the
        /// cache so the pagination and colour fields are rebuilt and read again.
        /// </summary>
        private void ResetColors()
        {
            if (_coloringPieceTransformGroups != null)
                for (int i = 0; i < _coloringPieceTransformGroups.Count; i++)
                {
                    SetPieceColor(i, Color.white, 0f, 1f, 1f);
                }

            _lastModelPiecesAnalyzed = null;
            SetPiecesAndColorPagination();
        }

        private void MirrorSelectedPieces()
        {
            float containerScale = _piecesContainer.transform.parent.GetScale();
            // Mirror axis is the frame centre's x in container units. This command, like
            // duplicate, paste, shift and remove, takes no undo group id.
            float pivotX = (_squaredLine.GetAnchoredX() + _squaredLine.GetWidth() / 2f - _piecesContainer.transform.parent.GetX()) / containerScale;
            Locator.Get<EditModelService>().ExecuteCommand(new MirrorPiecesCommand(_editingModel, GetIndexesOfSelectedPieces(), pivotX));
            FitModelInContainer();
        }

        private void DuplicateSelectedPieces()
        {
            Locator.Get<EditModelService>().ExecuteCommand(new DuplicatePiecesCommand(_editingModel, GetIndexesOfSelectedPieces()));

            int count = _selectedPieces.Count;
            _selectedPieces.Clear();

            // Takes the last N array entries as the new selection, where N is the previous
            // selection size. With 2 selected and 10 entries after the command, indexes 9 and 8
            // are chosen and the loop stops at 7.
            for (int i = _editingModel.parsedCode.modelPiecePositions.Length - 1; i >= 0; i--)
            {
                --count;
                if (count < 0)
                {
                    break;
                }
                _selectedPieces.Add(_editingModel.parsedCode.modelPiecePositions[i]);
            }

            FitModelInContainer();
            SetPiecesAndColorPagination();
        }

        private void CopySelectedPieces()
        {
            List<ModelPiecePositionModel> piecesToCopy;
            // With nothing selected, every piece is copied. Otherwise the selected ones are copied
            // in array order. Storing them as JSON keeps the copy independent of later edits.
            if (_selection.Value == Selection.None)
            {
                piecesToCopy = _editingModel.parsedCode.modelPiecePositions.ToList();
            }
            else
            {
                piecesToCopy = new List<ModelPiecePositionModel>();
                for (int i = 0; i < _editingModel.parsedCode.modelPiecePositions.Length; i++)
                {
                    ModelPiecePositionModel piece = _editingModel.parsedCode.modelPiecePositions[i];
                    if (_selectedPieces.Contains(piece))
                    {
                        piecesToCopy.Add(piece);
                    }
                }
            }

            _copiedParts = piecesToCopy.ToJsonString();
            _canPaste.Value = true;
        }

        private void Paste()
        {
            if (_copiedParts != null)
            {
                _selectedPieces.Clear();
                // Deserialising on each paste gives new piece objects every time. The new
                // selection is the last N entries, as in DuplicateSelectedPieces.
                var deserializedParts = JSONParser.FromJsonString<List<ModelPiecePositionModel>>(_copiedParts);
                Locator.Get<EditModelService>().ExecuteCommand(new PastePiecesCommand(_editingModel, deserializedParts));

                int count = deserializedParts.Count;

                for (int i = _editingModel.parsedCode.modelPiecePositions.Length - 1; i >= 0; i--)
                {
                    --count;
                    if (count < 0)
                    {
                        break;
                    }
                    _selectedPieces.Add(_editingModel.parsedCode.modelPiecePositions[i]);
                }

                FitModelInContainer();
                SetPiecesAndColorPagination();
            }
        }

        private void ShiftLayerIndexSelectedPieces(int shift)
        {
            // Clears the cache so the layer index and pagination are read again. They only refresh
            // when exactly one piece is selected.
            Locator.Get<EditModelService>().ExecuteCommand(new ShiftPiecesCommand(_editingModel, GetIndexesOfSelectedPieces(), shift));
            _lastModelPiecesAnalyzed = null;
            SetPiecesAndColorPagination();
        }

        private void RemoveSelectedPiecesRequest()
        {
            // Does nothing with no selection. Afterwards Deselect clears the selection and refits.
            if (_selectedPieces.Count > 0)
            {
                Locator.Get<EditModelService>().ExecuteCommand(new RemovePieceCommand(_editingModel, GetIndexesOfSelectedPieces()));
                Deselect();
            }
        }
    }
}
