/*
 * Applies a state's stored RectTransform values to this object, each only when its field name
 * appears in ExposedProperties. Properties holds the stored values, including observer-backed
 * variants of the two maximum anchors. OnProperties checks the names in a fixed order, so when two
 * exposed entries write the same value the later one wins.
 */
using System;
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Display
{
	[RequireComponent(typeof(RectTransform))]
	public class RectTransformStatesBinder : StatesBinder<RectTransformStatesBinder.Properties>
	{
		/// <summary>
		/// Field names are the keys checked against ExposedProperties through nameof, so a field is
		/// applied only if its exact name is listed there.
		/// </summary>
		[Serializable]
		public class Properties : PropertiesBase
		{
			[SerializeField] public float AnchoredPositionX;
			[SerializeField] public float AnchoredPositionY;

			[SerializeField] public float RotationZ;
			[SerializeField] public float ScaleX;
			[SerializeField] public float ScaleY;
			[SerializeField] public float PivotX;
			[SerializeField] public float PivotY;
			[SerializeField] public float AnchorMinX;
			[SerializeField] public float AnchorMinY;
			[SerializeField] public float AnchorMaxX;
			/// <summary>
			/// When both AnchorMaxX and this observer are exposed, the observer's value is applied
			/// second and wins; the same holds for AnchorMaxY.
			/// </summary>
			[SerializeField] [Observes(typeof(float))] public Observer AnchorMaxX_Observer;
			[SerializeField] public float AnchorMaxY;
			[SerializeField] [Observes(typeof(float))] public Observer AnchorMaxY_Observer;
			[SerializeField] public float Width;
			[SerializeField] public float Height;
			[SerializeField] public float LeftMargin;
			[SerializeField] public float RightMargin;
			[SerializeField] public float TopMargin;
			[SerializeField] public float BottomMargin;
		}

		private RectTransform _target;
		
		/// <summary>
		/// _target is assigned only after base.Start, so OnProperties resolves the component itself
		/// whenever it is still null.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			
			_target = GetComponent<RectTransform>();
		}

		protected override void OnProperties(Properties properties)
		{
			if (_target == null)
			{
				_target = GetComponent<RectTransform>();
			}

			if (_target == null)
			{
				return;
			}

			if (ExposedProperties.Contains(nameof(properties.AnchoredPositionX)))
			{
				_target.SetAnchoredX(properties.AnchoredPositionX);
			}

			if (ExposedProperties.Contains(nameof(properties.AnchoredPositionY)))
			{
				_target.SetAnchoredY(properties.AnchoredPositionY);
			}
			
			if (ExposedProperties.Contains(nameof(properties.RotationZ)))
			{
				_target.SetRotationZ(properties.RotationZ);
			}
			
			if (ExposedProperties.Contains(nameof(properties.ScaleX)))
			{
				_target.SetScaleX(properties.ScaleX);
			}
			
			if (ExposedProperties.Contains(nameof(properties.ScaleY)))
			{
				_target.SetScaleY(properties.ScaleY);
			}
			
			if (ExposedProperties.Contains(nameof(properties.PivotX)))
			{
				_target.SetPivotX(properties.PivotX);
			}
			
			if (ExposedProperties.Contains(nameof(properties.PivotY)))
			{
				_target.SetPivotY(properties.PivotY);
			}
			
			if (ExposedProperties.Contains(nameof(properties.AnchorMinX)))
			{
				_target.SetAnchorMinX(properties.AnchorMinX);
			}
			
			if (ExposedProperties.Contains(nameof(properties.AnchorMinY)))
			{
				_target.SetAnchorMinY(properties.AnchorMinY);
			}
			
			if (ExposedProperties.Contains(nameof(properties.AnchorMaxX)))
			{
				_target.SetAnchorMaxX(properties.AnchorMaxX);
			}
			
			// The value is read from the observer at the moment the state is applied, not stored
			// in the state.
			if (ExposedProperties.Contains(nameof(properties.AnchorMaxX_Observer)))
			{
				_target.SetAnchorMaxX(properties.AnchorMaxX_Observer.GetValue<float>());
			}
			
			if (ExposedProperties.Contains(nameof(properties.AnchorMaxY)))
			{
				_target.SetAnchorMaxY(properties.AnchorMaxY);
			}
			
			if (ExposedProperties.Contains(nameof(properties.AnchorMaxY_Observer)))
			{
				_target.SetAnchorMaxY(properties.AnchorMaxY_Observer.GetValue<float>());
			}
			
			if (ExposedProperties.Contains(nameof(properties.Width)))
			{
				_target.SetSizeWidth(properties.Width);
			}
			
			if (ExposedProperties.Contains(nameof(properties.Height)))
			{
				_target.SetSizeHeight(properties.Height);
			}
			
			if (ExposedProperties.Contains(nameof(properties.LeftMargin)))
			{
				_target.SetRectLeft(properties.LeftMargin);
			}
			
			if (ExposedProperties.Contains(nameof(properties.RightMargin)))
			{
				_target.SetRectRight(properties.RightMargin);
			}
			
			if (ExposedProperties.Contains(nameof(properties.TopMargin)))
			{
				_target.SetRectTop(properties.TopMargin);
			}
			
			if (ExposedProperties.Contains(nameof(properties.BottomMargin)))
			{
				_target.SetRectBottom(properties.BottomMargin);
			}
		}
	}
}
