/*
 * Makes one special meter's circle-position change undoable; the positions live in the element's
 * info string. Execute applies the string given by SetPositionInfo, and Undo applies the one given
 * at construction.
 */
using Framework.Common.Commands;
using Game.Multiplayer;
using Framework.Common;

namespace Game.Table.UndoCommands
{
    public class MoveSpecialMeterCirclesCommand : ICommand
    {
        private int _uniqueId;
        private string _originalPositionsInfo;
        private string _positionsInfo;

        public MoveSpecialMeterCirclesCommand(int uniqueId, string originalPositionsInfo)
        {
            _uniqueId = uniqueId;
            _originalPositionsInfo = originalPositionsInfo;
        }
        public void Execute()
        {
            RecordCirclesPosition(_positionsInfo);
        }

        public void Undo()
        {
            RecordCirclesPosition(_originalPositionsInfo);
        }
        
        /// <summary>
        /// Writes the string into the model, raises its change and sends the same ChangeModelInfo
        /// message the element info popup uses. Nothing happens if the element has left the table.
        /// </summary>
        private void RecordCirclesPosition(string positionInfo)
        {
            if (Locator.Get<TableComponents>().TableContent.AllElementsOnTable.TryGetValue(_uniqueId, out ElementOnTable element))
            {
                element.Model.info = positionInfo;
                element.Model.RaiseChange();
                Locator.Get<IMultiplayerServerService>().SendMessage("ChangeModelInfo", _uniqueId, element.Model.name, positionInfo);
            }
        }

        public void SetPositionInfo(string positionsInfo)
        {
            _positionsInfo = positionsInfo;
        }
    }
}
