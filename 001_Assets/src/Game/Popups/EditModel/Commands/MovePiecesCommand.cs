/*
 * Moves the selected pieces by a fixed offset and raises a change on each one; undo moves them by
 * the negated offset, and the caller's group id is exposed as GroupId.
 */
using Framework.Common.Commands;
using Framework.Data;
using Framework.Mvvm;
using Game.Data;
using UnityEngine;

namespace Game.Popups.EditModel.Commands
{
	public class MovePiecesCommand : ICommand, ICommandGroup
	{
		private int _groupId;
		private ModelDataModel _modelDataModel;
		private int[] _indexes;
		private Vector2 _value;

		public int GroupId => _groupId;

		public MovePiecesCommand(int groupId, ModelDataModel modelDataModel, int[] indexes, Vector2 value)
		{
			_groupId = groupId;
			_modelDataModel = modelDataModel;
			_indexes = indexes;
			_value = value;
		}

		public void Execute()
		{
			Set(_value);
		}

		public void Undo()
		{
			// Negating restores the positions up to float rounding; for example, a move of (5, -3)
			// is undone by (-5, 3).
			Set(-_value);
		}

		private void Set(Vector2 value)
		{
			foreach (int i in _indexes)
			{
				_modelDataModel.parsedCode.modelPiecePositions[i].x += value.x;
				_modelDataModel.parsedCode.modelPiecePositions[i].y += value.y;
				_modelDataModel.parsedCode.modelPiecePositions[i].RaiseChange();
			}
		}
	}
}
