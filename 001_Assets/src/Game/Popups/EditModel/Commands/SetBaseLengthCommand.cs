/*
 * Sets the model base length as a command that can be undone, raising a change each time.
 */
using Framework.Common.Commands;
using Framework.Extensions;
using Game.Data;

namespace Game.Popups.EditModel.Commands
{
	public class SetBaseLengthCommand : ICommand
	{
		private ModelDataModel _modelDataModel;
		private int _value;
		private int _undoValue;

		public SetBaseLengthCommand(ModelDataModel modelDataModel, int value)
		{
			_modelDataModel = modelDataModel;
			_value = value;
		}

		public void Execute()
		{
			// The old length is captured on every Execute, so a redo after Undo records the value
			// present at that moment.
			_undoValue = _modelDataModel.parsedCode.modelbase.length;
			Set(_value);
		}

		public void Undo()
		{
			Set(_undoValue);
		}

		private void Set(int value)
		{
			_modelDataModel.parsedCode.modelbase.length = value;
			_modelDataModel.RaiseChange();
		}
	}
}
