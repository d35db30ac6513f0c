/*
 * Undoable command that switches a group of units on or off through the table's unit activation
 * manager. Execute applies the stored flag to every listed id, and Undo applies the opposite flag
 * to the same ids.
 */
using System.Collections.Generic;
using Framework.Common.Commands;
using static Framework.Common.Locator;

namespace Game.Table.UndoCommands
{
    public class ActivationCommand : ICommand
    {
        private List<int> _uniqueIds = null;
        private int _activated = 0;

        public ActivationCommand(List<int> uniqueIds, int activated)
        {
            _uniqueIds = uniqueIds;
            _activated = activated;
        }

        public void Execute()
        {
            Get<TableComponents>().UnitActivationManager.ModelsActivation(_uniqueIds, _activated);
        }

        public void Undo()
        {
            // Only a stored 1 undoes to 0; any other value, including 0, undoes to 1.
            Get<TableComponents>().UnitActivationManager.ModelsActivation(_uniqueIds, _activated == 1 ? 0 : 1);
        }
    }
}
