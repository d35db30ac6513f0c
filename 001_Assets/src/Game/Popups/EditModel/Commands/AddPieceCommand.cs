/*
 * Appends a new piece entry that carries only the given piece id to the model's piece array and
 * raises a change; undo removes the entry at the index where it was appended.
 */
using Framework.Common.Commands;
using Framework.Data;
using Framework.Extensions;
using Framework.Mvvm;
using Game.Data;
using UnityEngine;

namespace Game.Popups.EditModel.Commands
{
	public class AddPieceCommand : ICommand
	{
		private readonly ModelDataModel _modelDataModel;
		private readonly int _pieceId;
		private int _createdIndex;

		public AddPieceCommand(ModelDataModel modelDataModel, int pieceId)
		{
			_modelDataModel = modelDataModel;
			_pieceId = pieceId;
		}

		public void Execute()
		{
			// The new entry lands at the old array length (for example index 4 when there were 4
			// pieces), and Undo removes that same index.
			_createdIndex = _modelDataModel.parsedCode.modelPiecePositions.Length;

			var model = new ModelPiecePositionModel
			{
				id = _pieceId,
			};

			_modelDataModel.parsedCode.modelPiecePositions = _modelDataModel.parsedCode.modelPiecePositions.AddToArray(model);
			_modelDataModel.RaiseChange();
		}

		public void Undo()
		{
			_modelDataModel.parsedCode.modelPiecePositions = _modelDataModel.parsedCode.modelPiecePositions.RemoveFromArrayIndex(_createdIndex);
			_modelDataModel.RaiseChange();
		}
	}
}
