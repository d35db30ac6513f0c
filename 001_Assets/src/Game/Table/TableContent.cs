/*
 * Manages every element placed on the game table: it builds elements from binary data, indexes
 * them by unique id, and handles selection, dragging, rotation and keyboard moves. It also draws
 * the helper overlays around the selection and applies changes that arrive from the multiplayer
 * server. New data goes through AddElements into the Create methods, which register each element
 * in AllElementsOnTable and in its TableComponents layer. Touches on any element go to
 * OnModelTouch. While a drag or rotation is in progress, the pending MoveRotateElementsCommand
 * lives on TableCommandsUndoRedo, and it is executed only when the touch is released. Any change
 * to SelectedModels must be followed by UpdateSelectionState so that the bound observables match
 * the selection.
 */
using System;
using System.Collections.Generic;
using Framework.Analytics;
using Framework.Analytics.Events;
using Framework.Common;
using Framework.Common.Data;
using Framework.Data;
using Framework.Display;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Popups;
using Framework.Tweens;
using Game.Chat;
using Game.Common.BinaryData;
using Framework.Touch;
using Framework.Popups.Message;
using Game.Common.Data;
using Game.Data;
using Game.Popups.PromoPurchasePro;
using Game.Multiplayer;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;
using Game.Table.UndoCommands;
using Game.Languages;

namespace Game.Table
{
	/// <summary>
	/// The observable fields below are bound to the UI. Update refreshes the overlays on every
	/// frame, and LateUpdate throttles how often the local cursor position is broadcast to other
	/// players.
	/// </summary>
	public class TableContent : ObservableBehaviour
	{
		/// <summary>
		/// Dragging this arrow rotates the selection through OnRotationArrowTouch.
		/// PositionAroundModelModifiers places it 70 units to the left of the selection bounds.
		/// </summary>
		[SerializeField]
		private TouchManager _rotationArrow;

		/// <summary>
		/// Shown to the right of the selection only while _canEditRotationPivot is true.
		/// </summary>
		[SerializeField]
		private TouchManager _pivotRotationButton;

		/// <summary>
		/// Its Model is created lazily the first time SetLineOfSight has a valid single selection.
		/// </summary>
		[SerializeField]
		private SimpleLinesOfSightVMBinder _linesOfSight;

		/// <summary>
		/// Assembled only for a single selected container or model when the rotation pivot is not
		/// Center.
		/// </summary>
		[SerializeField]
		private WheelingCurves _wheelingCurves;

		/// <summary>
		/// DistanceLine looks up the children "Line" (a RectTransform) and "Text" (a TMP_Text) by
		/// name, so renaming them breaks the distance readout.
		/// </summary>
		[SerializeField]
		private GameObject _distanceLine;

		/// <summary>
		/// Start looks up the children "ArrowUp" and "ArrowDown" by name. They reorder the selected
		/// scenic within the Scenics list.
		/// </summary>
		[SerializeField]
		private GameObject _sortingArrows;

		/// <summary>
		/// After CloneSelection, shows the localized "cloned" word 50 units above the first cloned
		/// element.
		/// </summary>
		[SerializeField]
		private TMP_Text _actionText;

		/// <summary>
		/// Containers, special meters, texts and timers are instantiated from these prefabs. Plain
		/// models are instead built on a new GameObject in CreateModelOnTable.
		/// </summary>
		[SerializeField]
		[Header("Clonable")]
		private ModelsBaseContainer _modelBaseClonable;

		[SerializeField]
		private SpecialMeter _specialMeterClonable;

		[SerializeField]
		private TextOnTable _textOnTableClonable;

		[SerializeField]
		private TimerOnTable _timerOnTableClonable;

		/// <summary>
		/// Passed to every ModelOnTable through SetDefaultSprite.
		/// </summary>
		[SerializeField]
		[Header("Sprites")]
		private Sprite _defaultMissingElementSprite;

		/// <summary>
		/// Set by LinkUnlink when linking of an unlinked model starts. The next container touched
		/// in OnModelTouch becomes its container, and ResetLinking cancels the pending link.
		/// </summary>
		private ModelOnTable _linkingModel;

		private float _accumulatedRotationDegrees;

		/// <summary>
		/// Order matters here: index 0 is the primary element, which drives rotation pivots, line
		/// of sight, wounds, linking and the sorting arrows.
		/// </summary>
		public List<ElementOnTable> SelectedModels { get; } = new List<ElementOnTable>();

		/// <summary>
		/// Keyed by UniqueId. The Create methods assign through the indexer, so a repeated id
		/// replaces the earlier entry without an error. DeleteModelById removes entries.
		/// </summary>
		public Dictionary<int, ElementOnTable> AllElementsOnTable { get; } = new Dictionary<int, ElementOnTable>();

		/// <summary>
		/// Resolved through the Locator on every access, not cached.
		/// </summary>
		private Game.Data.IDataService _dataService
		{
			get
			{
				return Framework.Common.Locator.Get<Game.Data.IDataService>();
			}
		}

		private Game.Multiplayer.IMultiplayerServerService _multiplayer
		{
			get
			{
				return Framework.Common.Locator.Get<Game.Multiplayer.IMultiplayerServerService>();
			}
		}

		private bool IsSpectator
		{
			get
			{
				return Framework.Common.Locator.Get<TableService>().Model.IsSpectator;
			}
		}

		private TableComponents _tc
		{
			get
			{
				return Framework.Common.Locator.Get<TableComponents>();
			}
		}

		/// <summary>
		/// These observables and actions are not constructed in this class. They must already exist
		/// when Start runs, because Start writes their Value.
		/// </summary>
		private Observable<bool> _trashcanVisible;

		private Observable<Link> _linkState;

		private Observable<bool> _isMovementAxisLocked;

		private Observable<Selection> _selection;

		private Observable<bool> _isBaseTongueActive;

		private Observable<bool> _isLineOfSightActive;

		private Observable<bool> _isNameLabelsActive;

		private Observable<bool> _isMagnetActive;

		private Observable<ElementOnTable> _singleElement;

		private Observable<ElementBinaryData> _singleElementData;

		/// <summary>
		/// Each of these actions holds a delegate to one of this class's handlers, assigned in
		/// Start.
		/// </summary>
		private ObservableAction _toggleMovementAxisLocked;

		private ObservableAction _toggleBaseTongueActive;

		private ObservableAction _toggleLineOfSightActive;

		private ObservableAction _toggleNameLabelsActive;

		private ObservableAction _toggleMagnet;

		private ObservableAction _toggleSnapToEdgeIntent;

		private Observable<bool> _snapToEdgeIntent;

		private ObservableAction _trashSelectedModels;

		private ObservableAction _linkUnlink;

		private ObservableAction _saveMatch;

		private Observable<string> _rotationAngle;

		private Observable<string> _pivotDistance;

		/// <summary>
		/// ToggleRotationPivot cycles it Center → Left → Right → Center. OnRotationArrowTouch uses
		/// its integer value as a multiplier for the pivot offset.
		/// </summary>
		private Observable<WheelingRotationPivot> _rotationPivot;

		private ObservableAction _toggleRotationPivot;

		private Observable<bool> _canEditRotationPivot;

		private Observable<bool> _canEditCurrentSelection;

		private Observable<bool> _canUseMagnet;

		private Observable<bool> _canSnapToEdge;

		private ObservableAction _cloneSelection;

		private Observable<bool> _canAddWound;

		private Observable<bool> _canRemoveWound;

		private ObservableAction _addWound;

		private ObservableAction _removeWound;

		/// <summary>
		/// Set to true by a touch-down on an interactable element and to false when a
		/// non-interactable element is touched. It gates dragging, the keyboard moves in Update and
		/// the commit on touch-up.
		/// </summary>
		private bool _canMoveCurrentSelection;

		/// <summary>
		/// True from the moment a pointer-down is forwarded to the ground collider until the
		/// matching pointer-up is forwarded.
		/// </summary>
		private bool _simulatingGroundTouch;

		/// <summary>
		/// The last hover target and the time of its last hover event. ShortestDistanceLineActive
		/// reads both to decide when to measure.
		/// </summary>
		private TouchManager _lastHoveringElementTouchManager;

		private float _lastHoveringElementTime;

		/// <summary>
		/// Records that the distance line is currently showing a hover measurement, so that it can
		/// be cleared on the first frame without one.
		/// </summary>
		private bool _shortestDistanceLineActive;

		/// <summary>
		/// One cursor per remote user id, created on that user's first UpdateCursor call.
		/// </summary>
		private Dictionary<int, CursorComponent> _cursors = new Dictionary<int, CursorComponent>();

		/// <summary>
		/// A running counter appended to the names of generated model GameObjects. For example, the
		/// first model named "Knight" becomes "Knight1".
		/// </summary>
		private int _elementsCreated;

		/// <summary>
		/// The last broadcast cursor position, in the local space of the ground's parent, and the
		/// time it was sent.
		/// </summary>
		private Vector2 _lastMousePosition;

		private float _lastMousePositionSentTime;

		/// <summary>
		/// Reflects the number of selected elements: None for 0, One for 1, Multiple for more than
		/// 1.
		/// </summary>
		private enum Selection
		{
			None,
			One,
			Multiple
		}

		/// <summary>
		/// Linked or Unlinked applies only when a single model or tool is selected. Every other
		/// case uses None.
		/// </summary>
		private enum Link
		{
			None,
			Linked,
			Unlinked
		}

		public TableContent()
		{
			// Creates the observable fields before Start assigns their values.
			AddObservablesWithReflections();
		}

		private void Start()
		{
			// The stored label preference counts as on only when it equals 1. The default of 0
			// means labels start hidden.
			_isNameLabelsActive.Value = PlayerPrefsProxy.GetInt(LocalConstants.LABELS_NAME_ACTIVE, 0) == 1;
			_trashSelectedModels.Value = TrashSelectedModels;
			_toggleMovementAxisLocked.Value = ToggleMovementAxisLocked;
			// The base tongue starts active, so GetTouchedElement does not redirect touches on
			// linked models to their container.
			_isBaseTongueActive.Value = true;
			_toggleBaseTongueActive.Value = ToggleBaseTongueActive;
			_toggleLineOfSightActive.Value = ToggleLineOfSightActive;
			_toggleNameLabelsActive.Value = ToggleNameLabelsActive;
			_linkUnlink.Value = LinkUnlink;
			_toggleMagnet.Value = ToggleMagnet;
			_toggleSnapToEdgeIntent.Value = ToggleSnapToEdgeIntent;
			_saveMatch.Value = SaveMatch;
			_toggleRotationPivot.Value = ToggleRotationPivot;
			_cloneSelection.Value = CloneSelection;
			_addWound.Value = AddWound;
			_removeWound.Value = RemoveWound;
			_rotationArrow.SetTouchDelegate(OnRotationArrowTouch, true);
			// The sorting arrows react on touch-up, while the rotation arrow receives the full
			// touch stream.
			_sortingArrows.transform.Find("ArrowUp").GetComponent<TouchManager>().SetTouchUpDelegate(OnSortingArrowUpTouchUp, true);
			_sortingArrows.transform.Find("ArrowDown").GetComponent<TouchManager>().SetTouchUpDelegate(OnSortingArrowDownTouchUp, true);
		}

		/// <summary>
		/// Triggered by the wound button or by the plus and equals keys. It applies only when
		/// exactly one element is selected and UpdateSelectionState has allowed adding. For a model
		/// it adds a wound and enables removal; for a container it adds a model instead.
		/// </summary>
		private void AddWound()
		{
			var count = SelectedModels.Count;
			var addWound = _canAddWound.Value;
			if (count == 1 && addWound)
			{
				var modelOnTable = SelectedModels[0] as ModelOnTable;
				var modelsBaseContainer = SelectedModels[0] as ModelsBaseContainer;
				if (modelOnTable != null)
				{
					modelOnTable.AddWound();
					_canRemoveWound.Value = true;
				}
				else if (modelsBaseContainer != null)
				{
					modelsBaseContainer.AddLastModel();
				}
			}
		}

		/// <summary>
		/// Triggered by the wound button or the minus key. For a model, removal is disabled once
		/// its wounds reach 0 or below. The container branch removes the last model and leaves
		/// _canRemoveWound unchanged.
		/// </summary>
		private void RemoveWound()
		{
			var count = SelectedModels.Count;
			var remWound = _canRemoveWound.Value;
			if (count != 1 || !remWound)
			{
				return;
			}
			var modelOnTable = SelectedModels[0] as ModelOnTable;
			var modelsBaseContainer = SelectedModels[0] as ModelsBaseContainer;
			if (modelOnTable != null)
			{
				modelOnTable.RemoveWound();
				if (modelOnTable.Model.wounds <= 0)
				{
					_canRemoveWound.Value = false;
				}
			}
			else if (modelsBaseContainer != null)
			{
				modelsBaseContainer.RemoveLastModel();
			}
		}

