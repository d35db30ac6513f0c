/*
 * Copies the selected pieces with JSONParser.Clone, appends each copy offset by +10 on x and -10
 * on y, and raises a change; undo drops the same number of entries from the end of the array.
 */
using System.Collections.Generic;
using System.Linq;
using Framework.Common.Commands;
using Framework.Data;
using Framework.Mvvm;
using Game.Data;
using UnityEngine;

namespace Game.Popups.EditModel.Commands
{
	public class DuplicatePiecesCommand : ICommand
	{
		private ModelDataModel _modelDataModel;
		private int[] _indexes;

		public DuplicatePiecesCommand(ModelDataModel modelDataModel, int[] indexes)
		{
			_modelDataModel = modelDataModel;
			_indexes = indexes;
		}

		public void Execute()
		{
			List<ModelPiecePositionModel> positions = _modelDataModel.parsedCode.modelPiecePositions.ToList();
			// The indexes keep pointing at the original entries because copies only go on the end;
			// for example, three pieces with indexes 0 and 2 get their copies at 3 and 4.
			foreach (int i in _indexes)
			{
				var newPosition = JSONParser.Clone(positions[i]);
				positions.Add(newPosition);
				newPosition.x += 10f;
				newPosition.y -= 10f;
			}

			_modelDataModel.parsedCode.modelPiecePositions = positions.ToArray();
			_modelDataModel.RaiseChange();
		}

		public void Undo()
		{
			List<ModelPiecePositionModel> positions = _modelDataModel.parsedCode.modelPiecePositions.ToList();
			foreach (int i in _indexes)
			{
				positions.RemoveAt(positions.Count - 1);
			}

			_modelDataModel.parsedCode.modelPiecePositions = positions.ToArray();
			_modelDataModel.RaiseChange();
		}
	}
}
