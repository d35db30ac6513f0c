/*
 * Contract fetched through Locator that exposes game config, the signed-in user's data and that
 * user's in-room player record, which ChatService replaces on join.
 */
using Framework.Common;
using Framework.Data;
using Framework.Utils;
using Game.Common.Data;
using Game.Languages;
using Game.Multiplayer;
using Game.Popups.Map;
using PlayerIOClient;
using UnityEngine;

namespace Game.Data
{
    public interface IDataService
    {
        GameDataModel GameData { get; set; }
        UserDataModel UserData { get; set; }
        PlayerBasicData PlayerBasicData { get; set; }
    }
}