		/// <summary>
		/// Flips the label setting, saves it as 1 or 0, and applies it to every container and
		/// model.
		/// </summary>
		private void ToggleNameLabelsActive()
		{
			_isNameLabelsActive.Value = !_isNameLabelsActive.Value;
			var labelsNameActive = _isNameLabelsActive.Value ? 1 : 0;
			PlayerPrefsProxy.SetInt(LocalConstants.LABELS_NAME_ACTIVE, labelsNameActive);
			var modelBases = _tc.ModelBases.Elements;
			var count = modelBases.Count;
			for (var i = 0; i < count; i++)
			{
				var elementOnTable = modelBases[i];
				elementOnTable.ToggleElementNameLabel(_isNameLabelsActive.Value);
			}
			var models = _tc.Models.Elements;
			var modelsCount = models.Count;
			for (var j = 0; j < modelsCount; j++)
			{
				var model = models[j];
				// An element that is not a ModelOnTable counts as unlinked here.
				var hasNoModelsBaseLinked = (model as ModelOnTable)?.ModelsBaseContainerLink == null;
				// Linked models are switched only when labels are turned off. Turning labels on
				// shows the label on their container, which the first loop already toggled, and
				// not on each linked model.
				if (hasNoModelsBaseLinked || !_isNameLabelsActive.Value)
				{
					model.ToggleElementNameLabel(_isNameLabelsActive.Value);
				}
			}
		}

		/// <summary>
		/// Pivot values other than the three listed stay unchanged. The curves are refreshed right
		/// away rather than waiting for the next Update.
		/// </summary>
		private void ToggleRotationPivot()
		{
			if (_rotationPivot.Value == WheelingRotationPivot.Center)
			{
				_rotationPivot.Value = WheelingRotationPivot.Left;
			}
			else if (_rotationPivot.Value == WheelingRotationPivot.Left)
			{
				_rotationPivot.Value = WheelingRotationPivot.Right;
			}
			else if (_rotationPivot.Value == WheelingRotationPivot.Right)
			{
				_rotationPivot.Value = WheelingRotationPivot.Center;
			}
			SetWheelingCurves();
		}

		/// <summary>
		/// Runs every frame from Update as well. The activeSelf checks avoid calling
		/// SetActive(false) on an object that is already inactive.
		/// </summary>
		private void SetWheelingCurves()
		{
			var rotationPivot = _rotationPivot.Value;
			var showWheelingCurves = _canEditRotationPivot.Value && rotationPivot != WheelingRotationPivot.Center && SelectedModels.Count == 1;
			if (showWheelingCurves)
			{
				var elementType = SelectedModels[0].ElementType;
				var isContainerOrModel = elementType == ElementType.Container || elementType == ElementType.Model;
				if (isContainerOrModel)
				{
					_wheelingCurves.Assemble(SelectedModels[0], rotationPivot);
				}
				else if (_wheelingCurves.gameObject.activeSelf)
				{
					_wheelingCurves.gameObject.SetActive(false);
				}
			}
			else if (_wheelingCurves.gameObject.activeSelf)
			{
				_wheelingCurves.gameObject.SetActive(false);
			}
		}

		private void ToggleMagnet()
		{
			_isMagnetActive.Value = !_isMagnetActive.Value;
		}

		private void ToggleSnapToEdgeIntent()
		{
			_snapToEdgeIntent.Value = !_snapToEdgeIntent.Value;
		}

		/// <summary>
		/// Elements from other users are added directly, without undo and without changing the
		/// local selection. The local user's own elements go through an AddElementsCommand on the
		/// undo stack.
		/// </summary>
		public void AddElementsFromUser(List<ElementBinaryData> elements, int userId)
		{
			if (userId != _dataService.UserData.id)
			{
				AddElements(elements, false);
			}
			else
			{
				_tc.TableCommandsUndoRedo.ExecuteCommand(new AddElementsCommand(elements));
			}
		}

		/// <summary>
		/// Runs in two passes so that every container exists before any model looks up its
		/// container by containerUniqueId in CreateModelOnTable. containerUniqueId keeps the id of
		/// the last container in the list, or -1 when the list has none.
		/// </summary>
		public void AddElements(List<ElementBinaryData> elements, bool selectElements)
		{
			var containerUniqueId = -1;
			var count = elements.Count;
			for (var i = 0; i < count; i++)
			{
				var elementBinaryData = elements[i];
				var isContainer = elementBinaryData.ElementType == ElementType.Container;
				if (!isContainer)
				{
					continue;
				}
				CreateModelsBaseContainer(elementBinaryData);
				containerUniqueId = elementBinaryData.uniqueId;
			}
			var count2 = elements.Count;
			for (var j = 0; j < count2; j++)
			{
				var element = elements[j];
				var isModel = element.ElementType != ElementType.Container;
				if (!isModel)
				{
					continue;
				}
				// The modelId chooses a dedicated prefab. Any other id falls through to a generic
				// ModelOnTable.
				if (element.modelId == LocalConstants.SPECIAL_METER_ID)
				{
					CreateSpecialMeter(element);
				}
				else if (element.modelId == LocalConstants.TEXT_ON_TABLE_ID)
				{
					CreateTextOnTable(element);
				}
				else if (element.modelId == LocalConstants.TIMER_ON_TABLE_ID)
				{
					CreateTimerOnTable(element);
				}
				else
				{
					CreateModelOnTable(element);
				}
			}
			if (selectElements)
			{
				var elementsCount = elements.Count;
				if (elementsCount > 0)
				{
					// allModels is true only when a container was added and every non-container
					// element belongs to it. For example, [container 7, model a (container 7),
					// model b (container 7)] selects just container 7. If b had container 0, then
					// 7, a and b are each selected individually.
					var allModels = false;
					if (containerUniqueId != -1)
					{
						allModels = true;
						for (var k = 0; k < elementsCount; k++)
						{
							var element = elements[k];
							var isModel = element.ElementType != ElementType.Container;
							var hasNoContainerUniqueId = element.containerUniqueId != containerUniqueId;
							if (isModel && hasNoContainerUniqueId)
							{
								allModels = false;
							}
						}
					}
					var selectedModelsCount = SelectedModels.Count;
					var currentContainerId = 0;
					if (selectedModelsCount == 1 && (SelectedModels[0] as ModelsBaseContainer) != null)
					{
						currentContainerId = (SelectedModels[0] as ModelsBaseContainer).UniqueId;
					}
					// The current selection is kept when a single container is selected and
					// exactly one element belonging to it is added. For example, adding one model
					// to the selected base keeps that base selected.
					var replaceSelection = !(selectedModelsCount == 1 && (SelectedModels[0] as ModelsBaseContainer) != null && elementsCount == 1 && elements[0].containerUniqueId == currentContainerId);
					if (replaceSelection)
					{
						UnselectAll();
						if (allModels)
						{
							AddToSelectedModels(containerUniqueId);
							var count5 = SelectedModels.Count;
							var modelBase = count5 == 1 ? SelectedModels[0] as ModelsBaseContainer : null;
							var isModelBase = count5 == 1 && modelBase != null;
							if (isModelBase)
							{
								modelBase.Selected(true);
							}
						}
						else
						{
							var count6 = elements.Count;
							for (var l = 0; l < count6; l++)
							{
								// AddToSelectedModels(int) skips ids that are missing and elements
								// that are not interactable.
								AddToSelectedModels(elements[l].uniqueId);
							}
						}
						UpdateSelectionState();
						PositionAroundModelModifiers();
					}
				}
			}
		}

		/// <summary>
		/// Builds a plain ModelOnTable, puts it on the layer that matches its ElementType, links it
		/// to its container when it has one, and registers it.
		/// </summary>
		private void CreateModelOnTable(ElementBinaryData element)
		{
			// When base_shape is above 2, the element's geometry is replaced with fixed values: a
			// 25×25 footprint with its pivot at the center, position 0,0, rotation 0 and userId 0.
			var isTool = element.base_shape > 2;
			if (isTool)
			{
				element.x = 0f;
				element.y = 0f;
				element.base_shape = 1;
				element.width = 25f;
				element.length = 25f;
				element.rotation = 0f;
				element.pivot_x = 12.5f;
				element.pivot_y = 12.5f;
				element.texture_width = 100;
				element.texture_height = 100;
				element.image_scale = 4f;
				element.userId = 0;
			}
			var name = element.name;
			var elementNumber = _elementsCreated + 1;
			_elementsCreated = elementNumber;
			var modelOnTable = new GameObject(name + elementNumber, typeof(ModelOnTable)).GetComponent<ModelOnTable>();
			modelOnTable.Model = element;
			modelOnTable.SetDefaultSprite(_defaultMissingElementSprite);
			modelOnTable.LoadModel();
			modelOnTable.TouchManager.SetTouchDelegate(OnModelTouch, true);
			// Each type gets its own sorting layer, parent and TableComponents list.
			// ScheduleResort asks that list to reorder. Scenics also move to the "Map" physics
			// layer.
			if (element.ElementType == ElementType.Scenic)
			{
				modelOnTable.SpriteRenderer.sortingLayerName = "MapScenics";
				_tc.Scenics.Elements.Add(modelOnTable);
				_tc.Scenics.ScheduleResort = true;
				modelOnTable.gameObject.transform.SetParent(_tc.Scenics.transform, false);
				modelOnTable.gameObject.layer = LayerMask.NameToLayer("Map");
			}
			else if (element.ElementType == ElementType.Model || element.ElementType == ElementType.Tool)
			{
				if (element.ElementType == ElementType.Model)
				{
					modelOnTable.SpriteRenderer.sortingLayerName = "MapModels";
					_tc.Models.Elements.Add(modelOnTable);
					_tc.Models.ScheduleResort = true;
					modelOnTable.gameObject.transform.SetParent(_tc.Models.transform, false);
					// Only models without a container show their own name label. For linked
					// models, the container carries the label.
					var hasNoContainer = element.containerUniqueId == 0;
					if (hasNoContainer)
					{
						modelOnTable.ToggleElementNameLabel(_isNameLabelsActive.Value);
					}
				}
				else if (element.ElementType == ElementType.Tool)
				{
					modelOnTable.SpriteRenderer.sortingLayerName = "MapTools";
					_tc.Tools.Elements.Add(modelOnTable);
					_tc.Tools.ScheduleResort = true;
					modelOnTable.gameObject.transform.SetParent(_tc.Tools.transform, false);
				}
				var hasContainer = element.containerUniqueId != 0;
				if (hasContainer)
				{
					// Searches the ModelBases children linearly, not AllElementsOnTable. If no
					// container matches, the model stays unlinked.
					var componentsInChildren = _tc.ModelBases.GetComponentsInChildren<ModelsBaseContainer>();
					var i = 0;
					while (i < componentsInChildren.Length)
					{
						var modelsBaseContainer = componentsInChildren[i];
						var isSameContainer = modelsBaseContainer.UniqueId == element.containerUniqueId;
						if (isSameContainer)
						{
							modelsBaseContainer.AddModel(modelOnTable);
							modelOnTable.ModelsBaseContainerLink = modelsBaseContainer;
							break;
						}
						i++;
					}
				}
			}
			// Every type is registered here, including scenics and tools.
			AllElementsOnTable[modelOnTable.UniqueId] = modelOnTable;
		}

		private void ToggleMovementAxisLocked()
		{
			_isMovementAxisLocked.Value = !_isMovementAxisLocked.Value;
		}

