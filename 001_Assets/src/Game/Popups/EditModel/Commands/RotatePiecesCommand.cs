/*
 * Rotates the selected pieces about a center point. Each piece's r is increased by a given angle,
 * and its position is turned around the center by a given quaternion. Undo subtracts the angle and
 * applies the inverse quaternion.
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
	public class RotatePiecesCommand : ICommand, ICommandGroup
	{
		private int _groupId;
		private ModelDataModel _modelDataModel;
		private int[] _indexes;
		private Vector2 _centerBox;
		/// <summary>
		/// _rotation changes only r and _rotationQuaternion changes only x and y, so the caller
		/// supplies both.
		/// </summary>
		private float _rotation;
		private Quaternion _rotationQuaternion;

		public int GroupId => _groupId;

		public RotatePiecesCommand(int groupId, ModelDataModel modelDataModel, int[] indexes, Vector2 centerBox,
			float rotation, Quaternion rotationQuaternion)
		{
			_groupId = groupId;
			_modelDataModel = modelDataModel;
			_indexes = indexes;
			_centerBox = centerBox;
			_rotation = rotation;
			_rotationQuaternion = rotationQuaternion;
		}

		public void Execute()
		{
			Set(_rotation);
		}

		public void Undo()
		{
			Reset(_rotation);
		}

		private void Set(float rotation)
		{
			foreach (int i in _indexes)
			{
				ModelPiecePositionModel position = _modelDataModel.parsedCode.modelPiecePositions[i];
				position.r += rotation;
				// The position is shifted so the center becomes the origin, rotated, then shifted
				// back; for example, center (0,0), point (10,0) and a 90-degree turn about z give
				// (0,10).
				Vector2 newPos = new Vector2(position.x, position.y);
				newPos.x -= _centerBox.x;
				newPos.y -= _centerBox.y;
				newPos = _rotationQuaternion * newPos;
				newPos.x += _centerBox.x;
				newPos.y += _centerBox.y;
				position.x = newPos.x;
				position.y = newPos.y;
				position.RaiseChange();
			}
		}

		private void Reset(float rotation)
		{
			foreach (int i in _indexes)
			{
				ModelPiecePositionModel position = _modelDataModel.parsedCode.modelPiecePositions[i];
				position.r -= rotation;
				Vector2 newPos = new Vector2(position.x, position.y);
				newPos.x -= _centerBox.x;
				newPos.y -= _centerBox.y;
				// The inverse quaternion turns each point back to where Set found it, up to float
				// rounding.
				newPos = Quaternion.Inverse(_rotationQuaternion) * newPos;
				newPos.x += _centerBox.x;
				newPos.y += _centerBox.y;
				position.x = newPos.x;
				position.y = newPos.y;
				position.RaiseChange();
			}
		}
	}
}
