using System.Collections.Generic;
using Framework.Common.Commands;
using Framework.Data;
using Framework.Display;
using Framework.Extensions;
using Framework.Mvvm;
using Game.Data;
using UnityEngine;

namespace Game.Popups.EditModel.Commands
{
	public class SetPieceColorCommand : ICommand, ICommandGroup
	{
		private readonly int _groupId;
		private readonly int _index;
		private readonly ModelDataModel _modelDataModel;
		private readonly Transform _piecesContainer;
		private readonly int _coloringPieceGroupIndex;
		private readonly Color? _color;
		private Color? _colorUndo;
		private readonly float? _hue;
		private float? _hueUndo;
		private readonly float? _saturation;
		private float? _saturationUndo;
		private readonly float? _valueLight;
		private float? _valueLightUndo;

		public int GroupId => _groupId;

		public SetPieceColorCommand(int groupId, ModelDataModel modelDataModel, int index, Transform piecesContainer,
			int coloringPieceGroupIndex, Color? color, float? hue, float? saturation, float? valueLight)
		{
			_groupId = groupId;
			_index = index;
			_modelDataModel = modelDataModel;
			_piecesContainer = piecesContainer;
			_coloringPieceGroupIndex = coloringPieceGroupIndex;
			_color = color;
			_hue = hue;
			_saturation = saturation;
			_valueLight = valueLight;
		}

		public void Execute()
		{
			Set(_coloringPieceGroupIndex, _color, _hue, _saturation, _valueLight);
		}

		public void Undo()
		{
			Set(_coloringPieceGroupIndex, _colorUndo, _hueUndo, _saturationUndo, _valueLightUndo);
		}

		private void Set(int coloringPieceGroupIndex, Color? color, float? hue, float? saturation, float? valueLight)
		{
			Transform origPieceTransform = _piecesContainer.GetChild(_index).GetChild(0);
			List<List<Transform>> coloringPieceTransformGroups =
				EditModelHelper.GetColoringPieceTransformGroups(origPieceTransform);

			if (origPieceTransform
				&& coloringPieceTransformGroups?.Count > coloringPieceGroupIndex
				&& coloringPieceGroupIndex >= 0)
			{
				ModelPiecePositionModel modelPiecePosition =
					EditModelHelper.GetPieceModelByTransform(_modelDataModel, origPieceTransform);

				foreach (Transform coloringPieceTransform in coloringPieceTransformGroups[coloringPieceGroupIndex])
				{
					ColorMultiplier colorMultiplier = coloringPieceTransform.GetOrAddComponent<ColorMultiplier>();

					if (color.HasValue)
					{
						colorMultiplier.color = color.Value;

						if (coloringPieceGroupIndex == 0)
						{
							_colorUndo = new Color(modelPiecePosition.cr, modelPiecePosition.cg, modelPiecePosition.cb);
							modelPiecePosition.cr = color.Value.r;
							modelPiecePosition.cg = color.Value.g;
							modelPiecePosition.cb = color.Value.b;
						}
						else
						{
							LayerNameIndexColor layerNameIndexColor =
								EditModelHelper.GetLayerNameIndexColor(modelPiecePosition, coloringPieceTransform);
							_colorUndo = new Color(layerNameIndexColor.cr, layerNameIndexColor.cg,
								layerNameIndexColor.cb);
							layerNameIndexColor.cr = color.Value.r;
							layerNameIndexColor.cg = color.Value.g;
							layerNameIndexColor.cb = color.Value.b;
						}
					}

					if (hue.HasValue)
					{
						Vector3 newHsv = colorMultiplier.hsv;
						newHsv.x = hue.Value;
						colorMultiplier.hsv = newHsv;
						if (coloringPieceGroupIndex == 0)
						{
							_hueUndo = modelPiecePosition.ch;
							modelPiecePosition.ch = hue.Value;
						}
						else
						{
							LayerNameIndexColor layerNameIndexColor =
								EditModelHelper.GetLayerNameIndexColor(modelPiecePosition, coloringPieceTransform);
							_hueUndo = layerNameIndexColor.ch;
							layerNameIndexColor.ch = hue.Value;
						}
					}

					if (saturation.HasValue)
					{
						Vector3 newHsv = colorMultiplier.hsv;
						newHsv.y = saturation.Value;
						colorMultiplier.hsv = newHsv;
						if (coloringPieceGroupIndex == 0)
						{
							_saturationUndo = modelPiecePosition.cs;
							modelPiecePosition.cs = saturation.Value;
						}
						else
						{
							LayerNameIndexColor layerNameIndexColor =
								EditModelHelper.GetLayerNameIndexColor(modelPiecePosition, coloringPieceTransform);
							_saturationUndo = layerNameIndexColor.cs;
							layerNameIndexColor.cs = saturation.Value;
						}
					}

					if (valueLight.HasValue)
					{
						Vector3 newHsv = colorMultiplier.hsv;
						newHsv.z = valueLight.Value;
						colorMultiplier.hsv = newHsv;
						if (coloringPieceGroupIndex == 0)
						{
							_valueLightUndo = modelPiecePosition.cv;
							modelPiecePosition.cv = valueLight.Value;
						}
						else
						{
							LayerNameIndexColor layerNameIndexColor =
								EditModelHelper.GetLayerNameIndexColor(modelPiecePosition, coloringPieceTransform);
							_valueLightUndo = layerNameIndexColor.cv;
							layerNameIndexColor.cv = valueLight.Value;
						}
					}
				}
			}
		}
	}
}