		/// <summary>
		/// Moves all selected elements by one step along the first selected element's own axes, so
		/// Up follows its facing. One press moves INCH_TO_PIXEL, or a tenth of that with nudge
		/// (Ctrl or Cmd). For example, with rotation 0, Up moves +INCH_TO_PIXEL on y.
		/// </summary>
		private void FixedMoveSelectedModels(MoveDirection direction, bool nudge)
		{
			var moveAmount = MoveDirection.Up == direction
				? SelectedModels[0].transform.up
				: MoveDirection.Down == direction
					? -SelectedModels[0].transform.up
					: MoveDirection.Right == direction
						? SelectedModels[0].transform.right
						: MoveDirection.Left == direction
							? -SelectedModels[0].transform.right
							: Vector3.zero;
			var rotated = Framework.Common.Locator.Get<TableMapService>().Model.Rotated;
			if (rotated)
			{
				// On a rotated map the table is mirrored, so the offset is negated to keep the
				// on-screen direction.
				moveAmount *= -1f;
			}
			moveAmount *= LocalConstants.INCH_TO_PIXEL;
			if (nudge)
			{
				moveAmount *= 0.1f;
			}
			// Unlike a drag, this command is created and executed right away, giving one undo step
			// per key press.
			var moveRotateElementsCommand = new MoveRotateElementsCommand(GetElementsPositionsList(SelectedModels, true), default(Vector2));
			moveRotateElementsCommand.AddToOriginalPosition(moveAmount.x, moveAmount.y, false);
			_tc.TableCommandsUndoRedo.ExecuteCommand(moveRotateElementsCommand);
			PositionAroundModelModifiers();
		}

