/*
 * Deletes the pieces at the given indexes from the model's piece array, keeps the removed objects
 * in the same order, and on undo reinserts each at its old index before raising a change.
 */
using System.Collections.Generic;
using System.Linq;
using Framework.Common.Commands;
using Framework.Data;
using Framework.Extensions;
using Framework.Mvvm;
using Game.Data;
using UnityEngine;

namespace Game.Popups.EditModel.Commands
{
	public class RemovePieceCommand : ICommand
	{
		private readonly ModelDataModel _modelDataModel;
		private readonly int[] _indexes;
		private ModelPiecePositionModel[] _modelPiecePositions;

		public RemovePieceCommand(ModelDataModel modelDataModel, int[] indexes)
		{
			_modelDataModel = modelDataModel;
			_indexes = indexes;
		}

		public void Execute()
		{
			_modelPiecePositions = new ModelPiecePositionModel[_indexes.Length];
			for (int i = 0; i < _indexes.Length; i++)
			{
				_modelPiecePositions[i] = _modelDataModel.parsedCode.modelPiecePositions[_indexes[i]];
				// Nulling instead of removing keeps the later indexes valid while collecting; the
				// backward pass below then drops every null in one sweep.
				_modelDataModel.parsedCode.modelPiecePositions[_indexes[i]] = null;
			}

			List<ModelPiecePositionModel> pieces = _modelDataModel.parsedCode.modelPiecePositions.ToList();
			for (int i = _modelDataModel.parsedCode.modelPiecePositions.Length - 1; i >= 0; i--)
			{
				if (pieces[i] == null)
				{
					pieces.RemoveAt(i);
				}
			}

			_modelDataModel.parsedCode.modelPiecePositions = pieces.ToArray();
			_modelDataModel.RaiseChange();
		}

		public void Undo()
		{
			// Inserting in the order of _indexes restores the old positions when the indexes
			// ascend: removing 1 and 3 from five pieces leaves three, and inserting at 1 and then
			// at 3 rebuilds the original order.
			for (int i = 0; i < _indexes.Length; i++)
			{
				_modelDataModel.parsedCode.modelPiecePositions =
					_modelDataModel.parsedCode.modelPiecePositions.InsertToArray(_indexes[i], _modelPiecePositions[i]);
			}

			_modelDataModel.RaiseChange();
		}
	}
}
