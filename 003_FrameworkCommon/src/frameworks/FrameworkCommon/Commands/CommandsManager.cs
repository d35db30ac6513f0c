using System.Collections.Generic;

namespace Framework.Common.Commands
{
    /// <summary>
    /// Linear undo/redo history. _index is the last executed command and -1 (set by Clear) means
    /// none; entries after _index form the redo tail.
    /// </summary>
    public class CommandsManager
    {
        /// <summary>
        /// Use this index as the executed command of the commands list.
        /// </summary>
        private int _index;
        private List<ICommand> _commands = new List<ICommand>();

        public bool CanUndo()
        {
            return _commands.Count > 0 && _index >= 0;
        }

        public bool CanExecute()
        {
            return _commands.Count > 0 && _index < _commands.Count - 1;
        }

        /// <summary>
        /// Add a new command to the end of the list.
        /// If _index is not pointing to the end of the list, the commands after _index will all be removed.
        /// Update _index to the new end of the list.
        /// </summary>
        /// <param name="command"></param>
        public void Add(ICommand command)
        {
            if (command != null)
            {
                if (_index < _commands.Count - 1)
                {
                    // Drops the redo tail. With 5 commands and _index 2, this removes entries 3
                    // and 4.
                    _commands.RemoveRange(_index + 1, _commands.Count - (_index + 1));
                }

                _commands.Add(command);
                _index = _commands.Count - 1;
            }
        }

        public void Undo()
        {
            if (CanUndo())
            {
                var cmd = _commands[_index--];
                cmd.Undo();
                // Stops once the first command has been undone, before _commands[-1] would be
                // read.
                if (_index < 0)
                {
                    return;
                }

                // Consecutive commands sharing a GroupId are undone as one step. Recursion stops
                // at the first neighbour that is not a group or has another id.
                if (cmd is ICommandGroup cmdGroup)
                {
                    var nextCmdGroup = _commands[_index] as ICommandGroup;
                    if (cmdGroup.GroupId == nextCmdGroup?.GroupId)
                    {
                        Undo();
                    }
                }
            }
        }

        public void Execute()
        {
            if (CanExecute())
            {
                var cmd = _commands[++_index];
                cmd.Execute();
                // The last command has no next neighbour to compare with.
                if (_index >= _commands.Count - 1)
                {
                    return;
                }

                // Mirrors Undo, replaying forward while the next command shares this GroupId.
                if (cmd is ICommandGroup cmdGroup)
                {
                    var nextCmdGroup = _commands[_index + 1] as ICommandGroup;
                    if (cmdGroup.GroupId == nextCmdGroup?.GroupId)
                    {
                        Execute();
                    }
                }
            }
        }

        public void Clear()
        {
            _commands.Clear();
            _index = -1;
        }
    }
}
