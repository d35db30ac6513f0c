/*
 * Scales the selected pieces about a center point: sx and sy are multiplied by the factors, and
 * each position's offset from the center is scaled the same way; undo divides by the same factors.
 */
using Framework.Common.Commands;
using Framework.Data;
using Framework.Display;
using Framework.Extensions;
using Framework.Mvvm;
using Game.Data;
using UnityEngine;

namespace Game.Popups.EditModel.Commands
{
	public class ScalePiecesCommand : ICommand, ICommandGroup
	{
		private int _groupId;
		private ModelDataModel _modelDataModel;
		private int[] _indexes;
		private Vector2 _centerBox;
		private Vector2 _scale;

		public int GroupId => _groupId;

		public ScalePiecesCommand(int groupId, ModelDataModel modelDataModel, int[] indexes, Vector2 centerBox,
			Vector2 scale)
		{
			_groupId = groupId;
			_modelDataModel = modelDataModel;
			_indexes = indexes;
			_centerBox = centerBox;
			_scale = scale;
		}

		public void Execute()
		{
			Set(_scale);
		}

		public void Undo()
		{
			Reset(_scale);
		}

		private void Set(Vector2 scaleFactor)
		{
			foreach (int i in _indexes)
			{
				ModelPiecePositionModel position = _modelDataModel.parsedCode.modelPiecePositions[i];
				position.sx *= scaleFactor.x;
				// Scaling is about the center: with center x 50, x 70 and factor 2, 70 - 50 = 20,
				// doubled to 40, plus 50 gives 90.
				position.x -= (_centerBox.x);
				position.x *= scaleFactor.x;
				position.x += (_centerBox.x);

				position.sy *= scaleFactor.y;
				position.y -= (_centerBox.y);
				position.y *= scaleFactor.y;
				position.y += (_centerBox.y);
				position.RaiseChange();
			}
		}

		private void Reset(Vector2 scaleFactor)
		{
			foreach (int i in _indexes)
			{
				ModelPiecePositionModel position = _modelDataModel.parsedCode.modelPiecePositions[i];
				position.x -= (_centerBox.x);
				// Division inverts Set, so the factors must be nonzero for undo to work; with
				// factor 2, the 90 above becomes 70 again.
				position.x /= scaleFactor.x;
				position.x += (_centerBox.x);
				position.sx /= scaleFactor.x;

				position.y -= (_centerBox.y);
				position.y /= scaleFactor.y;
				position.y += (_centerBox.y);
				position.sy /= scaleFactor.y;
				position.RaiseChange();
			}
		}
	}
}
