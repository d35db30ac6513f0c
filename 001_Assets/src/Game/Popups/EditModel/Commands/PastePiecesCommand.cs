/*
 * Appends a caller-supplied list of piece objects to the end of the model's piece array and raises
 * a change; undo removes as many trailing entries as the list holds.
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
	public class PastePiecesCommand : ICommand
	{
		private ModelDataModel _modelDataModel;
		private List<ModelPiecePositionModel> _pieces;

		public PastePiecesCommand(ModelDataModel modelDataModel, List<ModelPiecePositionModel> pieces)
		{
			_modelDataModel = modelDataModel;
			_pieces = pieces;
		}

		public void Execute()
		{
			List<ModelPiecePositionModel> positions = _modelDataModel.parsedCode.modelPiecePositions.ToList();
			foreach (ModelPiecePositionModel piece in _pieces)
			{
				// The pieces are added as given and are not cloned here, so executing again after
				// Undo appends the same objects.
				positions.Add(piece);
			}

			_modelDataModel.parsedCode.modelPiecePositions = positions.ToArray();
			_modelDataModel.RaiseChange();
		}

		public void Undo()
		{
			List<ModelPiecePositionModel> positions = _modelDataModel.parsedCode.modelPiecePositions.ToList();
			foreach (ModelPiecePositionModel piece in _pieces)
			{
				positions.RemoveAt(positions.Count - 1);
			}

			_modelDataModel.parsedCode.modelPiecePositions = positions.ToArray();
			_modelDataModel.RaiseChange();
		}
	}
}
