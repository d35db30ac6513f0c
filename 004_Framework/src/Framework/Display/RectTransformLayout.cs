//fileoverview Script that provides similar functionalities as 'VerticalLayout' and 'HorizontalLayout'
//Currently supports single row/column, and multiple rows/colums of horizontal or vertical layout

using Framework.Extensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Framework.Display
{
	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	[ExecuteInEditMode]
	public class RectTransformLayout : UIBehaviour, ILayoutGroup, IRectTransformLayout
	{
		private enum LayoutType
		{
			None = 0,
			Vertical = 1,
			Horizontal = 2
		}

		[SerializeField] private LayoutType _layoutType = LayoutType.None;

		/// <summary>
		/// Upper bound on a row's width in vertical mode or a column's height in horizontal mode;
		/// zero or less means no limit. It also caps the fitted cross size.
		/// </summary>
		[SerializeField] private float _sizeConstraint;

		[SerializeField] private float _spacing;

		[SerializeField] private bool _flexibleSpacing;
		public float Spacing{
		      set{
		            _spacing = value;
		            SetDirty();
		      }
		      
			get => _spacing;
		}

		/// <summary>
		/// Children per row in vertical mode or per column in horizontal mode. LateUpdate skips
		/// layout when this is zero or less, which keeps the modulo checks in Reposition from
		/// dividing by zero.
		/// </summary>
		[SerializeField] private int _gridConstraint = 1;

		[SerializeField] private float _extraPaddingStart;
		public float ExtraPaddingStart
		{
			set
			{
				_extraPaddingStart = value;
				SetDirty();
			}
			get => _extraPaddingStart;
		}

		[SerializeField] private float _extraPaddingEnd;
		public float ExtraPaddingEnd
		{
			set
			{
				_extraPaddingEnd = value;
				SetDirty();
			}
			
			get => _extraPaddingEnd;
		}

		[SerializeField] private bool _invert;
		/// <summary>
		/// Read only for the trailing incomplete row in vertical mode.
		/// </summary>
		[SerializeField] private bool _centerAlign;
		/// <summary>
		/// Listed children are neither positioned nor counted toward lines, though the flexible
		/// spacing formula still counts every child.
		/// </summary>
		[SerializeField] private List<GameObject> _ignoreList;

		[System.NonSerialized] private RectTransform _rect;
		private RectTransform rectTransform
		{
			get
			{
				if (_rect == null)
				{
					_rect = GetComponent<RectTransform>();
				}

				return _rect;
			}
		}

		/// <summary>
		/// Marks the container's size and the children's anchored positions as driven; cleared at
		/// the start of every pass and on disable.
		/// </summary>
		private DrivenRectTransformTracker _tracker;

		/// <summary>
		/// Found once in Start; each pass forces that parent layout to run immediately, so nested
		/// layouts resize bottom-up.
		/// </summary>
		private RectTransformLayout _parent;

		/// <summary>
		/// Set by every change notification; the layout itself runs only from LateUpdate or
		/// ForceUpdate, so several notifications in a frame cost one pass.
		/// </summary>
		private bool _isDirty;

		protected override void OnEnable()
		{
			_isDirty = true;

			base.OnEnable();
		}

		protected override void Start()
		{
			if (transform.parent != null)
			{
				_parent = transform.parent.GetComponent<RectTransformLayout>();
			}

			base.Start();
		}

		protected override void OnDisable()
		{
			_isDirty = true;
			// Releases the driven properties and asks the layout system to rebuild so surrounding
			// layouts notice the change.
			_tracker.Clear();
			
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			base.OnDisable();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			_isDirty = true;
			
			base.OnRectTransformDimensionsChange();
		}

		/// <summary>
		/// Calls from the layout system only mark dirty; positions are computed later in
		/// LateUpdate.
		/// </summary>
		public void SetLayoutHorizontal()
		{
			_isDirty = true;
		}

		public void SetLayoutVertical()
		{
			_isDirty = true;
		}

		public void OnTransformChildrenChanged()
		{
			_isDirty = true;
		}

		public void SetDirty()
		{
			_isDirty = true;
		}

		public void ForceUpdate()
		{
			_isDirty = true;
			LateUpdate();
		}

		private void LateUpdate()
		{
			if (IsActive() && _isDirty && _gridConstraint > 0)
			{
				Reposition();
				_isDirty = false;
			}
		}

		/// <summary>
		/// Anchors given to children that are not stretched across the line: top center in vertical
		/// mode, middle left in horizontal mode.
		/// </summary>
		private static Vector2 _verticalChildAnchor = new Vector2(0.5f, 1);
		private static Vector2 _horizontalChildAnchor = new Vector2(0, 0.5f);

		private void Reposition()
		{
			_tracker.Clear();

			Vector2 outerSize = rectTransform.sizeDelta;

			bool fitContent = false;

			// Offset inside the current line: the x offset within a row in vertical mode, the y
			// offset within a column in horizontal mode.
			float y = 0;

			int columnCount = 0;

			int childCount = rectTransform.childCount;

			if (_layoutType == LayoutType.Vertical)
			{
				// Sets spacing so lines of the first child's height fill the container. Example:
				// height 500, no padding, 4 children of height 100, one per row: (500 - 400) / (4
				// - 1) = 33.3. The result overwrites the serialized spacing.
				if (_flexibleSpacing && childCount > _gridConstraint && rectTransform.GetChild(0))
				{
					_spacing = (rectTransform.rect.height - _extraPaddingStart - _extraPaddingEnd - ((RectTransform) rectTransform.GetChild(0).transform).rect.height * childCount /
					       _gridConstraint) / ((float)childCount / _gridConstraint - 1);
				}

				// A container not stretched horizontally has its width driven and fitted to its
				// rows.
				if (rectTransform.anchorMax.x.Equals(rectTransform.anchorMin.x))
				{
					_tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDeltaX);
					fitContent = true;
				}

				outerSize.y = 0;

				int placedChildren = 0;

				float maxHeight = 0;

				List<RectTransform> cachedRectTransformsPerLine = new List<RectTransform>();

				for (int i = 0; i < childCount; i++)
				{
					int index = _invert ? childCount - i - 1 : i;

					RectTransform child = rectTransform.GetChild(index) as RectTransform;

					if (child != null && child.gameObject.activeSelf && !_ignoreList.Contains(child.gameObject))
					{
						// Stretched children keep their x anchors and are only pinned to the top
						// edge.
						if (child.anchorMax.x.Equals(child.anchorMin.x))
						{
							child.anchorMax = child.anchorMin = _verticalChildAnchor; //force to vertical center top
						}
						else
						{
							child.SetAnchorMinY(1);
							child.SetAnchorMaxY(1);
						}

						_tracker.Add(this, child, DrivenTransformProperties.AnchoredPositionX | DrivenTransformProperties.AnchoredPositionY);

						// Top padding precedes the first placed child and one spacing precedes
						// each later row; children joining an open row add nothing here.
						if (placedChildren == 0)
						{
							outerSize.y += _extraPaddingStart;
						}
						else if (columnCount % _gridConstraint == 0)
						{
							outerSize.y += Spacing;
						}

						child.SetAnchoredX(y);

						// In a grid the child's left edge sits at the running offset; the row is
						// shifted left once its width is known.
						if (_gridConstraint > 1)
						{
							child.SetAnchoredX(child.GetAnchoredX() + child.rect.width * child.pivot.x);

							cachedRectTransformsPerLine.Add(child);

							if (fitContent && outerSize.x <= 0)
							{
								outerSize.x = child.rect.width;
							}
						}

						// Puts the child's top edge at the current height. Example: outerSize.y
						// 10, height 100, pivot 0.5 gives -10 + 50 - 100 = -60, with the top edge
						// at -10.
						child.SetAnchoredY(-outerSize.y + child.rect.height * child.pivot.y - child.rect.height);

						placedChildren++;
						columnCount++;
						maxHeight = Mathf.Max(maxHeight, child.rect.height);

						// A row closes when it holds _gridConstraint children or the next child
						// would reach _sizeConstraint. Example: widths 100, spacing 10, limit 250:
						// offsets 0, 110, 220; at the third child 220 + 110 is not below 250, so
						// the row closes with three.
						if (columnCount % _gridConstraint != 0 && (_sizeConstraint <= 0 || y + child.rect.width + Spacing < _sizeConstraint))
						{
							y += child.rect.width + Spacing;
						}
						else
						{
							// Adds the row's tallest child to the height, then shifts the row left
							// by half its width, y plus the last width, centering it on the
							// anchor.
							outerSize.y += maxHeight;
							maxHeight = 0;

							if (fitContent)
							{
								outerSize.x = Mathf.Max(outerSize.x, y + child.rect.width);
							}

							for (int j = 0; j < cachedRectTransformsPerLine.Count; j++)
							{
								cachedRectTransformsPerLine[j].SetAnchoredX(cachedRectTransformsPerLine[j].GetAnchoredX() - (y + child.rect.width) * 0.5f);
							}

							cachedRectTransformsPerLine = new List<RectTransform>();

							y = 0;
							columnCount = 0;
						}
					}

					// Adds the height of a still-open row and the bottom padding; this runs even
					// when the last child was skipped, using that child's rect.
					if (i == childCount - 1)
					{
						outerSize.y += maxHeight + _extraPaddingEnd;

						if (child != null)
						{
							if (placedChildren > 1 && placedChildren < _gridConstraint)
							{
								outerSize.x += child.rect.width + Spacing;
							}

							// Positions the trailing incomplete row, whose width is y minus one
							// spacing. Centered, it shifts by half that width; otherwise by the
							// width plus half a spacing, so with two columns of width w and one
							// leftover child its left edge lands at -(w + s/2), where the first
							// child of a full row starts.
							if (_gridConstraint > 1 && columnCount < _gridConstraint)
							{
								for (int j = 0; j < cachedRectTransformsPerLine.Count; j++)
								{
									if (_centerAlign)
									{
										cachedRectTransformsPerLine[j].SetAnchoredX(cachedRectTransformsPerLine[j].GetAnchoredX() - (y - Spacing) * 0.5f);
									}
									else
									{
										cachedRectTransformsPerLine[j].SetAnchoredX(cachedRectTransformsPerLine[j].GetAnchoredX() - (y - Spacing + Spacing * 0.5f));
									}
								}
							}
						}
					}
				}

				// A container not stretched vertically gets the computed height; a stretched one
				// keeps its own.
				if (rectTransform.anchorMax.y.Equals(rectTransform.anchorMin.y))
				{
					_tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDeltaY);
				}
				else
				{
					outerSize.y = rectTransform.sizeDelta.y;
				}

				if (fitContent && _sizeConstraint > 0)
				{
					outerSize.x = Mathf.Min(outerSize.x, _sizeConstraint);
				}
			}
			else if (_layoutType == LayoutType.Horizontal)
			{
				// Same formula along the width, measured against _sizeConstraint when that is
				// positive.
				if (_flexibleSpacing && childCount > _gridConstraint && rectTransform.GetChild(0))
				{
					float maxSize = _sizeConstraint > 0 ? _sizeConstraint : rectTransform.rect.width;
					_spacing = (maxSize - _extraPaddingStart - _extraPaddingEnd - ((RectTransform) rectTransform.GetChild(0).transform).rect.width * childCount /
					           _gridConstraint) / ((float)childCount / _gridConstraint - 1);
				}

				if (rectTransform.anchorMax.y.Equals(rectTransform.anchorMin.y))
				{
					_tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDeltaY);
					fitContent = true;
				}

				outerSize.x = 0;

				int placedChildren = 0;

				float maxWidth = 0;
				List<RectTransform> cachedRectTransformsPerLine = new List<RectTransform>();

				for (int i = 0; i < childCount; i++)
				{
					int index = _invert ? childCount - i - 1 : i;

					RectTransform child = rectTransform.GetChild(index) as RectTransform;

					if (child != null && child.gameObject.activeSelf && !_ignoreList.Contains(child.gameObject))
					{
						if (child.anchorMax.y.Equals(child.anchorMin.y))
						{
							child.anchorMax = child.anchorMin = _horizontalChildAnchor; //force to horizontal center left
						}
						else
						{
							child.SetAnchorMinX(0);
							child.SetAnchorMaxX(0);
						}

						_tracker.Add(this, child, DrivenTransformProperties.AnchoredPositionX | DrivenTransformProperties.AnchoredPositionY);

						if (placedChildren == 0)
						{
							outerSize.x += _extraPaddingStart;
						}
						else if (columnCount % _gridConstraint == 0)
						{
							outerSize.x += Spacing;
						}

						child.SetAnchoredY(y);

						// Within a column the child's bottom edge sits at the running offset, so
						// the first child ends up lowest before the column is centered vertically.
						if (_gridConstraint > 1)
						{
							child.SetAnchoredY(child.GetAnchoredY() + child.rect.height * child.pivot.y);

							cachedRectTransformsPerLine.Add(child);

							if (fitContent && outerSize.y <= 0)
							{
								outerSize.y = child.rect.height;
							}
						}


						child.SetAnchoredX(outerSize.x + child.rect.width * child.pivot.x);

						placedChildren++;
						columnCount++;
						maxWidth = Mathf.Max(maxWidth, child.rect.width);

						if (columnCount % _gridConstraint != 0 && (_sizeConstraint <= 0 || y + child.rect.height + Spacing < _sizeConstraint))
						{
							y += child.rect.height + Spacing;
						}
						else
						{
							outerSize.x += maxWidth;
							maxWidth = 0;

							if (fitContent)
							{
								outerSize.y = Mathf.Max(outerSize.y, y + child.rect.height);
							}

							for (int j = 0; j < cachedRectTransformsPerLine.Count; j++)
							{
								cachedRectTransformsPerLine[j].SetAnchoredY(cachedRectTransformsPerLine[j].GetAnchoredY() - (y + child.rect.height) * 0.5f);
							}

							cachedRectTransformsPerLine = new List<RectTransform>();

							y = 0;
							columnCount = 0;
						}
					}

					if (i == childCount - 1)
					{
						outerSize.x += maxWidth + _extraPaddingEnd;

						if (child != null)
						{
							if (placedChildren > 1 && placedChildren < _gridConstraint)
							{
								outerSize.y += child.rect.height + Spacing;
							}

							// The trailing incomplete column is always centered; _centerAlign has
							// no effect here.
							if (_gridConstraint > 1 && columnCount < _gridConstraint)
							{
								for (int j = 0; j < cachedRectTransformsPerLine.Count; j++)
								{
									cachedRectTransformsPerLine[j].SetAnchoredY(cachedRectTransformsPerLine[j].GetAnchoredY() - (y - Spacing) * 0.5f);
								}
							}
						}
					}
				}

				if (rectTransform.anchorMax.x.Equals(rectTransform.anchorMin.x))
				{
					_tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDeltaX);
				}
				else
				{
					outerSize.x = rectTransform.sizeDelta.x;
				}

				if (fitContent && _sizeConstraint > 0)
				{
					outerSize.y = Mathf.Min(outerSize.y, _sizeConstraint);
				}
			}

			rectTransform.sizeDelta = outerSize;

			if (_parent != null)
			{
				_parent.ForceUpdate();
			}
		}

		/// <summary>
		/// Null is ignored. Adding the same object twice stores it twice, and each removal takes
		/// out one entry.
		/// </summary>
		public void AddToIgnoreList(GameObject go)
		{
			if (go == null)
			{
				return;
			}
			_ignoreList.Add(go);
			_isDirty = true;
		}
		
		public void RemoveFromIgnoreList(GameObject go)
		{
			if (go == null)
			{
				return;
			}
			_ignoreList.Remove(go);
			_isDirty = true;
		}
	}
}
