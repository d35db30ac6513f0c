/*
 * Wraps a CommandsManager as the table's undo history, exposing Undo and Redo actions and CanUndo
 * and CanRedo observables. Both observables are refreshed after every execute, undo and redo, and
 * undo and redo also reposition the modifiers placed around models.
 */
using Framework.Common;
using Framework.Common.Commands;
using Framework.Mvvm;
using Game.Table.UndoCommands;

namespace Game.Table
{
    public class TableCommandsUndoRedo : ObservableBehaviour
    {
        public CommandsManager UndoRedoManager { get; } = new CommandsManager();
        public MoveRotateElementsCommand MoveRotateElementsCommand { get; set; }

        public TableCommandsUndoRedo()
        {
            SetAction("Undo", Undo);
            SetAction("Redo", Redo);
        }

        protected void SetObservables()
        {
            Set("CanUndo", UndoRedoManager.CanUndo());
            // Redo maps to the manager's Execute, so CanRedo comes from CanExecute.
            Set("CanRedo", UndoRedoManager.CanExecute());
        }

        public void ExecuteCommand(ICommand command)
        {
            // Null commands are ignored; any other command is recorded, executed immediately and
            // the observables are refreshed.
            if (command != null)
            {
                UndoRedoManager.Add(command);
                command.Execute();
                SetObservables();
            }
        }

        public void Undo()
        {
            UndoRedoManager.Undo();
            SetObservables();
            Locator.Get<TableComponents>().TableContent.PositionAroundModelModifiers();
        }

        public void Redo()
        {
            UndoRedoManager.Execute();
            SetObservables();
            Locator.Get<TableComponents>().TableContent.PositionAroundModelModifiers();
        }
    }
}
