/*
 * Puts one table element from its ElementBinaryData in place on the table and manages the helper
 * objects attached to it. OnModelChange sets position and rotation, refreshes line-of-sight
 * geometry, creates the line-of-sight and activation objects the first time they are needed, and
 * shows or hides the activation marker. The name label is created on demand through
 * ToggleElementNameLabel. Delete removes the element from its parent ElementsPlane's list before
 * destroying it.
 */
using Framework.Common;
using Framework.Display;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Touch;
using Game.Common.BinaryData;
using Game.Common.Data;
using Game.Data;
using UnityEngine;

namespace Game.Table
{
    public class ElementOnTable : ViewModel<ElementBinaryData>
    {
        private Observable<bool> _isInteractable;
        private SimpleLinesOfSightVMBinder _simpleLinesOfSightVMBinder;
        private ElementNameLabel _elementNameLabel;
        public TouchManager TouchManager { get; private set; }
        public int UserId => Model.userId;
        public int UniqueId => Model.uniqueId;
        public int ModelId => Model.modelId;
        public string Info => Model.info;
        public ElementType ElementType => Model.ElementType;
        public SpriteRenderer ActivationSpriteRenderer { get; private set; }

        public ElementOnTable()
        {
            SimpleLinesOfSight = new SimpleLinesOfSightModel
            {
                DistanceCircle = 12,
                DistanceCorners = 24
            };
            AddObservable(nameof(_isInteractable), out _isInteractable, false);
        }

        /// <summary>
        /// Shared with the line-of-sight binder created below, which receives this same object as
        /// its model.
        /// </summary>
        public SimpleLinesOfSightModel SimpleLinesOfSight;

        protected override void OnModelChange()
        {
            _isInteractable.Value = IsInteractable;
            transform.SetPositionAndRotation2D(Model.x, Model.y, Model.rotation);

            // Line-of-sight work runs only when the element has a circle, corners or wheels
            // enabled.
            if (SimpleLinesOfSight.HasCircle || SimpleLinesOfSight.HasCorners || SimpleLinesOfSight.HasWheels)
            {
                // Base shape code 2 is treated as a round base.
                SimpleLinesOfSight.IsRoundBase = Model.base_shape == 2;
                // Pixel sizes are converted to inches with INCH_TO_PIXEL. A change is raised only
                // when a dimension differs, to avoid redundant refreshes.
                float width = Model.width / LocalConstants.INCH_TO_PIXEL;
                float height = Model.length / LocalConstants.INCH_TO_PIXEL;
                if (SimpleLinesOfSight.Width != width || SimpleLinesOfSight.Height != height)
                {
                    SimpleLinesOfSight.Width = width;
                    SimpleLinesOfSight.Height = height;
                    SimpleLinesOfSight.RaiseChange();
                }

                // The binder is created once, as a child so it follows the element, and later
                // changes reach it through SimpleLinesOfSight.
                if (_simpleLinesOfSightVMBinder == null)
                {
                    _simpleLinesOfSightVMBinder = Instantiate(Locator.Get<TableComponents>().SimpleLinesOfSight, transform, false);
                    _simpleLinesOfSightVMBinder.Model = SimpleLinesOfSight;
                }
            }
            
            // UnitActivation
            if (Model.activated == 1)
            {
                if (ActivationSpriteRenderer == null)
                {
                    ActivationSpriteRenderer = Instantiate(
                        Locator.Get<TableComponents>().UnitActivationManager.ClonableActivation, transform, false);
                }

                if (!ActivationSpriteRenderer.gameObject.activeSelf)
                {
                    ActivationSpriteRenderer.gameObject.SetActive(true);
                    // Sized only when the marker goes from hidden to shown. A width of 60 gives
                    // 60/15 + 3 = 7.
                    ActivationSpriteRenderer.size =
                        new Vector2(Model.width / 15f + 3f, Model.length / 15f + 3f);
                }
            }
            else if (ActivationSpriteRenderer != null)
            {
                if (ActivationSpriteRenderer.gameObject.activeSelf)
                {
                    ActivationSpriteRenderer.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The label is created lazily the first time it is shown and afterwards only toggled
        /// active. Hiding before it exists does nothing.
        /// </summary>
        public void ToggleElementNameLabel(bool show)
        {
            if (show)
            {
                if (_elementNameLabel == null)
                {
                    _elementNameLabel = Instantiate(Locator.Get<TableComponents>().ElementNameLabel, transform, false);
                    _elementNameLabel.Model = Model;
                }

                if (!_elementNameLabel.gameObject.activeSelf)
                {
                    _elementNameLabel.gameObject.SetActive(true);
                }
            }
            else if (_elementNameLabel != null)
            {
                if (_elementNameLabel.gameObject.activeSelf)
                {
                    _elementNameLabel.gameObject.SetActive(false);
                }
            }
        }

        protected virtual void Awake()
        {
            TouchManager = gameObject.GetOrAddComponent<TouchManager>();
            // The TouchManager is added to this element's own object and exposed for other
            // components to hook input.
            TouchManager.disablePointerExitHandler = true;
        }

        public global::Common.Data.Size GetBoundsSize()
        {
            // Axis-aligned bounds of the element's width-by-length rectangle after rotation.
            return new RotatedRectangle(Model.x, Model.y, Model.width, Model.length, Model.rotation).GetBoundsSize();
        }

        /// <summary>
        /// Evaluated on every access against the current player's data from IDataService.
        /// </summary>
        public bool IsInteractable => Model.IsEditableByPlayer(Locator.Get<IDataService>().PlayerBasicData);

        public virtual void Delete()
        {
            // The parent must hold an ElementsPlane. The element leaves its list first so the
            // plane's sorting pass never meets the destroyed object.
            transform.parent.GetComponent<ElementsPlane>().Delete(this);
            Destroy(gameObject);
        }
    }
}
