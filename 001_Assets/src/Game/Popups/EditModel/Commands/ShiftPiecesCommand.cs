/*
 * Moves the selected pieces by shift slots along the piece array by swapping them with neighbours,
 * then raises a change named modelPiecePositions; undo moves back only the pieces that moved.
 */
using System;
using System.Linq;
using Framework.Common.Commands;
using Framework.Mvvm;
using Game.Data;

namespace Game.Popups.EditModel.Commands
{
	public class ShiftPiecesCommand : ICommand
	{
		private ModelDataModel _modelDataModel;
		private int[] _indexes;
		private int[] _newIndexes;
		private int _shift;

		public ShiftPiecesCommand(ModelDataModel modelDataModel, int[] indexes, int shift)
		{
			_modelDataModel = modelDataModel;
			_indexes = indexes;
			_shift = shift;
		}

		public void Execute()
		{
			// Each slot holds the current index of the piece in the same slot of _indexes, and the
			// copy is reset on every Execute.
			_newIndexes = _indexes.ToArray();
			Set(_shift);
		}

		public void Undo()
		{
			Set(-_shift);
		}

		private void Set(int shift)
		{
			if (shift > 0)
			{
				// Walking against the direction of travel moves the leading piece first; for
				// example, with shift 1, 5 pieces and indexes 1 and 2, index 2 swaps to 3 and then
				// 1 swaps to 2.
				for (int i = _modelDataModel.parsedCode.modelPiecePositions.Length - 2; i >= 0; i--)
				{
					ShiftLayerIndexSelectedPiece(i, shift);
				}
			}
			else
			{
				for (int i = 1; i < _modelDataModel.parsedCode.modelPiecePositions.Length; i++)
				{
					ShiftLayerIndexSelectedPiece(i, shift);
				}
			}

			_modelDataModel.RaiseChange("modelPiecePositions");
		}

		private void ShiftLayerIndexSelectedPiece(int i, int shift)
		{
			int selectedSlot = Array.IndexOf(_newIndexes, i);
			if (selectedSlot > -1)
			{
				// Undo passes -_shift, so this limits it to pieces whose index has changed.
				if (_shift == shift || _newIndexes[selectedSlot] != _indexes[selectedSlot])
				{
					if (Array.IndexOf(_newIndexes, i + shift) == -1)
					{
						var thisOne = _modelDataModel.parsedCode.modelPiecePositions[i];
						var otherOne = _modelDataModel.parsedCode.modelPiecePositions[i + shift];

						_modelDataModel.parsedCode.modelPiecePositions[i + shift] = thisOne;
						_modelDataModel.parsedCode.modelPiecePositions[i] = otherOne;

						_newIndexes[selectedSlot] = i + shift;
					}
				}
			}
		}
	}
}
