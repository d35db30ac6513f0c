/*
 * Mirrors the selected pieces across a vertical line at a given x by negating horizontal scale and
 * rotation and reflecting x, raising a change on each piece; undo applies the same steps again.
 */
using Framework.Common.Commands;
using Framework.Data;
using Framework.Mvvm;
using Game.Data;
using UnityEngine;

namespace Game.Popups.EditModel.Commands
{
	public class MirrorPiecesCommand : ICommand
	{
		private ModelDataModel _modelDataModel;
		private int[] _indexes;
		private float _centerLineX;

		public MirrorPiecesCommand(ModelDataModel modelDataModel, int[] indexes, float centerLineX)
		{
			_modelDataModel = modelDataModel;
			_indexes = indexes;
			_centerLineX = centerLineX;
		}

		public void Execute()
		{
			foreach (int i in _indexes)
			{
				var position = _modelDataModel.parsedCode.modelPiecePositions[i];
				position.sx *= -1f;
				position.r *= -1f;

				float oldX = position.x;
				// The reflection is x' = 2c - x, so c = 100 and x = 130 give 70; applying it twice
				// gives back 130, just as the two sign flips in Undo cancel out.
				float newX = _centerLineX * 2f - oldX;
				position.x = newX;

				position.RaiseChange();
			}
		}

		public void Undo()
		{
			foreach (int i in _indexes)
			{
				var position = _modelDataModel.parsedCode.modelPiecePositions[i];

				float oldX = position.x;
				float newX = _centerLineX * 2f - oldX;
				position.x = newX;

				position.r *= -1f;
				position.sx *= -1f;

				position.RaiseChange();
			}
		}
	}
}
