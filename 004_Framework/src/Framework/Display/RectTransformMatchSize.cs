/*
 * Copies this object's rect width and height onto another RectTransform and marks those size axes
 * as driven so they cannot be edited by hand. It updates when enabled, when its own rect
 * dimensions change, and in Update whenever the transform's hasChanged flag is set, which it then
 * clears. Nothing happens while inactive or without a target, and the layout interface methods do
 * nothing.
 */
using Framework.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Framework.Display
{
	[RequireComponent(typeof(RectTransform))]
	[ExecuteInEditMode]
	public class RectTransformMatchSize : UIBehaviour, ILayoutSelfController
	{
		[Space]
		[SerializeField] private bool _affectWidth = true;
		[SerializeField] private bool _affectHeight = true;
		[SerializeField] private RectTransform _rectTransformToChange;

		private DrivenRectTransformTracker _tracker;

		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}

		protected override void OnDisable()
		{
			_tracker.Clear();
			LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
			base.OnDisable();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			UpdateRect();
			base.OnRectTransformDimensionsChange();
		}

		private void UpdateRect()
		{
			if (!IsActive() || !_rectTransformToChange)
			{
				return;
			}

			// Clearing first releases an axis whose toggle has since been turned off.
			_tracker.Clear();
			var parentRect = transform as RectTransform;
			if (_affectWidth)
			{
				_tracker.Add(this, _rectTransformToChange, DrivenTransformProperties.SizeDeltaX);

				_rectTransformToChange.SetSizeWidth(parentRect.rect.width);
			}

			if (_affectHeight)
			{
				_tracker.Add(this, _rectTransformToChange, DrivenTransformProperties.SizeDeltaY);

				_rectTransformToChange.SetSizeHeight(parentRect.rect.height);
			}
		}

		private void Update()
		{
			if (transform.hasChanged)
			{
				transform.hasChanged = false; // Reset the value

				UpdateRect();
			}
		}

		private void SetDirty()
		{
			if (IsActive())
			{
				UpdateRect();
			}
		}

		public void SetLayoutHorizontal()
		{
		}

		public void SetLayoutVertical()
		{
		}
	}
}
