/*
 * Keeps the table's shared state in step with the multiplayer room. Register subscribes
 * OnMultiplayerMessage to the multiplayer service and then replays the messages that were queued
 * before it subscribed. From then on, each incoming message is dispatched by its Type string to
 * the table map, content, drawing or undo components. TableModel holds whether the local user is
 * only a spectator and the last room snapshot, and its change notifications drive TableVM.
 * GoToLobbyRoom leaves the table by joining the lobby room; the join callback then detaches the
 * handler and either signals the view to switch or signs the user out.
 */
using Framework.Common;
using Framework.Common.Data;
using Framework.Common.Mvvm;
using Framework.Mvvm;
using Game.Common.BinaryData;
using Game.Common.Data;
using Game.Data;
using Game.Login;
using Game.Multiplayer;
using PlayerIOClient;

namespace Game.Table
{
    public class TableService : ModelService<TableModel>
    {
        /// <summary>
        /// Change name passed to RaiseChange after a successful lobby join; TableVM compares
        /// GetChangedName against it to fire its lobby trigger.
        /// </summary>
        public const string GO_TO_LOBBY = "GO_TO_LOBBY";

        private IDataService _dataService;
        private IMultiplayerServerService _multiplayer;

        /// <summary>
        /// Looked up through the Locator on every access rather than stored, so it returns whatever
        /// TableComponents is registered at the time of the call.
        /// </summary>
        private TableComponents _tc => Locator.Get<TableComponents>();

        /// <summary>
        /// Must run before any table message is handled. The user starts as a spectator, and the
        /// earlier messages are replayed in queue order only after the handler is attached, so a
        /// RoomCurrentData or PlayerJoined received before the table opened still takes effect.
        /// </summary>
        public void Register()
        {
            Model.IsSpectator = true;
            Model.RaiseChange();
            _dataService = Locator.Get<IDataService>();
            _multiplayer = Locator.Get<IMultiplayerServerService>();

            _multiplayer.SetOnMessageDelegate(OnMultiplayerMessage);

            foreach (var message in _multiplayer.GetQueuedMessages())
            {
                OnMultiplayerMessage(this, message);
            }
        }

        public bool IsSpectator()
        {
            return Model.IsSpectator;
        }

        /// <summary>
        /// Leaves spectator mode only when the joined player is the local user and joined as a
        /// player; other users' joins and spectator joins change nothing.
        /// </summary>
        private void PlayerJoined(PlayerBasicData player)
        {
            if (player.isSpectator)
                return;
            if (player.id != _dataService.UserData.id)
                return;

            Model.IsSpectator = false;
            Model.RaiseChange();
        }

        /// <summary>
        /// Any id other than the local user's is ignored, so a grant meant for another player
        /// leaves this client a spectator.
        /// </summary>
        private void GrantPermission(int id)
        {
            if (id != _dataService.UserData.id)
                return;

            Model.IsSpectator = false;
            Model.RaiseChange();
        }

        /// <summary>
        /// Applies a full room snapshot: map size first, then every element added as coming from
        /// user id 0. The lock is set only when the snapshot says locked; a false value leaves the
        /// current lock state as it is.
        /// </summary>
        private void SetRoomCurrentData(RoomData roomData)
        {
            Model.RoomData = roomData;
            Locator.Get<TableMapService>().Set(roomData.groundId, roomData.groundWidth, roomData.groundHeight);
            _tc.TableContent.AddElementsFromUser(roomData.elements, 0);
            if (roomData.mapLocked)
                Locator.Get<TableMapService>().SetMapLockInternal(roomData.mapLocked);
        }

