/*
 * Mirror of AddElementsCommand: Execute runs the base delete path and Undo runs the base add path,
 * so redoing a deletion after an undo re-sends the element list.
 */
using System.Collections.Generic;
using Game.Common.BinaryData;

namespace Game.Table.UndoCommands
{
    public class DeleteElementsCommand : AddElementsCommand
    {
        public DeleteElementsCommand(List<ElementBinaryData> elements) : base(elements)
        {

        }

        public override void Execute()
        {
            base.Undo();
        }

        public override void Undo()
        {
            base.Execute();
        }
    }
}
