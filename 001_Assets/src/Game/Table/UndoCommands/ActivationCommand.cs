using System.Collections.Generic;
using Framework.Common.Commands;
using static Framework.Common.Locator;

namespace Game.Table.UndoCommands
{
    public class ActivationCommand : ICommand
    {
        private List<int> _listInts = null;
        private int _activated = 0;

        public ActivationCommand(List<int> listInts, int activated)
        {
            _listInts = listInts;
            _activated = activated;
        }

        public void Execute()
        {
            Get<TableComponents>().UnitActivationManager.ModelsActivation(_listInts, _activated);
        }

        public void Undo()
        {
            Get<TableComponents>().UnitActivationManager.ModelsActivation(_listInts, _activated == 1 ? 0 : 1);
        }
    }
}