        /// <summary>
        /// Arguments are read by position, so each branch must match the order in which the sender
        /// packs them. A Type that no branch names falls through all of them and is ignored.
        /// </summary>
        private void OnMultiplayerMessage(object sender, PlayerIOClient.Message message)
        {
            if (message.Type == "PlayerJoined")
            {
                var player = message.GetByteArray(0).GetObject<PlayerBasicData>();
                PlayerJoined(player);
            }
            else if (message.Type == "GrantPermissionToPlay")
            {
                var id = message.GetInt(1);
                GrantPermission(id);
            }
            else if (message.Type == "SetGroundSize")
            {
                Locator.Get<TableMapService>().Set(message.GetInt(0), message.GetInt(1), message.GetInt(2));
            }
            else if (message.Type == "LockMap")
            {
                Locator.Get<TableMapService>().SetMapLockInternal(message.GetBoolean(0));
            }
            else if (message.Type == "RoomCurrentData")
            {
                var roomData = message.GetByteArray(0).GetObject<RoomData>();
                SetRoomCurrentData(roomData);
            }
            else if (message.Type == "LinkModel")
            {
                var uniqueId = message.GetInt(0);
                var baseUniqueId = message.GetInt(1);
                var link = message.GetBoolean(2);

                _tc.TableContent.LinkModel(uniqueId, baseUniqueId, link);
            }
            else if (message.Type == "MoveElements")
            {
                var fromUserId = message.GetInt(0);
                var positions = message.GetByteArray(1).GetObject<ElementsPositionsListBinaryData>();
                var distance = message.GetFloat(2);
                var rotation = message.GetFloat(3);

                _tc.TableContent.MoveElements(fromUserId, positions, distance, rotation);
                // Modifier positions are recomputed after each move, as TableZoom also does after
                // each zoom.
                _tc.TableContent.PositionAroundModelModifiers();
            }
            else if (message.Type == "AddElementsList")
            {
                var elementsList = message.GetByteArray(0).GetObject<ElementsListBinaryData>();
                var fromUserId = message.GetInt(1);

                // Unlike the undo variant below, this path passes the sending user's id along with
                // the elements.
                _tc.TableContent.AddElementsFromUser(elementsList.elements, fromUserId);
            }
            else if (message.Type == "AddElementsListUndo")
            {
                var elementsList = message.GetByteArray(0).GetObject<ElementsListBinaryData>();
                _tc.TableContent.AddElements(elementsList.elements, true);
            }
            else if (message.Type == "ResizeBase")
            {
                var uniqueId = message.GetInt(0);
                var containerWidth = message.GetFloat(1);
                var containerLength = message.GetFloat(2);
                var columns = message.GetInt(3);
                var rows = message.GetInt(4);
                var formationSpace = message.GetFloat(5);
                var positions = message.GetByteArray(6).GetObject<ElementsPositionsListBinaryData>();

                _tc.TableContent.RepositionModelsOfResizedBase(uniqueId, containerWidth, containerLength, columns, rows,
                    formationSpace, positions);
            }
            else if (message.Type == "DeleteModels")
            {
                var uniqueIds = message.GetByteArray(0).GetObject<ListIntBinaryData>();
                _tc.TableContent.DeleteModels(uniqueIds);
            }
            else if (message.Type == "ChangeModelInfo")
            {
                var uniqueModelId = message.GetInt(0);
                var name = message.GetString(1);
                var info = message.GetString(2);
                _tc.TableContent.ChangeInfoModel(uniqueModelId, name, info);
            }
            else if (message.Type == "ChangeModelExtra")
            {
                var uniqueId = message.GetInt(0);
                var extra = message.GetString(1);
                _tc.TableContent.ChangeModelExtra(uniqueId, extra);
            }
            else if (message.Type == "ChangeModelHidden")
            {
                var uniqueId = message.GetInt(0);
                var hidden = message.GetInt(1);
                _tc.TableContent.ChangeModelHidden(uniqueId, hidden);
            }
            else if (message.Type == "ModelsActivation")
            {
                var uniqueIds = message.GetByteArray(0).GetObject<ListIntBinaryData>();
                var activate = message.GetInt(1);
                // Activation changes go through the undo/redo executor rather than being written
                // straight to the elements.
                _tc.TableCommandsUndoRedo.ExecuteCommand(new UndoCommands.ActivationCommand(uniqueIds.ints, activate));
            }
            else if (message.Type == "Drawing")
            {
                // A first int of -1 clears all drawn lines; any other value is passed with the two
                // floats to DrawLine.
                if (message.GetInt(0) == -1)
                    _tc.TableDrawing.DestroyLines();
                else
                    _tc.TableDrawing.DrawLine(message.GetInt(0), message.GetFloat(1), message.GetFloat(2));
            }
            else if (message.Type == "UpdateElements")
            {
                var elementsList = message.GetByteArray(0).GetObject<ElementsListBinaryData>();
                foreach (var element in elementsList.elements)
                {
                    // Elements not currently on the table are skipped; matching ones get their
                    // data replaced and a change raised so their views refresh.
                    if (_tc.TableContent.AllElementsOnTable.TryGetValue(element.uniqueId, out var elementOnTable))
                    {
                        elementOnTable.Model.ReplaceData(element);
                        elementOnTable.Model.RaiseChange();
                    }
                }
            }
            else if (message.Type == "Cursor")
            {
                _tc.TableContent.UpdateCursor(message.GetInt(0), message.GetFloat(1), message.GetFloat(2));
            }
        }

        public void GoToLobbyRoom()
        {
            // The join result arrives later, in OnLobbyJoined.
            PlayerIOHelper.JoinRoom("LobbyUB2_v10", "Lobby", "",
                OnLobbyJoined, true);
        }

        private void OnLobbyJoined(bool success)
        {
            // The null check makes this step run once: SetOnMessageDelegate is called with false
            // for this handler and the reference is dropped, so a repeated callback skips it.
            if (_multiplayer != null)
            {
                _multiplayer.SetOnMessageDelegate(OnMultiplayerMessage, false);
                _multiplayer = null;
            }

            // On success, views learn of it through the GO_TO_LOBBY change name; on failure, the
            // user is signed out.
            if (success)
            {
                Model.RaiseChange(GO_TO_LOBBY);
            }
            else
                Locator.Get<LoginService>().SignOut();
        }
    }

    /// <summary>
    /// IsSpectator is set true in Register; RoomData holds the last RoomCurrentData snapshot.
    /// </summary>
    public class TableModel : ObservableModel
    {
        public bool IsSpectator { get; set; }
        public RoomData RoomData { get; set; }
    }
}
