/*
 * Applies color and HSV edits to one coloring group of a piece, changing both the displayed
 * transforms and the stored piece data. Set finds the piece's transform and gets its coloring
 * groups from EditModelHelper. For each transform in the chosen group it ensures a ColorMultiplier
 * and writes every channel whose argument is non-null. Group 0 stores into the piece model's own
 * cr/cg/cb/ch/cs/cv fields; other groups store into the LayerNameIndexColor that EditModelHelper
 * finds for the transform. Before each write the stored value is saved per transform name, and
 * Undo reruns Set so those saved values are written back.
 */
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
		/// <summary>
		/// A null channel is left untouched on Execute and on Undo alike.
		/// </summary>
		private readonly Color? _color;
		/// <summary>
		/// Each undo dictionary maps a transform name to the stored value before the last write, so
		/// transforms with the same name in a group share one entry.
		/// </summary>
		private readonly Dictionary<string, Color> _colorUndo = new Dictionary<string, Color>();
		private readonly float? _hue;
		private readonly Dictionary<string, float> _hueUndo = new Dictionary<string, float>();
		private readonly float? _saturation;
		private readonly Dictionary<string, float> _saturationUndo = new Dictionary<string, float>();
		private readonly float? _valueLight;
		private readonly Dictionary<string, float> _valueLightUndo = new Dictionary<string, float>();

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
			// Undo passes the original arguments so the same channels are touched; during this
			// pass the dictionaries are overwritten with the values being replaced.
			Set(_coloringPieceGroupIndex, _color, _hue, _saturation, _valueLight, true);
		}

		// Each transform of the group gets back its own old value on undo
		private void Set(int coloringPieceGroupIndex, Color? color, float? hue, float? saturation, float? valueLight, bool undo = false)
		{
			// The piece's transform is the first child of the container's child at _index.
			Transform origPieceTransform = _piecesContainer.GetChild(_index).GetChild(0);
			List<List<Transform>> coloringPieceTransformGroups =
				EditModelHelper.GetColoringPieceTransformGroups(origPieceTransform);

			// Nothing changes when the transform is missing or the group index falls outside the
			// group list; because of ?., a null list also fails the check.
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
						// On undo the argument only marks that the channel was set; the value
						// comes from the dictionary entry for this transform.
						if (undo) color = _colorUndo[coloringPieceTransform.name];
						colorMultiplier.color = color.Value;

						if (coloringPieceGroupIndex == 0)
						{
							// The saved value is read from the model, not from the
							// ColorMultiplier, so undo puts the stored data value back into both.
							_colorUndo[coloringPieceTransform.name] = new Color(modelPiecePosition.cr, modelPiecePosition.cg, modelPiecePosition.cb);
							modelPiecePosition.cr = color.Value.r;
							modelPiecePosition.cg = color.Value.g;
							modelPiecePosition.cb = color.Value.b;
						}
						else
						{
							// The layer entry is looked up again for every channel, from the piece
							// model and this transform.
							LayerNameIndexColor layerNameIndexColor =
								EditModelHelper.GetLayerNameIndexColor(modelPiecePosition, coloringPieceTransform);
							_colorUndo[coloringPieceTransform.name] = new Color(layerNameIndexColor.cr, layerNameIndexColor.cg,
								layerNameIndexColor.cb);
							layerNameIndexColor.cr = color.Value.r;
							layerNameIndexColor.cg = color.Value.g;
							layerNameIndexColor.cb = color.Value.b;
						}
					}

					if (hue.HasValue)
					{
						if (undo) hue = _hueUndo[coloringPieceTransform.name];
						// hsv holds hue, saturation and value in x, y and z; it is copied, one
						// component is changed, then it is assigned back.
						Vector3 newHsv = colorMultiplier.hsv;
						newHsv.x = hue.Value;
						colorMultiplier.hsv = newHsv;
						if (coloringPieceGroupIndex == 0)
						{
							_hueUndo[coloringPieceTransform.name] = modelPiecePosition.ch;
							modelPiecePosition.ch = hue.Value;
						}
						else
						{
							LayerNameIndexColor layerNameIndexColor =
								EditModelHelper.GetLayerNameIndexColor(modelPiecePosition, coloringPieceTransform);
							_hueUndo[coloringPieceTransform.name] = layerNameIndexColor.ch;
							layerNameIndexColor.ch = hue.Value;
						}
					}

					if (saturation.HasValue)
					{
						if (undo) saturation = _saturationUndo[coloringPieceTransform.name];
						Vector3 newHsv = colorMultiplier.hsv;
						newHsv.y = saturation.Value;
						colorMultiplier.hsv = newHsv;
						if (coloringPieceGroupIndex == 0)
						{
							_saturationUndo[coloringPieceTransform.name] = modelPiecePosition.cs;
							modelPiecePosition.cs = saturation.Value;
						}
						else
						{
							LayerNameIndexColor layerNameIndexColor =
								EditModelHelper.GetLayerNameIndexColor(modelPiecePosition, coloringPieceTransform);
							_saturationUndo[coloringPieceTransform.name] = layerNameIndexColor.cs;
							layerNameIndexColor.cs = saturation.Value;
						}
					}

					if (valueLight.HasValue)
					{
						if (undo) valueLight = _valueLightUndo[coloringPieceTransform.name];
						Vector3 newHsv = colorMultiplier.hsv;
						newHsv.z = valueLight.Value;
						colorMultiplier.hsv = newHsv;
						if (coloringPieceGroupIndex == 0)
						{
							_valueLightUndo[coloringPieceTransform.name] = modelPiecePosition.cv;
							modelPiecePosition.cv = valueLight.Value;
						}
						else
						{
							LayerNameIndexColor layerNameIndexColor =
								EditModelHelper.GetLayerNameIndexColor(modelPiecePosition, coloringPieceTransform);
							_valueLightUndo[coloringPieceTransform.name] = layerNameIndexColor.cv;
							layerNameIndexColor.cv = valueLight.Value;
						}
					}
				}
			}
		}
	}
}