		/// <summary>
		/// Handles every touch on every element. A moving touch updates the pending drag command.
		/// Down resolves the hit element and changes the selection. Up commits the drag or finishes
		/// a forwarded ground touch. Hover records the target for distance measuring.
		/// </summary>
		private void OnModelTouch(TouchManager touchManager)
		{
			var isMoving = touchManager.isMoving;
			if (isMoving)
			{
				_lastHoveringElementTouchManager = null;
				var canMoveCurrentSelection = _canMoveCurrentSelection;
				var isSpectator = Framework.Common.Locator.Get<TableService>().IsSpectator();
				var notSpectator = !isSpectator;
				var touchManagerExists = touchManager != null;
				var simulatingGroundTouch = _simulatingGroundTouch;
				var hasSelectedModels = SelectedModels.Count > 0;
				var isTouchCountUnderTwo = Input.touchCount < 2;
				// Dragging needs all of these: movement allowed, not a spectator, no forwarded
				// ground touch, a non-empty selection and fewer than two fingers. The two-finger
				// limit leaves multi-touch to other handlers.
				var moveCurrentSelection = canMoveCurrentSelection && notSpectator && touchManagerExists && !simulatingGroundTouch && hasSelectedModels && isTouchCountUnderTwo;
				if (moveCurrentSelection)
				{
					// The drag delta is divided by the scale of the ground's parent, which turns
					// it from world units into table units.
					var vector = (Vector2)(touchManager.currentWorldTouchPosition - touchManager.initialWorldTouchPosition) / _tc.Ground.transform.parent.GetScale();
					var angle = Mathf.Atan2(vector.y, vector.x);
					var isShiftPressed = KeyboardHelper.IsShiftPressed();
					if (isShiftPressed)
					{
						// With Shift held, the fractional inch is removed along the drag direction
						// so the drag length becomes whole inches. For example, a length of 2.3
						// inches gives a fraction of 0.3 and is shortened to 2 inches.
						var inchFraction = vector.magnitude / LocalConstants.INCH_TO_PIXEL % 1f;
						var hasInchFraction = inchFraction > 0f;
						if (hasInchFraction)
						{
							vector.x -= Mathf.Cos(angle) * inchFraction * LocalConstants.INCH_TO_PIXEL;
							vector.y -= Mathf.Sin(angle) * inchFraction * LocalConstants.INCH_TO_PIXEL;
							angle = Mathf.Atan2(vector.y, vector.x);
						}
					}
					var movementAxisLocked = _isMovementAxisLocked.Value;
					Game.Common.Data.ElementType? elementType;
					if (movementAxisLocked)
					{
						elementType = SelectedModels[0]?.ElementType;
						var hasElementType = elementType != null;
						// The axis lock applies only when the first selected element is a
						// container or a model.
						movementAxisLocked = (hasElementType && (elementType.GetValueOrDefault() == Game.Common.Data.ElementType.Container ||
						                               elementType.GetValueOrDefault() == Game.Common.Data.ElementType.Model));
					}
					if (movementAxisLocked)
					{
						var magnitude = vector.magnitude;
						var snappedRotation = SelectedModels[0].Model.rotation;
						angle *= Mathf.Rad2Deg;
						// Snaps the drag direction to the nearest quarter turn relative to the
						// element's rotation and keeps its length. For example, rotation 30° and a
						// drag at 100° give (100−30)/90 = 0.78, which rounds to 1, so the drag
						// runs at 120°.
						var quarterTurns = Mathf.Round((angle - snappedRotation) / 90f);
						snappedRotation += quarterTurns * 90f;
						snappedRotation *= Mathf.Deg2Rad;
						vector.x = Mathf.Cos(snappedRotation) * magnitude;
						vector.y = Mathf.Sin(snappedRotation) * magnitude;
						angle = Mathf.Atan2(vector.y, vector.x);
					}
					var rotated = Framework.Common.Locator.Get<TableMapService>().Model.Rotated;
					if (rotated)
					{
						vector *= -1f;
					}
					var tableCommandsUndoRedo = _tc.TableCommandsUndoRedo;
					// The command captures the starting positions on the first drag frame. Every
					// later frame sets the offset from those originals, so small errors do not
					// accumulate.
					if (tableCommandsUndoRedo.MoveRotateElementsCommand == null)
					{
						tableCommandsUndoRedo.MoveRotateElementsCommand = new MoveRotateElementsCommand(GetElementsPositionsList(SelectedModels, true), default(Vector2));
					}
					_tc.TableCommandsUndoRedo.MoveRotateElementsCommand.AddToOriginalPosition(vector.x, vector.y, _isMagnetActive.Value);
					var modelId = SelectedModels[0]?.ModelId;
					// No distance line is drawn while a special meter is dragged. Other elements
					// show the drag length with 1 decimal.
					if (modelId != LocalConstants.SPECIAL_METER_ID)
					{
						DistanceLine(vector.magnitude, angle, 1);
					}
				}
			}
			else
			{
				var state = touchManager.State;
				if (state == TouchManager.States.Down)
				{
					var isDoubleClick = touchManager.isDoubleClick;
					if (isDoubleClick)
					{
						// A double click zooms in by a factor of 1.3 and does nothing else.
						_tc.TableZoom.ZoomIn(1.3f);
						return;
					}
					// When the element checks sprite alpha, the touch may belong to another
					// element underneath. Without Ctrl or Cmd, the touch is handed to that
					// element. With Ctrl or Cmd, or when the ground was hit, the press is
					// forwarded to the ground collider and handling stops without selecting
					// anything.
					var alphaCheck = touchManager.GetComponent<SpriteRendererTouchAlphaCheck>();
					if (alphaCheck)
					{
						var hitTouchManager = alphaCheck.GetHitTouchManager(touchManager);
						var hitTouchManagerExists = hitTouchManager != null;
						var hitHasElementOnTable = hitTouchManagerExists && hitTouchManager.GetComponent<ElementOnTable>();
						var controlOrCommandPressed = KeyboardHelper.IsControlOrCommandPressed();
						var noControlOrCommandPressed = !controlOrCommandPressed;
						var useHitElement = hitHasElementOnTable && noControlOrCommandPressed;
						if (useHitElement)
						{
							touchManager = hitTouchManager;
						}
						else
						{
							var controlOrCommandPressed2 = KeyboardHelper.IsControlOrCommandPressed();
							var hitsGround = hitTouchManager == _tc.GroundCollider.gameObject.GetOrAddComponent<TouchManager>();
							if (controlOrCommandPressed2 || hitsGround)
							{
								_simulatingGroundTouch = true;
								var pointerDownHandlerAll = new PointerEventData(EventSystem.current);
								ExecuteEvents.Execute<IPointerDownHandler>(_tc.GroundCollider.gameObject, pointerDownHandlerAll, ExecuteEvents.pointerDownHandler);
							}
							return;
						}
					}
					// Moving is allowed by default. It is revoked below when the element is not
					// interactable.
					_canMoveCurrentSelection = true;
					var touchedElement = GetTouchedElement(touchManager);
					var isInteractable = touchedElement.IsInteractable;
					// Touching a non-interactable element either consumes a pending snap-to-edge
					// or selects that element alone in a read-only way. The touch is invalidated
					// before returning in both cases.
					if (!isInteractable)
					{
						var needsAlignment = TryToAlignToEdge(touchedElement);
						if (!needsAlignment)
						{
							UnselectAll();
							AddToSelectedModels(touchedElement);
							UpdateSelectionState();
							_canMoveCurrentSelection = false;
						}
						touchManager.InvalidateTouch();
						return;
					}
					var alreadySelected = SelectedModels.Contains(touchedElement);
					if (!alreadySelected)
					{
						// Shift adds to the selection. A container that is already first in the
						// selection, or the container just touched, is expanded to all of its
						// models.
						var isShiftPressed = KeyboardHelper.IsShiftPressed();
						if (isShiftPressed)
						{
							var hasSelectedModels = SelectedModels.Count > 0;
							if (hasSelectedModels)
							{
								var isSelectedModelsBase = SelectedModels[0].ElementType == ElementType.Container;
								if (isSelectedModelsBase)
								{
									SelectAllModelsOfContainer(SelectedModels[0] as ModelsBaseContainer);
								}
								var isModelBase = touchedElement.ElementType == ElementType.Container;
								if (isModelBase)
								{
									SelectAllModelsOfContainer(touchedElement as ModelsBaseContainer);
								}
							}
						}
						else
						{
							// Without Shift, a pending snap-to-edge moves the selected element
							// against the touched one and keeps the selection as it was.
							if (!TryToAlignToEdge(touchedElement))
							{
								UnselectAll();
							}
							else
							{
								touchManager.InvalidateTouch();
								return;
							}
						}
						AddToSelectedModels(touchedElement);
						MoveElementOnTopSortingOrder(touchedElement);
						// When the first selected element is a container, it is highlighted. If a
						// link was pending, the container becomes the link target: all elements
						// are shown again, the link is broadcast and applied locally, and the
						// pending state is cleared.
						if (SelectedModels[0].ElementType == ElementType.Container)
						{
							(SelectedModels[0] as ModelsBaseContainer).Selected(true);
							var hasLinkingModelContainer = _linkingModel != null;
							if (hasLinkingModelContainer)
							{
								ShowOnlyPersonalModelBases(false);
								_multiplayer.SendMessage("LinkModel", _linkingModel.UniqueId, SelectedModels[0].UniqueId, true);
								LinkModelWithContainer(_linkingModel, SelectedModels[0] as ModelsBaseContainer);
								_linkingModel = null;
							}
						}
						UpdateSelectionState();
					}
					// The modifiers are hidden while the finger is down. The distance line is
					// anchored at the center of the selection's world bounds.
					_rotationArrow.gameObject.SetActive(false);
					_pivotRotationButton.gameObject.SetActive(false);
					_sortingArrows.SetActive(false);
					var selectedBounds = GetSelectedBounds(true);
					SetDistanceLineLocalPosition(selectedBounds.center);
				}
				else
				{
					state = touchManager.State;
					if (state == TouchManager.States.Up)
					{
						if (_simulatingGroundTouch)
						{
							_simulatingGroundTouch = false;
							var pointerUpHandlerData = new PointerEventData(EventSystem.current);
							ExecuteEvents.Execute<IPointerUpHandler>(_tc.GroundCollider.gameObject, pointerUpHandlerData, ExecuteEvents.pointerUpHandler);
						}
						else
						{
							var canMoveCurrentSelection = _canMoveCurrentSelection;
							var notSpectator = !Framework.Common.Locator.Get<TableService>().IsSpectator();
							var canMove = canMoveCurrentSelection && notSpectator;
							if (canMove)
							{
								// Commits the drag through the undo stack and then drops the
								// pending command, so the next drag captures fresh originals.
								_tc.TableCommandsUndoRedo.ExecuteCommand(_tc.TableCommandsUndoRedo.MoveRotateElementsCommand);
								_tc.TableCommandsUndoRedo.MoveRotateElementsCommand = null;
								ClearDistanceLine();
								PositionAroundModelModifiers();
							}
						}
					}
					else
					{
						var isHovering = touchManager.isHovering;
						if (isHovering)
						{
							// Stores the hover target and time that ShortestDistanceLineActive
							// uses to measure against the selection.
							_lastHoveringElementTouchManager = touchManager;
							if (touchManager.isHovering)
							{
								_lastHoveringElementTime = Time.time;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Consumes the one-shot snap intent. It returns true only after snapping the single
		/// selected container or model to the touched element, and it resets the intent so the next
		/// touch selects normally.
		/// </summary>
		private bool TryToAlignToEdge(ElementOnTable elementOnTable)
		{
			var count = SelectedModels.Count;
			var isSelectionOne = (count == 1);
			if (isSelectionOne)
			{
				var elementType = SelectedModels[0].ElementType;
				var isContainerOrModel = (elementType == ElementType.Container || elementType == ElementType.Model);
				if (isContainerOrModel)
				{
					var isSnapActive = _snapToEdgeIntent.Value;
					var canSnap = _canSnapToEdge.Value;
					var canSnapToEdge = isSnapActive && canSnap && SelectedModels[0].IsInteractable;
					if (canSnapToEdge)
					{
						SnapToClosestEdge(SelectedModels[0], elementOnTable);
						_snapToEdgeIntent.Value = false;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// When the base tongue is hidden, a touch on a linked model resolves to its container, so
		/// the whole unit is selected or measured. A null component is returned as null.
		/// </summary>
		private ElementOnTable GetTouchedElement(TouchManager touchManager)
		{
			var component = touchManager.GetComponent<ElementOnTable>();
			var isNotBaseTongueVisible = !_isBaseTongueActive.Value;
			var modelOnTable = component as ModelOnTable;
			var extractModelBase = isNotBaseTongueVisible && component != null && component.ElementType != ElementType.Container && modelOnTable != null && modelOnTable.ModelsBaseContainerLink != null;
			if (extractModelBase)
			{
				component = modelOnTable.ModelsBaseContainerLink;
			}
			return component;
		}

		/// <summary>
		/// Adds every model of the container that is not already selected. The caller is
		/// responsible for calling UpdateSelectionState.
		/// </summary>
		private void SelectAllModelsOfContainer(ModelsBaseContainer container)
		{
			foreach (ModelOnTable modelOnTable in container.ModelsOnTable)
			{
				var alreadySelected = SelectedModels.Contains(modelOnTable);
				if (!alreadySelected)
				{
					AddToSelectedModels(modelOnTable);
				}
			}
		}

		/// <summary>
		/// Runs every frame. It shows the lines of sight only when they are enabled and exactly one
		/// container or model is selected; in every other case they are hidden.
		/// </summary>
		private void SetLineOfSight()
		{
			var isActive = _isLineOfSightActive.Value;
			var selectedModelsIsOne = SelectedModels.Count == 1;
			var modelElementType = selectedModelsIsOne ? SelectedModels[0].ElementType : (ElementType?)null;
			var condition = modelElementType == ElementType.Container || modelElementType == ElementType.Model;
			var lineOfSightIsActive = isActive && selectedModelsIsOne && condition;
			if (lineOfSightIsActive)
			{
				if (_linesOfSight.Model == null)
				{
					// Created once and reused for every later selection.
					_linesOfSight.Model = new SimpleLinesOfSightModel
					{
						DistanceCorners = 24,
						DistanceCircle = 24,
						HasCircle = true,
						HasCorners = true,
						HasWheels = true
					};
				}
				var linesOfSightModel = _linesOfSight.Model;
				var isRoundBase = SelectedModels[0].Model.base_shape == 2;
				var selectedWidth = SelectedModels[0].Model.width / LocalConstants.INCH_TO_PIXEL;
				var selectedHeight = SelectedModels[0].Model.length / LocalConstants.INCH_TO_PIXEL;
				// Size and shape are pushed, and change is raised, only when they differ. This
				// avoids rebuilding the lines every frame. Width and length are converted to
				// inches first.
				if (linesOfSightModel.IsRoundBase != isRoundBase || linesOfSightModel.Width != selectedWidth || linesOfSightModel.Height != selectedHeight)
				{
					linesOfSightModel.IsRoundBase = isRoundBase;
					linesOfSightModel.Width = selectedWidth;
					linesOfSightModel.Height = selectedHeight;
					linesOfSightModel.RaiseChange();
				}
				// Follows the element's position and rotation every frame, so the lines track it
				// during drags.
				_linesOfSight.transform.SetPositionAndRotation2D(SelectedModels[0].Model.x, SelectedModels[0].Model.y, SelectedModels[0].Model.rotation);
				var gameObject = _linesOfSight.gameObject;
				var activeSelf = gameObject.activeSelf;
				if (!activeSelf)
				{
					gameObject.SetActive(true);
				}
			}
			else
			{
				var gameObject = _linesOfSight.gameObject;
				if (gameObject.activeSelf)
				{
					gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Ignores duplicates and tints new entries light blue through ColorMultiplier. It does not
		/// refresh the observables; callers follow it with UpdateSelectionState.
		/// </summary>
		public void AddToSelectedModels(ElementOnTable element)
		{
			var alreadyHasElement = SelectedModels.Contains(element);
			if (!alreadyHasElement)
			{
				SelectedModels.Add(element);
				element.TouchManager.GetOrAddComponent<ColorMultiplier>().color = new Color(0.5f, 0.5f, 1f, 1f);
			}
		}

		/// <summary>
		/// Unknown ids and non-interactable elements are skipped silently.
		/// </summary>
		private void AddToSelectedModels(int uniqueId)
		{
			ElementOnTable value;
			var foundElement = AllElementsOnTable.TryGetValue(uniqueId, out value);
			if (foundElement)
			{
				var isInteractable = value.IsInteractable;
				if (isInteractable)
				{
					AddToSelectedModels(value);
				}
			}
		}

		/// <summary>
		/// Lays out the rotation arrow, sorting arrows and pivot button around the selection's
		/// world bounds, and fills in the angle text. An empty or non-interactable selection hides
		/// them all.
		/// </summary>
		public void PositionAroundModelModifiers()
		{
			var hasSelectedModels = SelectedModels.Count > 0;
			var hasElementSelected = hasSelectedModels && SelectedModels[0] != null;
			var hasSelectedElement = hasElementSelected && SelectedModels[0].IsInteractable;
			if (hasSelectedElement)
			{
				var rectangle = GetSelectedBounds(true);
				_rotationArrow.gameObject.SetActive(true);
				var count = SelectedModels.Count;
				var onlyOneModel = count == 1;
				if (onlyOneModel)
				{
					var elementType = SelectedModels[0].ElementType;
					var elementIsTool = elementType == ElementType.Tool;
					if (elementIsTool)
					{
						var modelId = SelectedModels[0].ModelId;
						switch (modelId)
						{
							// The rotation arrow is hidden for a single special meter or timer.
							case LocalConstants.SPECIAL_METER_ID:
							case LocalConstants.TIMER_ON_TABLE_ID:
								_rotationArrow.gameObject.SetActive(false);
								break;
						}
					}
					else
					{
						// The sorting arrows appear only for a single scenic, 70 units to the
						// right of the bounds and at mid height.
						var elementIsScenic = elementType == ElementType.Scenic;
						if (elementIsScenic)
						{
							_sortingArrows.SetActive(true);
							_sortingArrows.transform.localPosition = new Vector3(
								rectangle.x + rectangle.width + 70f,
								rectangle.y + rectangle.height / 2f);
						}
					}
				}
				_rotationArrow.transform.localPosition = new Vector3(rectangle.x - 70f, rectangle.y + rectangle.height / 2f);
				var canEditRotationPivot = _canEditRotationPivot.Value;
				// The pivot button uses the same position as the sorting arrows.
				// UpdateSelectionState never allows pivot editing for scenics, so the two are not
				// shown together.
				if (canEditRotationPivot)
				{
					_pivotRotationButton.gameObject.SetActive(true);
					_pivotRotationButton.transform.localPosition = new Vector3(
						rectangle.x + rectangle.width + 70f,
						rectangle.y + rectangle.height / 2f);
				}
				// The rotation is truncated, not rounded. For example, 45.7 is shown as "45°".
				var rotation = (int)SelectedModels[0].Model.rotation;
				_rotationAngle.Value = rotation + "°";
				_trashcanVisible.Value = true;
			}
			else
			{
				HideModelsModifiers();
			}
		}

		private void HideModelsModifiers()
		{
			_rotationArrow.gameObject.SetActive(false);
			_pivotRotationButton.gameObject.SetActive(false);
			_trashcanVisible.Value = false;
			_sortingArrows.SetActive(false);
		}

		/// <summary>
		/// Snapshots the id, position and rotation of each element. It returns null for a null or
		/// empty list. When the list holds exactly one container, that container's models are
		/// appended so they move with it; containers in a larger list are not expanded.
		/// </summary>
		public ElementsPositionsListBinaryData GetElementsPositionsList(List<ElementOnTable> elements, bool moveSortUp)
		{
			var isElementsNotNull = elements?.Count > 0;
			if (isElementsNotNull)
			{
				var result = new ElementsPositionsListBinaryData
				{
					elements = new List<ElementPositionBinaryData>()
				};
				var count = elements.Count;
				for (var i = 0; i < count; i++)
				{
					var isNotNull = elements[i] != null;
					if (isNotNull)
					{
						result.elements.Add(new ElementPositionBinaryData
						{
							uniqueId = elements[i].UniqueId,
							x = elements[i].Model.x,
							y = elements[i].Model.y,
							rotation = elements[i].Model.rotation
						});
						// With moveSortUp, every captured element, including the appended models,
						// is raised to the top of its layer.
						if (moveSortUp)
						{
							MoveElementOnTopSortingOrder(elements[i]);
						}
						var elementsCountIsOne = elements.Count == 1;
						var isModelsBase = elements[i].ElementType == ElementType.Container;
						var containsModelsBases = elementsCountIsOne && isModelsBase;
						if (containsModelsBases)
						{
							var modelsBaseContainer = elements[i] as ModelsBaseContainer;
							var countModelsOnTable = modelsBaseContainer.ModelsOnTable.Count;
							for (var j = 0; j < countModelsOnTable; j++)
							{
								result.elements.Add(new ElementPositionBinaryData
								{
									uniqueId = modelsBaseContainer.ModelsOnTable[j].UniqueId,
									x = modelsBaseContainer.ModelsOnTable[j].Model.x,
									y = modelsBaseContainer.ModelsOnTable[j].Model.y,
									rotation = modelsBaseContainer.ModelsOnTable[j].Model.rotation
								});
								if (moveSortUp)
								{
									MoveElementOnTopSortingOrder(modelsBaseContainer.ModelsOnTable[j]);
								}
							}
						}
					}
				}
				return result;
			}
			return null;
		}

		/// <summary>
		/// Scenics are not handled here. Their order changes only through the sorting arrows.
		/// </summary>
		private void MoveElementOnTopSortingOrder(ElementOnTable element)
		{
			var elementIsModel = element.ElementType == ElementType.Model;
			if (elementIsModel)
			{
				_tc.Models.MoveOnTop(element);
				return;
			}
			var elementIsTool = element.ElementType == ElementType.Tool;
			if (elementIsTool)
			{
				_tc.Tools.MoveOnTop(element);
				return;
			}
			var elementIsModelBase = element.ElementType == ElementType.Container;
			if (elementIsModelBase)
			{
				_tc.ModelBases.MoveOnTop(element);
			}
		}

		/// <summary>
		/// Returns the union of axis-aligned boxes centered on each element's x and y and sized by
		/// GetBoundsSize. Null and destroyed entries are skipped. default(Rect) means nothing has
		/// been collected yet, and it is also the result for an empty selection.
		/// </summary>
		private Rect GetSelectedBounds(bool worldPosition)
		{
			var count = SelectedModels.Count;
			var hasSelectedModels = count > 0;
			if (hasSelectedModels)
			{
				var result = default(Rect);
				var selectedModelsCount = SelectedModels.Count;
				for (var i = 0; i < selectedModelsCount; i++)
				{
					var selectedModelExists = SelectedModels[i] != null;
					var isSelectedModelExists = selectedModelExists && SelectedModels[i].gameObject.IsDestroyed() == false;
					if (isSelectedModelExists)
					{
						var boundsSize = SelectedModels[i].GetBoundsSize();
						var rectangle = new Rect(SelectedModels[i].Model.x - (boundsSize.width * 0.5f), SelectedModels[i].Model.y - (boundsSize.height * 0.5f), boundsSize.width, boundsSize.height);
						// The first box replaces the empty default, so the union does not stretch
						// to include the origin.
						var isResultDefault = result == default(Rect);
						if (isResultDefault)
						{
							result = rectangle;
						}
						result = result.Union(rectangle);
					}
				}
				var rotated = Framework.Common.Locator.Get<TableMapService>().Model.Rotated;
				if (rotated)
				{
					// On a rotated map the rectangle is mirrored through the origin. For example,
					// x = 10 with width 4 becomes −10 − 4 = −14, so it spans −14..−10.
					result.x *= -1f;
					result.y *= -1f;
					result.x -= result.width;
					result.y -= result.height;
				}
				if (worldPosition)
				{
					// Converts to world space using the scale and position of the ground's parent.
					result.x *= _tc.Ground.transform.parent.GetScale();
					result.x += _tc.Ground.transform.parent.GetX();
					result.y *= _tc.Ground.transform.parent.GetScale();
					result.y += _tc.Ground.transform.parent.GetY();
					result.width *= _tc.Ground.transform.parent.GetScale();
					result.height *= _tc.Ground.transform.parent.GetScale();
				}
				else if (rotated)
				{
					// For table-space results the center is flipped back, which restores the
					// unmirrored position. For example, a mirrored center of −12 returns to 12.
					// OnRotationArrowTouch uses this as a rotation pivot.
					result.center = new Vector2(result.center.x * -1f, result.center.y * -1f);
				}
				return result;
			}
			return default(Rect);
		}

		private void SetDistanceLineLocalPosition(Vector2 pos)
		{
			_distanceLine.transform.localPosition = pos;
		}

		public void SetDistanceLineWorldPosition(Vector2 pos)
		{
			_distanceLine.transform.position = pos;
		}

		/// <summary>
		/// Takes a distance in table units. The line is hidden when the distance is 0 or less, or
		/// when it rounds to 0 at the given number of decimals. For example, 2.46 inches with 1
		/// decimal reads 2.5''.
		/// </summary>
		public void DistanceLine(float distance, float angle, int decimals)
		{
			var isDistanceValid = distance > 0f;
			if (isDistanceValid)
			{
				var distanceInInches = (float)Math.Round(distance / LocalConstants.INCH_TO_PIXEL, decimals);
				var isDistanceRounded = distanceInInches > 0f;
				if (isDistanceRounded)
				{
					var gameObject = _distanceLine.transform.Find("Line").gameObject;
					// The line width is scaled by the ground parent's scale to match the on-screen
					// zoom.
					gameObject.GetComponent<RectTransform>().SetSizeWidth(distance * _tc.Ground.transform.parent.GetScale());
					gameObject.transform.SetRotation2D(angle * Mathf.Rad2Deg);
					var text = distanceInInches + "''";
					var useCentimeters = PlayerPrefsProxy.GetInt(LocalConstants.USE_CENTIMETERS, 0) == 1;
					if (useCentimeters)
					{
						// When centimeters are enabled, a second row shows the distance divided by
						// 10, rounded to the same number of decimals.
						text = (text + "\n") + Math.Round(distance / 10f, decimals) + "cm";
					}
					_distanceLine.transform.Find("Text").GetComponent<TMP_Text>().text = text;
					_distanceLine.SetActive(true);
					return;
				}
				ClearDistanceLine();
			}
			else
			{
				ClearDistanceLine();
			}
		}

		public void ClearDistanceLine()
		{
			_distanceLine.transform.Find("Text").GetComponent<TMP_Text>().text = "";
			_distanceLine.SetActive(false);
		}

		/// <summary>
		/// Derives every selection-bound observable from SelectedModels, so it must be called after
		/// each change to the list. The capability flags are computed from the first element and
		/// are all cleared when that element is missing or not interactable.
		/// </summary>
		public void UpdateSelectionState()
		{
			var count = SelectedModels.Count;
			var noElementsSelected = count == 0;
			if (noElementsSelected)
			{
				_selection.Value = Selection.None;
				_singleElement.Value = null;
				_singleElementData.Value = null;
			}
			else
			{
				var singleElementSelected = SelectedModels.Count == 1;
				if (singleElementSelected)
				{
					_selection.Value = Selection.One;
					_singleElement.Value = SelectedModels[0];
					_singleElementData.Value = SelectedModels[0].Model;
				}
				else
				{
					_selection.Value = Selection.Multiple;
					_singleElement.Value = null;
					_singleElementData.Value = null;
				}
			}
			var hasSelectedModels = SelectedModels.Count > 0;
			var hasSelectedElements = hasSelectedModels && SelectedModels[0] != null;
			var hasInteractableSelectedElement = hasSelectedElements && SelectedModels[0].IsInteractable;
			if (hasInteractableSelectedElement)
			{
				_canEditCurrentSelection.Value = true;
				var selectedOne = SelectedModels.Count == 1;
				// The link state applies only to a single ModelOnTable of type Model or Tool.
				// Containers and multiple selections get None.
				var elementType = (SelectedModels[0] as ModelOnTable)?.ElementType;
				var selectedModel = selectedOne && (elementType == ElementType.Model || elementType == ElementType.Tool);
				if (selectedModel)
				{
					var isModelLinked = (SelectedModels[0] as ModelOnTable).ModelsBaseContainerLink != null;
					_linkState.Value = (isModelLinked ? Link.Linked : Link.Unlinked);
				}
				else
				{
					_linkState.Value = Link.None;
				}
				var canEditRotationPivot = _canEditRotationPivot;
				var onlyOneModel = SelectedModels.Count == 1;
				var selectedElementType = SelectedModels[0]?.ElementType;
				var baseContainerOrModel = selectedElementType == ElementType.Container || selectedElementType == ElementType.Model;
				// The pivot can be edited for a single container or model whose base_shape is not
				// 2.
				var selectOneOrBaseContainerOrModel = onlyOneModel && baseContainerOrModel;
				Observable<bool> observable = canEditRotationPivot;
				if (selectOneOrBaseContainerOrModel)
				{
					var selectedModelsOfZero = SelectedModels[0];
					bool value;
					if (selectedModelsOfZero == null)
					{
						value = true;
					}
					else
					{
						var model = selectedModelsOfZero.Model;
						value = model.base_shape != 2;
					}
					observable.Value = value;
				}
				else
				{
					observable.Value = false;
				}
				var canUseMagnet = _canUseMagnet;
				var hasSelectedModel = SelectedModels.Count == 1;
				var elementType3 = SelectedModels[0]?.ElementType;
				// The magnet is available only for a single model that is linked to a container.
				var modelSelectedAndIsModelOnTable = hasSelectedModel && elementType3 == ElementType.Model;
				bool canUseMagnetValue;
				if (modelSelectedAndIsModelOnTable)
				{
					var isLinked = (SelectedModels[0] as ModelOnTable)?.ModelsBaseContainerLink != null;
					canUseMagnetValue = isLinked;
				}
				else
				{
					canUseMagnetValue = false;
				}
				canUseMagnet.Value = canUseMagnetValue;
				var canUseSnapToEdge = _canSnapToEdge;
				var singleElementSelected = SelectedModels.Count == 1;
				var selectedIsBaseContainer = SelectedModels[0]?.ElementType == ElementType.Container;
				var selectedIsUnlinkedModel = SelectedModels[0]?.ElementType == ElementType.Model && (SelectedModels[0] as ModelOnTable)?.ModelsBaseContainerLink == null;
				// Snap-to-edge needs a single container or a single unlinked model.
				var baseContainerOrModelSelected = selectedIsBaseContainer || selectedIsUnlinkedModel;
				bool canSnapValue;
				if (singleElementSelected)
				{
					canSnapValue = baseContainerOrModelSelected;
				}
				else
				{
					canSnapValue = false;
				}
				canUseSnapToEdge.Value = canSnapValue;
				var isOnlyChosenOne = SelectedModels.Count == 1;
				var isModelOnTable = SelectedModels[0] is ModelOnTable;
				var isModelsBaseContainer = SelectedModels[0] is ModelsBaseContainer;
				var chosenElement = isOnlyChosenOne && (isModelOnTable || isModelsBaseContainer);
				// Adding applies to a single ModelOnTable or container. Removing also needs a
				// model with wounds above 0, or a container that holds at least one model.
				_canAddWound.Value = chosenElement;
				var canRemWound = _canRemoveWound;
				bool canRemoveWoundValue;
				if (_canAddWound.Value)
				{
					var hasWounds = ((SelectedModels[0] as ModelOnTable)?.Model.wounds > 0);
					canRemoveWoundValue = (hasWounds || ((SelectedModels[0] as ModelsBaseContainer)?.ModelsOnTable.Count > 0));
				}
				else
				{
					canRemoveWoundValue = false;
				}
				canRemWound.Value = canRemoveWoundValue;
			}
			else
			{
				_canAddWound.Value = false;
				_canRemoveWound.Value = false;
				_canUseMagnet.Value = false;
				_canSnapToEdge.Value = false;
				_canEditCurrentSelection.Value = false;
				_canEditRotationPivot.Value = false;
				_linkState.Value = Link.None;
			}
		}

		/// <summary>
		/// If any selected entry has been destroyed or is no longer registered, the whole selection
		/// is cleared rather than only that entry.
		/// </summary>
		public void VerifySelectionIsValid()
		{
			var count = SelectedModels.Count;
			for (var i = 0; i < count; i++)
			{
				var wasSelectedModelDestroyed = SelectedModels[i].gameObject.IsDestroyed();
				var isInvalidSelected = wasSelectedModelDestroyed || AllElementsOnTable.ContainsKey(SelectedModels[i].UniqueId) == false;
				if (isInvalidSelected)
				{
					UnselectAll();
					return;
				}
			}
		}

		/// <summary>
		/// Cancels a pending snap and resets the tint and container highlight of surviving entries.
		/// It then empties the list, refreshes the observables and hides the modifiers, which
		/// happens because PositionAroundModelModifiers now sees no selection.
		/// </summary>
		public void UnselectAll()
		{
			_snapToEdgeIntent.Value = false;
			var count = SelectedModels.Count;
			for (var i = 0; i < count; i++)
			{
				var selectedModelExists = SelectedModels[i] != null;
				var isSelectedElementExists = selectedModelExists && SelectedModels[i].gameObject.IsDestroyed() == false && SelectedModels[i].gameObject != null && SelectedModels[i].TouchManager != null;
				if (isSelectedElementExists)
				{
					SelectedModels[i].TouchManager.gameObject.GetOrAddComponent<ColorMultiplier>().color = Color.white;
					var isBaseModel = SelectedModels[i].ElementType == ElementType.Container;
					if (isBaseModel)
					{
						(SelectedModels[i] as ModelsBaseContainer).Selected(false);
					}
				}
			}
			ClearSelectedModels();
			PositionAroundModelModifiers();
		}

		private void ClearSelectedModels()
		{
			SelectedModels.Clear();
			UpdateSelectionState();
		}

		/// <summary>
		/// Keyboard actions run only for a non-spectator who may move, while something is selected
		/// and no UI element has focus, so typing in text fields does not move pieces. After that
		/// the overlays are refreshed every frame.
		/// </summary>
		private void Update()
		{
			var isSpectator = IsSpectator;
			var notSpectator = !isSpectator;
			var canMoveCurrentSelection = _canMoveCurrentSelection;
			var canUseMoveButtons = notSpectator && canMoveCurrentSelection;

			var count = SelectedModels?.Count;
			var moreThanZero = count > 0;
			var eventSystemSelectExists = EventSystem.current != null;
			var eventSystemSelectNotExists = eventSystemSelectExists && EventSystem.current.currentSelectedGameObject == null;
			var checkSelectedModelAndPressingKeyCode = moreThanZero && eventSystemSelectNotExists;
			if (canUseMoveButtons)
			{
				if (checkSelectedModelAndPressingKeyCode)
				{
					var isAnyKeyPressedDelete = Input.GetKeyDown(KeyCode.Delete) || Input.GetKeyDown(KeyCode.Backspace);
					var isAnyKeyPressedUpKey = Input.GetKeyDown(KeyCode.UpArrow);
					var isAnyKeyPressedDownKey = Input.GetKeyDown(KeyCode.DownArrow);
					var isAnyKeyPressedRightKey = Input.GetKeyDown(KeyCode.RightArrow);
					var isAnyKeyPressedLeftKey = Input.GetKeyDown(KeyCode.LeftArrow);
					var isAnyKeyPressedMinusKey = Input.GetKeyDown(KeyCode.Minus) || Input.GetKeyDown(KeyCode.KeypadMinus);
					var isAnyKeyPressedAddKey = Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.KeypadPlus) || Input.GetKeyDown(KeyCode.Equals);
					var controlOrCommandPressed = KeyboardHelper.IsControlOrCommandPressed();
					// At most one key action runs per frame, in this order: delete, then the
					// arrows, then minus, then plus. Ctrl or Cmd turns the arrow moves into
					// nudges.
					if (isAnyKeyPressedDelete)
					{
						TrashSelectedModels();
					}
					else if (isAnyKeyPressedUpKey)
					{
						FixedMoveSelectedModels(MoveDirection.Up, controlOrCommandPressed);
					}
					else if (isAnyKeyPressedDownKey)
					{
						FixedMoveSelectedModels(MoveDirection.Down, controlOrCommandPressed);
					}
					else if (isAnyKeyPressedRightKey)
					{
						FixedMoveSelectedModels(MoveDirection.Right, controlOrCommandPressed);
					}
					else if (isAnyKeyPressedLeftKey)
					{
						FixedMoveSelectedModels(MoveDirection.Left, controlOrCommandPressed);
					}
					else if (isAnyKeyPressedMinusKey)
					{
						RemoveWound();
					}
					else if (isAnyKeyPressedAddKey)
					{
						AddWound();
					}
				}
			}
			SetLineOfSight();
			SetWheelingCurves();
			ShortestDistanceLineActive();
		}

		/// <summary>
		/// Broadcasts the local cursor when all of these hold: not a spectator, cursors shown, the
		/// interval above 0, another player present, the interval elapsed, and the pointer over the
		/// table, the squared line or the background. With 100 ms, for example, at most about ten
		/// updates go out per second.
		/// </summary>
		private void LateUpdate()
		{
			var isSpectator = IsSpectator;
			var notSpectator = !isSpectator;
			var hideCursors = Framework.Common.Locator.Get<ChatService>().M.HideCursors;
			var showCursors = !hideCursors;
			var cursorIntervalMilliseconds = Framework.Common.Locator.Get<ChatService>().M.CursorIntervalMilliseconds;
			var isCursorIntervalPositive = cursorIntervalMilliseconds > 0;
			var isCursorActive = notSpectator && showCursors && isCursorIntervalPositive;
			if (isCursorActive)
			{
				var intervalMilliseconds = Framework.Common.Locator.Get<ChatService>().M.CursorIntervalMilliseconds;
				var intervalSeconds = intervalMilliseconds / 1000f;
				var time = Time.time;
				var isAboveInterval = time - _lastMousePositionSentTime > intervalSeconds;
				var playersAmount = Framework.Common.Locator.Get<ChatService>().Model.Players.Count;
				var hasSomeoneElse = playersAmount > 1;
				var condition = isAboveInterval && hasSomeoneElse;
				if (condition)
				{
					var touchPosition = TouchManager.GetTouchPosition(-1);
					var vector = _tc.Ground.transform.parent.InverseTransformPoint(touchPosition);
					var distanceX = Math.Abs(vector.x - _lastMousePosition.x);
					var distanceY = Math.Abs(vector.y - _lastMousePosition.y);
					// Moves of 8 units or less on both axes, measured in the ground parent's local
					// space, are not sent.
					var differentPosition = distanceX > 8f || distanceY > 8f;
					if (differentPosition)
					{
						var pointerEventData = ExtendedStandaloneInputModule.Instance.GetPointerEventData(-1);
						var pointerExists = pointerEventData != null;
						var hasPointerEnter = pointerExists && pointerEventData.pointerEnter != null;
						if (hasPointerEnter)
						{
							var elementInTable = pointerEventData.pointerEnter.transform.IsChildOf(Framework.Common.Locator.Get<TableComponents>().TableElements);
							var elementInLine = pointerEventData.pointerEnter.transform.IsChildOf(Framework.Common.Locator.Get<TableComponents>().SquaredLine.parent);
							var elementInBackground = pointerEventData.pointerEnter.transform.IsChildOf(Framework.Common.Locator.Get<TableComponents>().Background.transform);
							var insideBoundaries = elementInTable || elementInLine || elementInBackground;
							if (insideBoundaries)
							{
								_lastMousePositionSentTime = Time.time;
								_lastMousePosition = vector;
								var id = Framework.Common.Locator.Get<Game.Data.IDataService>().UserData.id;
								_multiplayer.SendMessage("Cursor", id, _lastMousePosition.x, _lastMousePosition.y);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Measures the shortest gap between the single selected container or model and a hovered
		/// container or model. The line clears on the first frame no measurement is made.
		/// </summary>
		private void ShortestDistanceLineActive()
		{
			var noLineThisFrame = true;
			var altPressed = KeyboardHelper.IsAltPressed();
			if (altPressed)
			{
				// Holding Alt resets the hover time to 0, which skips the 0.75-second wait.
				_lastHoveringElementTime = 0f;
			}
			var timeSinceLatestHoveringElement = Time.time - _lastHoveringElementTime;
			// Requires more than 0.75 seconds since the last recorded hover event, exactly one
			// selected element, and a hover target that still exists and is still hovering.
			var hasCorrectHoverTime = timeSinceLatestHoveringElement > 0.75f;
			var count = SelectedModels.Count;
			var hasSelectedModels = count == 1;
			if (hasCorrectHoverTime && hasSelectedModels)
			{
				var touchManager = _lastHoveringElementTouchManager;
				var hasSelectedElements = SelectedModels[0]?.Model != null;
				var hasValidTouchManager = touchManager != null && touchManager.gameObject.IsDestroyed() == false;
				var canShowDistanceLine = hasSelectedElements && hasValidTouchManager && touchManager.isHovering;
				if (canShowDistanceLine)
				{
					var elementType = SelectedModels[0].ElementType;
					if (elementType == ElementType.Container || elementType == ElementType.Model)
					{
						var gameObjectSelected = SelectedModels[0].gameObject;
						var isDifferentGameObject = gameObjectSelected != touchManager.gameObject;
						if (isDifferentGameObject)
						{
							var touchedElement = GetTouchedElement(touchManager);
							var gameObjectAndElementValid = touchedElement != null && touchedElement.Model != null && touchedElement.gameObject != gameObjectSelected;
							if (gameObjectAndElementValid)
							{
								var element = touchedElement.ElementType;
								if (element == Game.Common.Data.ElementType.Container || element == Game.Common.Data.ElementType.Model)
								{
									var hasHoveringElementsContainerBase = touchedElement is ModelsBaseContainer;
									var hasSelectedElementsContainerBase = SelectedModels[0] is ModelsBaseContainer;
									var hoveringModelsBase = (touchedElement as ModelOnTable)?.ModelsBaseContainerLink;
									var selectedModelsBase = (SelectedModels[0] as ModelOnTable)?.ModelsBaseContainerLink;
									// Two models linked to the same container are not measured
									// against each other. If either element is itself a container,
									// the measurement is always made.
									var modelsBaseDiffers = hoveringModelsBase == null || hoveringModelsBase != selectedModelsBase;
									if (hasHoveringElementsContainerBase || hasSelectedElementsContainerBase || modelsBaseDiffers)
									{
										var modelSelectedModel = SelectedModels[0].Model;
										var selectedBaseContainerRectangle = new RotatedRectangle(modelSelectedModel.x, modelSelectedModel.y, modelSelectedModel.width, modelSelectedModel.length, modelSelectedModel.rotation);
										var selectedElementsModel = touchedElement.Model;
										var hoveringBaseContainerRectangle = new RotatedRectangle(selectedElementsModel.x, selectedElementsModel.y, selectedElementsModel.width, selectedElementsModel.length, selectedElementsModel.rotation);
										// Both footprints are rotated rectangles built from x, y,
										// width, length and rotation. The result is a segment from
										// p1 on the selection to p2 on the hovered element.
										var distance = selectedBaseContainerRectangle.ShortestDistanceFromAnotherRectangle(hoveringBaseContainerRectangle);
										noLineThisFrame = false;
										var rotated = Framework.Common.Locator.Get<TableMapService>().Model.Rotated;
										if (rotated)
										{
											distance.p1.x *= -1f;
											distance.p1.y *= -1f;
											distance.p2.x *= -1f;
											distance.p2.y *= -1f;
										}
										// The segment is mirrored on a rotated map. Then p1 is
										// scaled and offset into the local space of the ground's
										// parent's parent, and the length is shown with 2
										// decimals.
										SetDistanceLineLocalPosition(new Vector2(distance.p1.x, distance.p1.y) * _tc.Ground.transform.parent.GetScale() + _tc.Ground.transform.parent.localPosition.ToVector2());
										DistanceLine(distance.Distance(), distance.Angle(), 2);
										_shortestDistanceLineActive = true;
									}
								}
							}
						}
					}
				}
			}
			var shortestDistanceLineActive = _shortestDistanceLineActive;
			var activeNow = shortestDistanceLineActive && noLineThisFrame;
			if (activeNow)
			{
				_shortestDistanceLineActive = false;
				ClearDistanceLine();
			}
		}

		/// <summary>
		/// Snaps the element against the closest edge of the destination. Linked models on either
		/// side are first replaced by their containers, and nothing happens when both resolve to
		/// the same element.
		/// </summary>
		private void SnapToClosestEdge(ElementOnTable elementToMove, ElementOnTable destinationElement)
		{
			var isElementToMoveLinked = (elementToMove as ModelOnTable)?.ModelsBaseContainerLink != null;
			if (isElementToMoveLinked)
			{
				elementToMove = (elementToMove as ModelOnTable).ModelsBaseContainerLink;
			}
			var isDestinationLinked = (destinationElement as ModelOnTable)?.ModelsBaseContainerLink != null;
			if (isDestinationLinked)
			{
				destinationElement = (destinationElement as ModelOnTable).ModelsBaseContainerLink;
			}
			var destinationAndToMoveEqual = elementToMove == destinationElement;
			if (!destinationAndToMoveEqual)
			{
				var elementToMoveModel = elementToMove.M;
				var rotatedRectangle = new RotatedRectangle(elementToMoveModel.x, elementToMoveModel.y, elementToMoveModel.width, elementToMoveModel.length, elementToMoveModel.rotation);
				var destinationElementModel = destinationElement.M;
				var destinationRectangle = new RotatedRectangle(destinationElementModel.x, destinationElementModel.y, destinationElementModel.width, destinationElementModel.length, destinationElementModel.rotation);
				// Item1 of the result is the new rotation and Item2 is the target point. The
				// rectangle is rotated first so that its top point can be moved exactly onto that
				// target.
				var closestRotationAndPoint = rotatedRectangle.FindApproximatedClosestPointFromTopPoint(destinationRectangle, true);
				rotatedRectangle.rotation = closestRotationAndPoint.Item1;
				var topPoint = rotatedRectangle.GetTopPoint();
				var oldElementsList = new List<ElementOnTable>();
				oldElementsList.Add(elementToMove);
				var originalPosition = new Vector2(elementToMove.Model.x, elementToMove.Model.y);
				var elementsPositionsList = GetElementsPositionsList(oldElementsList, true);
				var moveRotateElementsCommand = new MoveRotateElementsCommand(elementsPositionsList, originalPosition);
				var amountMoveX = closestRotationAndPoint.Item2.x - topPoint.x;
				var amountMoveY = closestRotationAndPoint.Item2.y - topPoint.y;
				var amountRotation = closestRotationAndPoint.Item1 - elementToMove.Model.rotation;
				// The move and rotation are applied as one undoable command, with the element's
				// original position as the pivot.
				moveRotateElementsCommand.AddToOriginalPositionAndRotation(amountMoveX, amountMoveY, amountRotation, false);
				_tc.TableCommandsUndoRedo.ExecuteCommand(moveRotateElementsCommand);
				PositionAroundModelModifiers();
			}
		}

		/// <summary>
		/// The value is read by GetTouchedElement, so it changes what a touch on a linked model
		/// selects.
		/// </summary>
		private void ToggleBaseTongueActive()
		{
			_isBaseTongueActive.Value = !_isBaseTongueActive.Value;
		}

		private void ToggleLineOfSightActive()
		{
			_isLineOfSightActive.Value = !_isLineOfSightActive.Value;
			SetLineOfSight();
		}

		/// <summary>
		/// Applies a name and info change from the server. Unknown ids are ignored. RaiseChange
		/// notifies the bound views.
		/// </summary>
		public void ChangeInfoModel(int uniqueId, string modelName, string info)
		{
			ElementOnTable value;
			var elementExists = AllElementsOnTable.TryGetValue(uniqueId, out value);
			if (elementExists)
			{
				value.Model.name = modelName;
				value.Model.info = info;
				value.Model.RaiseChange();
			}
		}

		public void ChangeModelExtra(int uniqueId, string extra)
		{
			ElementOnTable value;
			var elementExists = AllElementsOnTable.TryGetValue(uniqueId, out value);
			if (elementExists)
			{
				value.Model.extra = extra;
				value.Model.RaiseChange();
			}
		}

		public void ChangeModelHidden(int uniqueId, int hidden)
		{
			ElementOnTable value;
			var elementExists = AllElementsOnTable.TryGetValue(uniqueId, out value);
			if (elementExists)
			{
				value.Model.hidden = hidden;
				value.Model.RaiseChange();
			}
		}

		/// <summary>
		/// Applies a link or unlink from the server. Linking needs both ids to be registered, and
		/// unlinking needs only the model. If the cast fails and gives null, LinkModelWithContainer
		/// does nothing.
		/// </summary>
		public void LinkModel(int modelUniqueId, int modelsBaseUniqueId, bool add)
		{
			var hasModelUniqueId = AllElementsOnTable.ContainsKey(modelUniqueId);
			if (hasModelUniqueId)
			{
				if (add)
				{
					var hasModelsBaseUniqueId = AllElementsOnTable.ContainsKey(modelsBaseUniqueId);
					if (hasModelsBaseUniqueId)
					{
						var modelOnTable = AllElementsOnTable[modelUniqueId] as ModelOnTable;
						var modelsBaseContainer = AllElementsOnTable[modelsBaseUniqueId] as ModelsBaseContainer;
						LinkModelWithContainer(modelOnTable, modelsBaseContainer);
					}
				}
				else
				{
					LinkModelWithContainer(AllElementsOnTable[modelUniqueId] as ModelOnTable, null);
				}
			}
		}

		/// <summary>
		/// Applies positions from the server. The model data is set at once, while the transforms
		/// tween there over 0.2 seconds, and the change is raised only when each tween completes.
		/// </summary>
		public void MoveElements(int userId, ElementsPositionsListBinaryData elementsPositionsListBinaryData, float distance, float rotation)
		{
			var logMovingElement = false;
			var missingModelsLogged = false;
			var list = elementsPositionsListBinaryData.elements;
			var count = list.Count;
			for (var i = 0; i < count; i++)
			{
				var elementPositionBinaryData = list[i];
				ElementOnTable value;
				var modelExists = AllElementsOnTable.TryGetValue(elementPositionBinaryData.uniqueId, out value);
				if (modelExists)
				{
					value.Model.x = elementPositionBinaryData.x;
					value.Model.y = elementPositionBinaryData.y;
					value.Model.rotation = elementPositionBinaryData.rotation;
					var tweener = value.gameObject.GetOrAddComponent<Tweener>();
					// Stops any running tween before starting a new one, so a quick series of
					// moves does not pile up.
					tweener.TweenerManager.StopTween(true);
					tweener.TweenerManager.Tween(0.2f, 0f).MoveToX(elementPositionBinaryData.x).MoveToY(elementPositionBinaryData.y).RotateToZ(elementPositionBinaryData.rotation)
						.SetCompleteDelegate(delegate
						{
							value.Model.RaiseChange();
						}, true);
					// Only the first found element of each call is considered for the chat log,
					// and only a container or model is logged. For example, moving a base with
					// five models logs one line.
					if (!logMovingElement)
					{
						logMovingElement = true;
						var elementType = value.ElementType;
						var isModel = elementType == ElementType.Container || elementType == ElementType.Model;
						if (isModel)
						{
							Framework.Common.Locator.Get<ChatService>().LogMovingElement(userId, distance, rotation, value.Model.name);
						}
					}
					MoveElementOnTopSortingOrder(value);
				}
				else if (!missingModelsLogged)
				{
					missingModelsLogged = true;
					var anEvent = new ErrorEvent(ErrorEvent.ErrorSeverity.Error, "MODELS_NOT_SYNC");
					Framework.Common.Locator.Get<IAnalyticsService>().LogError(anEvent);
					var messagePromptModel = new MessagePromptModel(Words.error, Words.MODELS_NOT_SYNC);
					Framework.Common.Locator.Get<MessagePromptDeliveryService>().Deliver(messagePromptModel);
				}
			}
		}

		public void DeleteModels(ListIntBinaryData ids)
		{
			if (ids == null)
			{
				return;
			}
			var list = ids.ints;
			var count = list.Count;
			for (var i = 0; i < count; i++)
			{
				var uniqueId = list[i];
				DeleteModelById(uniqueId);
			}
		}

		/// <summary>
		/// The entry is removed even when its stored value is null.
		/// </summary>
		public void DeleteModelById(int uniqueId)
		{
			var elementExists = AllElementsOnTable.ContainsKey(uniqueId);
			if (elementExists)
			{
				AllElementsOnTable[uniqueId]?.Delete();
				AllElementsOnTable.Remove(uniqueId);
			}
		}

		/// <summary>
		/// Clones the selection, including the models of selected containers, by sending copies to
		/// the server. Nothing is added locally here.
		/// </summary>
		private void CloneSelection()
		{
			var count = SelectedModels.Count;
			var hasSelectedModels = count > 0;
			if (hasSelectedModels)
			{
				var elementsListBinaryData = new ElementsListBinaryData();
				elementsListBinaryData.elements = GetElementBinaryDataFromElementsOnTable(SelectedModels);
				// The serialize and deserialize round trip makes deep copies, so the edits below
				// do not touch the live elements' data.
				var binaryData = elementsListBinaryData.GetBinaryData();
				elementsListBinaryData = binaryData.GetObject<ElementsListBinaryData>();
				var moreThanZero = elementsListBinaryData.elements.Count > 0;
				if (moreThanZero)
				{
					var playerBasicData = Framework.Common.Locator.Get<Game.Data.IDataService>().PlayerBasicData;
					var elementsCount = elementsListBinaryData.elements.Count;
					for (var i = 0; i < elementsCount; i++)
					{
						var elementBinaryData = elementsListBinaryData.elements[i];
						var elementIsEditableByPlayer = elementBinaryData.IsEditableByPlayer(playerBasicData);
						// Elements the player cannot edit lose their owner, with userId set to 0.
						// Such a clone is also detached when its container is not part of the
						// clone.
						if (!elementIsEditableByPlayer)
						{
							elementBinaryData.userId = 0;
							var hasContainer = elementBinaryData.containerUniqueId != 0;
							if (hasContainer)
							{
								var containerInList = false;
								for (var k = 0; k < elementsCount; k++)
								{
									var isSameBase = elementsListBinaryData.elements[k].uniqueId == elementBinaryData.containerUniqueId;
									if (isSameBase)
									{
										containerInList = true;
										break;
									}
								}
								var containerMissing = !containerInList;
								if (containerMissing)
								{
									elementBinaryData.containerUniqueId = 0;
								}
							}
						}
					}
					Framework.Common.Locator.Get<IMultiplayerServerService>().SendMessage("AddElementsList", elementsListBinaryData.GetBinaryData());
					_actionText.gameObject.SetActive(false);
					_actionText.text = Words.CLONED.Localize();
					_actionText.transform.SetPosition2D(elementsListBinaryData.elements[0].x, elementsListBinaryData.elements[0].y + 50f);
					_actionText.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// With true, the models, tools and scenics are hidden, along with every non-interactable
		/// container, leaving only the player's own containers as link targets. False shows
		/// everything again.
		/// </summary>
		private void ShowOnlyPersonalModelBases(bool show)
		{
			_tc.Models.gameObject.SetActive(!show);
			_tc.Tools.gameObject.SetActive(!show);
			_tc.Scenics.gameObject.SetActive(!show);
			var modelBases = _tc.ModelBases.Elements;
			var count = modelBases.Count;
			for (var i = 0; i < count; i++)
			{
				var elementOnTable = modelBases[i];
				var isActive = !show || elementOnTable.IsInteractable;
				elementOnTable.gameObject.SetActive(isActive);
			}
		}

		/// <summary>
		/// A linked model is unlinked at once and the change is broadcast. An unlinked model enters
		/// linking mode instead: other elements are hidden, the model is remembered and the
		/// selection is cleared, so the next container touch completes the link.
		/// </summary>
		private void LinkUnlink()
		{
			var count = SelectedModels.Count;
			var onlyOneModel = count == 1;
			if (onlyOneModel)
			{
				var modelOnTable = SelectedModels[0] as ModelOnTable;
				var isLinked = modelOnTable.ModelsBaseContainerLink != null;
				var selectedModelsOfZero = SelectedModels[0] as ModelOnTable;
				var linkedContainer = selectedModelsOfZero.ModelsBaseContainerLink;
				if (isLinked)
				{
					_multiplayer.SendMessage("LinkModel", SelectedModels[0].UniqueId, linkedContainer.UniqueId, false);
					LinkModelWithContainer(SelectedModels[0] as ModelOnTable, null);
				}
				else
				{
					ShowOnlyPersonalModelBases(true);
					_linkingModel = SelectedModels[0] as ModelOnTable;
					UnselectAll();
				}
				UpdateSelectionState();
			}
		}

		public void ResetLinking()
		{
			var isSomeLinkingModel = _linkingModel != null;
			if (isSomeLinkingModel)
			{
				ShowOnlyPersonalModelBases(false);
				_linkingModel = null;
			}
		}

		/// <summary>
		/// A null container detaches the model from its current container. The link field is set
		/// last, in both cases.
		/// </summary>
		private void LinkModelWithContainer(ModelOnTable modelOnTable, ModelsBaseContainer modelsBaseContainer)
		{
			var isNotNullModelOnTable = modelOnTable != null;
			if (isNotNullModelOnTable)
			{
				var isNotNullModelsBaseContainer = modelsBaseContainer != null;
				if (isNotNullModelsBaseContainer)
				{
					modelsBaseContainer.AddModel(modelOnTable);
				}
				else
				{
					var hasModelsBaseContainerLink = modelOnTable.ModelsBaseContainerLink != null;
					if (hasModelsBaseContainerLink)
					{
						modelOnTable.ModelsBaseContainerLink.RemoveModel(modelOnTable);
					}
				}
				modelOnTable.ModelsBaseContainerLink = modelsBaseContainer;
			}
		}

		/// <summary>
		/// The DeleteElementsCommand makes the delete undoable. It receives the data of the
		/// selection, including the models of selected containers.
		/// </summary>
		private void TrashSelectedModels()
		{
			var list = GetElementBinaryDataFromElementsOnTable(SelectedModels);
			var deleteElementsCommand = new DeleteElementsCommand(list);
			_tc.TableCommandsUndoRedo.ExecuteCommand(deleteElementsCommand);
		}

		/// <summary>
		/// AddUnique prevents duplicates when a container and some of its models are selected
		/// together. Each container's models follow it in the list.
		/// </summary>
		public List<ElementBinaryData> GetElementBinaryDataFromElementsOnTable(List<ElementOnTable> elementsOnTable)
		{
			var list = new List<ElementBinaryData>();
			var count = elementsOnTable.Count;
			for (var i = 0; i < count; i++)
			{
				var elementOnTable = elementsOnTable[i];
				list.AddUnique(elementOnTable.Model);
				var isModelsBase = elementOnTable.ElementType == ElementType.Container;
				if (isModelsBase)
				{
					var modelsOnTable = (elementOnTable as ModelsBaseContainer).ModelsOnTable;
					var modelsOnTableCount = modelsOnTable.Count;
					for (var j = 0; j < modelsOnTableCount; j++)
					{
						var modelOnTable = modelsOnTable[j];
						list.AddUnique(modelOnTable.Model);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Moves the selected scenic one place later in the Scenics list. For example, index 2 of 5
		/// becomes 3, and the last index is left as it is.
		/// </summary>
		private void OnSortingArrowUpTouchUp()
		{
			var count = SelectedModels.Count;
			var hasSelectedModels = count > 0;
			if (hasSelectedModels)
			{
				var index = _tc.Scenics.Elements.IndexOf(SelectedModels[0]);
				var isIndexPositive = index > -1;
				var isOverTheLimit = _tc.Scenics.Elements.Count > index + 1;
				var condition = isIndexPositive && isOverTheLimit;
				if (condition)
				{
					_tc.Scenics.Elements.RemoveAt(index);
					_tc.Scenics.Elements.Insert(index + 1, SelectedModels[0]);
					_tc.Scenics.ScheduleResort = true;
				}
			}
		}

		private void OnSortingArrowDownTouchUp()
		{
			var count = SelectedModels.Count;
			var hasSelectedModels = count > 0;
			if (hasSelectedModels)
			{
				var index = _tc.Scenics.Elements.IndexOf(SelectedModels[0]);
				var isIndexPositive = index > -1;
				if (isIndexPositive)
				{
					_tc.Scenics.Elements.RemoveAt(index);
					// Math.Max clamps the index, so the first scenic stays at 0.
					_tc.Scenics.Elements.Insert(Math.Max(index - 1, 0), SelectedModels[0]);
					_tc.Scenics.ScheduleResort = true;
				}
			}
		}

		/// <summary>
		/// The three tool prefabs follow the same steps: instantiate under Tools, assign the data,
		/// route touches to OnModelTouch, register, and schedule a resort.
		/// </summary>
		private void CreateSpecialMeter(ElementBinaryData element)
		{
			var specialMeter = Object.Instantiate(_specialMeterClonable, _tc.Tools.transform, false);
			specialMeter.Model = element;
			specialMeter.TouchManager.SetTouchDelegate(OnModelTouch, true);
			AllElementsOnTable[specialMeter.UniqueId] = specialMeter;
			_tc.Tools.Elements.Add(specialMeter);
			_tc.Tools.ScheduleResort = true;
		}

		private void CreateTextOnTable(ElementBinaryData element)
		{
			var textOnTable = Object.Instantiate(_textOnTableClonable, _tc.Tools.transform, false);
			textOnTable.Model = element;
			textOnTable.TouchManager.SetTouchDelegate(OnModelTouch, true);
			AllElementsOnTable[textOnTable.UniqueId] = textOnTable;
			_tc.Tools.Elements.Add(textOnTable);
			_tc.Tools.ScheduleResort = true;
		}

		private void CreateTimerOnTable(ElementBinaryData element)
		{
			var timerOnTable = Object.Instantiate(_timerOnTableClonable, _tc.Tools.transform, false);
			timerOnTable.Model = element;
			timerOnTable.TouchManager.SetTouchDelegate(OnModelTouch, true);
			AllElementsOnTable[timerOnTable.UniqueId] = timerOnTable;
			_tc.Tools.Elements.Add(timerOnTable);
			_tc.Tools.ScheduleResort = true;
		}

		/// <summary>
		/// Containers receive their data through Initialize rather than through Model, and they
		/// pick up the current name label setting.
		/// </summary>
		private void CreateModelsBaseContainer(ElementBinaryData element)
		{
			var modelsBaseContainer = Object.Instantiate(_modelBaseClonable, _tc.ModelBases.transform, false);
			modelsBaseContainer.Initialize(element);
			modelsBaseContainer.TouchManager.SetTouchDelegate(OnModelTouch, true);
			AllElementsOnTable[modelsBaseContainer.UniqueId] = modelsBaseContainer;
			_tc.ModelBases.Elements.Add(modelsBaseContainer);
			_tc.ModelBases.ScheduleResort = true;
			modelsBaseContainer.ToggleElementNameLabel(_isNameLabelsActive.Value);
		}

		/// <summary>
		/// Rotates the selection while the arrow is dragged and commits a single undo step on
		/// release.
		/// </summary>
		private void OnRotationArrowTouch(TouchManager touchManager)
		{
			var isMoving = touchManager.isMoving;
			if (isMoving)
			{
				var count = SelectedModels.Count;
				var hasSelectedModels = count > 0;
				if (hasSelectedModels)
				{
					var moveRotateElementsCommand = _tc.TableCommandsUndoRedo.MoveRotateElementsCommand;
					if (moveRotateElementsCommand == null)
					{
						Vector2 pivot;
						var isMoreThanOneModel = SelectedModels.Count > 1;
						var elementType = SelectedModels[0].ElementType;
						var elementTypeIsScenicOrTool = elementType == ElementType.Scenic || elementType == ElementType.Tool;
						// Multiple elements, a scenic or a tool rotate around the center of their
						// table-space bounds.
						if (isMoreThanOneModel || elementTypeIsScenicOrTool)
						{
							var selectedBounds = GetSelectedBounds(false);
							pivot = selectedBounds.center;
						}
						else
						{
							pivot = new Vector2(SelectedModels[0].Model.x, SelectedModels[0].Model.y);
							var sign = 1f;
							var rotated = Framework.Common.Locator.Get<TableMapService>().Model.Rotated;
							if (rotated)
							{
								sign = -1f;
							}
							// A single container or model rotates around its position. The pivot
							// enum's integer value scales a half-width offset along x, and its
							// absolute value scales a half-length offset along y. Both are negated
							// on a rotated map and then turned by the element's rotation.
							var pivotMovement = new Vector2(sign * (int)_rotationPivot.Value * (SelectedModels[0].Model.width / 2f), sign * Mathf.Abs((int)_rotationPivot.Value) * (SelectedModels[0].Model.length / 2f));
							pivotMovement = SelectedModels[0].transform.rotation * pivotMovement;
							pivot.x += pivotMovement.x;
							pivot.y += pivotMovement.y;
						}
						_tc.TableCommandsUndoRedo.MoveRotateElementsCommand = new MoveRotateElementsCommand(GetElementsPositionsList(SelectedModels, true), pivot);
					}
					// Three units of vertical travel equal one degree, and upward travel gives a
					// negative delta. With Shift the delta snaps to multiples of 45: travel of
					// −150 gives 50, which rounds to 45. The delta is applied relative to the
					// rotation captured in the command.
					var rotationDelta = -touchManager.travelVector.y / 3f;
					var isShiftPressed = KeyboardHelper.IsShiftPressed();
					if (isShiftPressed)
					{
						rotationDelta = Mathf.RoundToInt(rotationDelta / 45f) * 45;
					}
					_tc.TableCommandsUndoRedo.MoveRotateElementsCommand.AddToOriginalRotation(rotationDelta);
					PositionAroundModelModifiers();
					var isRotationPivot = _rotationPivot.Value != WheelingRotationPivot.Center;
					if (isRotationPivot)
					{
						// With an off-center pivot, shows the arc length swept at the element's
						// width, in inches with 1 decimal and optionally in cm (inches × 2.54).
						var pivotDistanceInches = (float)Math.Round(Framework.Extensions.MathExtensions.ArcDistanceFromOrigin(rotationDelta, SelectedModels[0].Model.width) / LocalConstants.INCH_TO_PIXEL, 1);
						var pivotDistanceText = pivotDistanceInches + "''";
						var useCentimeters = PlayerPrefsProxy.GetInt(LocalConstants.USE_CENTIMETERS, 0) == 1;
						if (useCentimeters)
						{
							pivotDistanceText = pivotDistanceText + "\n" + Math.Round(pivotDistanceInches * 2.54f, 1) + "cm";
						}
						_pivotDistance.Value = pivotDistanceText;
					}
				}
			}
			else
			{
				var state = touchManager.State;
				var condition = state == TouchManager.States.Up;
				if (condition)
				{
					// Commits the rotation and drops the pending command, then clears the pivot
					// distance text.
					_tc.TableCommandsUndoRedo.ExecuteCommand(_tc.TableCommandsUndoRedo.MoveRotateElementsCommand);
					_tc.TableCommandsUndoRedo.MoveRotateElementsCommand = null;
					PositionAroundModelModifiers();
					_pivotDistance.Value = "";
				}
			}
		}

		private void SaveMatch()
		{
			// The save and load popup opens only when the gate service allows access.
			var buyProOrRegisterGateService = Framework.Common.Locator.Get<BuyProOrRegisterGateService>();
			var gatedArea = buyProOrRegisterGateService.CanAccessGatedArea();
			if (gatedArea)
			{
				Framework.Common.Locator.Get<IPopupsStackService>().AddPopup(_tc.SaveLoadMatchPopupAssetSource, null, null);
			}
		}

		/// <summary>
		/// Asks the server to add a model, together with its formation and its symbol tools. The
		/// selection is cleared first and nothing is created locally. Null name and info fall back
		/// to the model data's own values.
		/// </summary>
		public void RequestToAddModels(ModelDataModel modelDataModel, ElementType elementType, float posX, float posY, string modelName = null, string info = null, string extra = null, bool hidden = false, int userId = 0, int columns = 1, int rows = 1, float formationSpace = 0f, float rotation = 0f, List<int> symbolsIds = null)
		{
			UnselectAll();
			var name = modelName ?? modelDataModel.name;
			var modelInfo = info ?? modelDataModel.info;
			var elementBinaryData = new ElementBinaryData
			{
				userId = userId,
				modelId = modelDataModel.id,
				elementType = (byte)elementType,
				name = name,
				info = modelInfo,
				extra = extra,
				hidden = (hidden ? 1 : 0),
				width = modelDataModel.width,
				length = modelDataModel.length,
				pivot_x = modelDataModel.pivot_x,
				pivot_y = modelDataModel.pivot_y,
				texture_width = modelDataModel.texture_width,
				texture_height = modelDataModel.texture_height,
				image_scale = modelDataModel.image_scale,
				version = modelDataModel.version,
				base_shape = modelDataModel.base_shape,
				x = posX,
				y = posY
			};
			var elementsListBinaryData = new ElementsListBinaryData();
			elementsListBinaryData.elements = new List<ElementBinaryData>();
			var hasSymbolsIds = symbolsIds != null;
			if (hasSymbolsIds)
			{
				var count = symbolsIds.Count;
				for (var i = 0; i < count; i++)
				{
					var symbolId = symbolsIds[i];
					var unitSymbolById = Framework.Common.Locator.Get<Game.Data.IDataService>().GameData.GetUnitSymbolById(symbolId);
					// Each symbol becomes a Tool element whose name is the symbol's name followed
					// by the model's name. A null symbolsIds still sends an empty list.
					var symbolElement = new ElementBinaryData
					{
						userId = userId,
						modelId = symbolId,
						elementType = (byte)ElementType.Tool,
						name = unitSymbolById.name + " " + name,
						width = unitSymbolById.width,
						length = unitSymbolById.length,
						pivot_x = unitSymbolById.pivot_x,
						pivot_y = unitSymbolById.pivot_y,
						texture_width = unitSymbolById.texture_width,
						texture_height = unitSymbolById.texture_height,
						image_scale = unitSymbolById.image_scale,
						version = unitSymbolById.version,
						base_shape = unitSymbolById.base_shape
					};
					elementsListBinaryData.elements.Add(symbolElement);
				}
			}
			Framework.Common.Locator.Get<IMultiplayerServerService>().SendMessage("AddModel", elementBinaryData.GetBinaryData(), columns, rows, formationSpace, rotation, elementsListBinaryData.GetBinaryData());
		}

		/// <summary>
		/// Applies a container resize from the server, followed by new model positions. The
		/// positions are set right away with no tween, unlike MoveElements, and unknown ids are
		/// skipped.
		/// </summary>
		public void RepositionModelsOfResizedBase(int uniqueId, float containerWidth, float containerHeight, int columns, int rows, float formationSpace, ElementsPositionsListBinaryData elementsList)
		{
			ElementOnTable value;
			var foundContainerBase = AllElementsOnTable.TryGetValue(uniqueId, out value);
			if (foundContainerBase)
			{
				(value as ModelsBaseContainer).SetSize(columns, rows, formationSpace, containerWidth, containerHeight, false);
			}
			var list = elementsList.elements;
			var count = list.Count;
			for (var i = 0; i < count; i++)
			{
				var elementPositionBinaryData = list[i];
				ElementOnTable value2;
				var foundModel = AllElementsOnTable.TryGetValue(elementPositionBinaryData.uniqueId, out value2);
				if (foundModel)
				{
					value2.Model.x = elementPositionBinaryData.x;
					value2.Model.y = elementPositionBinaryData.y;
					value2.Model.rotation = elementPositionBinaryData.rotation;
					value2.Model.RaiseChange();
				}
			}
		}

		/// <summary>
		/// Ignores cursor updates while cursors are hidden. A cursor is created on a user's first
		/// update, but only if the chat service knows that player. The current count of cursors is
		/// passed to SetUser as its index.
		/// </summary>
		public void UpdateCursor(int userId, float x, float y)
		{
			var hideCursors = Framework.Common.Locator.Get<ChatService>().M.HideCursors;
			if (hideCursors)
			{
				return;
			}
			CursorComponent cursorComponent;
			var containsUser = _cursors.ContainsKey(userId);
			if (containsUser)
			{
				cursorComponent = _cursors[userId];
			}
			else
			{
				var playerBasicDataById = Framework.Common.Locator.Get<Game.Chat.ChatService>().GetPlayerBasicDataById(userId);
				var playerExists = playerBasicDataById != null;
				if (!playerExists)
				{
					return;
				}
				cursorComponent = Object.Instantiate(_tc.Cursor, _tc.Cursor.transform.parent, false);
				cursorComponent.SetUser(playerBasicDataById, _cursors.Count);
				_cursors[userId] = cursorComponent;
			}
			cursorComponent.SetPosition(x, y);
		}
	}
}
