/*
 * Lets the user drag a model out of a scrolling picker and drop it onto the table. SelectModel
 * stores the chosen model and sizes the floating icon. Update then moves the icon with the
 * pointer, shows it only once the pointer leaves the picker's ScrollRect, and holds the scroll
 * position still meanwhile. On release over the table, the drop point is converted into the Ground
 * parent's local space and passed to the IAddModelAtPosition component on _addModelAtPosition.
 * Every release, and also OnDisable, clears the selection.
 */
using Framework.Common;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Touch;
using Game.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Table
{
    public class DragAndDropAddModel : ObservableBehaviour
    {
        /// <summary>
        /// When set and true, the icon is turned 180 degrees and its pivot offset is mirrored.
        /// </summary>
        [SerializeField, Observes(typeof(bool))] Observer _isRotatedObserver;
        [SerializeField] ScrollRect _scrollRect;
        [SerializeField] RawImage _selectIcon;
        /// <summary>
        /// Must carry a component implementing IAddModelAtPosition, which is looked up at drop
        /// time.
        /// </summary>
        [SerializeField] MonoBehaviour _addModelAtPosition;
        private ObservableAction<ModelDataModel> _selectModel;
        private Observable<ModelDataModel> _selectedModel;
        private Observable<int> _id;
        private Observable<int> _version;

        private Vector2 _dropPosition;
        private float _lastNormalizedPosition;
        /// <summary>
        /// Last UI object under the pointer while a button or touch was held. It is kept after
        /// release, so the drop test sees where the pointer was.
        /// </summary>
        private GameObject _lastPointerEnter;

        public DragAndDropAddModel()
        {
            AddObservable(nameof(_selectModel), out _selectModel).Value = SelectModel;
            AddObservable(nameof(_selectedModel), out _selectedModel);
            AddObservable(nameof(_id), out _id, 0);
            AddObservable(nameof(_version), out _version, 0);
        }

        private void SelectModel(ModelDataModel model)
        {
            // The texture is cleared only when a different model id is picked, so reselecting the
            // same model keeps its image.
            if (_id.Value != model.id)
            {
                _selectIcon.texture = null;
            }

            _selectedModel.Value = model;
            _id.Value = model.id;
            _version.Value = model.version;
            _dropPosition = Vector2.zero;

            if (model.image_scale > 0)
            {
                // Cancels the model's image scale and this object's scale, then applies the
                // table's scale. With image_scale 2, local scale 1 and table scale 0.5, the scale
                // is 0.25.
                _selectIcon.transform.SetScale(1 / model.image_scale / transform.localScale.x *
                                               Locator.Get<TableComponents>().TableElements.localScale.x);
                ((RectTransform) _selectIcon.transform).SetSize(model.texture_width, model.texture_height);
            }
            else
            {
                // Without an image scale, the current width-to-height ratio is fitted into a
                // 50-unit box. A 200×100 icon has ratio 2 and becomes 50×25, then doubled by
                // SetScale(2).
                var imageRatio = (_selectIcon.rectTransform.sizeDelta.x / _selectIcon.rectTransform.sizeDelta.y);
                if (imageRatio > 1)
                {
                    _selectIcon.rectTransform.SetSize(50, 50 / imageRatio);
                }
                else
                {
                    _selectIcon.rectTransform.SetSize(50 * imageRatio, 50);
                }

                _selectIcon.transform.SetScale(2f);
            }

        }

        void Update()
        {
            if (_selectedModel.Value != null)
            {
                // The pointer target is refreshed only while the mouse button is held or the first
                // touch is still live, so the release frame uses the last target seen while
                // pressed.
                if (Input.GetMouseButton(0) ||
                    (Input.touchCount > 0 && Input.touches[0].phase != TouchPhase.Canceled))
                {
                    // Pointer id -1 is the standalone input module's left mouse button entry.
                    PointerEventData pointerEventData = ExtendedStandaloneInputModule.Instance.GetPointerEventData(-1);
                    _lastPointerEnter = pointerEventData.pointerEnter;
                }

                // The icon appears only once the pointer is over something outside the picker.
                if ((_lastPointerEnter != null && !_lastPointerEnter.transform.IsChildOf(_scrollRect.transform)))
                {
                    if (!_selectIcon.gameObject.activeSelf)
                    {
                        _selectIcon.gameObject.SetActive(true);
                        // The scroll position is captured when the icon first appears and restored
                        // every frame after, so dragging out does not scroll the list.
                        _lastNormalizedPosition = _scrollRect.horizontalNormalizedPosition;
                    }

                    _scrollRect.horizontalNormalizedPosition = _lastNormalizedPosition;
                }
                else if (_selectIcon.gameObject.activeSelf)
                {
                    _selectIcon.gameObject.SetActive(false);
                }

                // Shifts the icon so the model's pivot, not its texture centre, sits under the
                // pointer. With texture_width 100, pivot_x 20 and image_scale 2, the unscaled x
                // shift is 50 − 40 = 10, which is then multiplied by the icon scale and lossy
                // scale.
                Vector2 offset = Vector2.zero;
                if (_selectedModel.Value.image_scale > 0)
                {
                    if (_isRotatedObserver.IsSet() && _isRotatedObserver.GetValue<bool>())
                    {
                        offset.x = -(_selectedModel.Value.texture_width / 2f - _selectedModel.Value.pivot_x * _selectedModel.Value.image_scale) * _selectIcon.transform.GetScale() * transform.lossyScale.x;
                        offset.y = -(_selectedModel.Value.texture_height / 2f - _selectedModel.Value.pivot_y * _selectedModel.Value.image_scale) * _selectIcon.transform.GetScale() * transform.lossyScale.y;
                        _selectIcon.transform.SetRotation2D(180);
                    }
                    else
                    {
                        offset.x = (_selectedModel.Value.texture_width / 2f - _selectedModel.Value.pivot_x * _selectedModel.Value.image_scale) * _selectIcon.transform.GetScale() * transform.lossyScale.x;
                        offset.y = (_selectedModel.Value.texture_height / 2f - _selectedModel.Value.pivot_y * _selectedModel.Value.image_scale) * _selectIcon.transform.GetScale() * transform.lossyScale.y;
                        _selectIcon.transform.SetRotation2D(0);
                    }
                }

                // Models without an image scale get no offset and are centred on the pointer.
                _selectIcon.transform.position = TouchManager.GetTouchPosition() + offset;

                if (TouchManager.MouseUpTrigger())
                {
                    if (_lastPointerEnter != null)
                    {
                        // A drop counts only over the table elements, the squared line's parent or
                        // the background. Anywhere else, the model is discarded.
                        if (_lastPointerEnter.transform.IsChildOf(Locator.Get<TableComponents>().TableElements) ||
                            _lastPointerEnter.transform.IsChildOf(Locator.Get<TableComponents>().SquaredLine.parent) ||
                            _lastPointerEnter.transform.IsChildOf(Locator.Get<TableComponents>().Background
                                .transform))
                        {
                            // Converted into the Ground parent's local space, so the added model
                            // lands where the pointer was on the table.
                            _dropPosition = Locator.Get<TableComponents>().Ground.transform.parent
                                .InverseTransformPoint(TouchManager.GetTouchPosition());
                            _addModelAtPosition.GetComponent<IAddModelAtPosition>()
                                .AddModel(_selectedModel, _dropPosition);
                        }
                    }


                    // Runs on every release, whether or not the model was added.
                    _selectedModel.Value = null;
                    _dropPosition = Vector2.zero;
                }
            }
            else if (_selectIcon.gameObject.activeSelf)
            {
                _selectIcon.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Clearing here means a drag that was in progress when the object was disabled does not
        /// resume when it is enabled again.
        /// </summary>
        void OnDisable()
        {
            _selectedModel.Value = null;
            _dropPosition = Vector2.zero;
        }
    }
}
