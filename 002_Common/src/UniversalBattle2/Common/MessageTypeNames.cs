namespace Game.Common.Multiplayer
{
    /// <summary>
    /// List of all message type names. (Dictionary Key for SerializableDictionary)
    /// </summary>
    public static class MessageTypeNames
    {
        public const string PlayerJoined = "PlayerJoined"; // Dictionary(int userId, string username)
        public const string PlayerLeft = "PlayerLeft"; // int userId
        public const string RoomCurrentData = "RoomCurrentData"; // RoomBinaryData
        public const string Chat = "Chat"; // message:string
        public const string PrivateChat = "PrivateChat"; // userId:int, message:string
        public const string Dice = "Dice"; //Dictionary(int faces, int amount)
        public const string DirectionalDice = "DirectionalDice"; // void
        public const string GrantPermissionToPlay = "GrantPermissionToPlay"; //Dictionary(string username, byte canUserDo)
        public const string KickUser = "KickUser"; //string target
        public const string AddModel = "AddModel"; // ElementBinaryData, number of columns, number of rows, formation space in px.
        public const string ResizeBase = "ResizeBase"; // uniqueId:int, deltaWidth:float, deltaLength:float
        public const string AddNewModelToBase = "AddNewModelToBase"; //ElementBinaryData
        public const string AddElementsList = "AddElementsList"; //ElementsListBinaryData
        public const string AddElementsListUndo = "AddElementsListUndo"; //uniqueIds
        public const string MoveElements = "MoveElements"; //ListIntBinaryData
        public const string LinkModel = "LinkModel"; //ListIntBinaryData
        public const string DeleteModels = "DeleteModels"; //ListIntBinaryData
        public const string SetGround = "SetGroundSize"; //Dictionary(int id, int width, int height)
        public const string LockMap = "LockMap"; // bool
        public const string ChangeModelInfo = "ChangeModelInfo"; //int uniqueId, string info
        public const string ChangeModelExtra = "ChangeModelExtra"; //int uniqueId, string info
        public const string ChangeModelHidden = "ChangeModelHidden"; //Dictionary(uniqueId id, bool hidden)
        public const string ModelsActivation = "ModelsActivation"; //ListIntBinaryData
        public const string InactivityDisconnect = "InactivityDisconnect"; // empty
        public const string AlivePing = "AlivePing"; // empty (just for connection control and player response time)
        public const string Drawing = "Drawing"; // Lines
        public const string UpdateElements = "UpdateElements"; // (client -> server) ElementsPositionsListBinaryData
        public const string DiceRolls = "DiceRolls"; // (client -> server) DiceRollsList
        public const string GenericBroadcastExceptSender = "GenericBroadcastExceptSender"; // (GenericMessage) - just send the message back to everyone, except the sender. No other logic is done. Useful for actions that don't affect server state but need to be synced
        public const string Cursor = "Cursor";
    }

    public static class RoomDataTypes
    {
        public const string RoomType = "UB2_v10";
        public const string Name = "name";
        public const string Password = "password";
        public const string PlayersNames = "playersNames";
        public const string Date = "date";
        public const string RoomCreatedBy = "roomCreatedBy";
        public const string IsLobby = "isLobby";
        public const string InactivityCheckInterval = "inactivityCheckInterval";
    }
}
