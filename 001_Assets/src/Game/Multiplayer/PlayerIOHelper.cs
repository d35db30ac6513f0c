/*
 * Static entry points for multiplayer. They build the room and join dictionaries from the current
 * user data and wrap the server service's callbacks in an AsyncSuccessCallback registered with the
 * loading spinner. Whichever IMultiplayerServerService the Locator holds, real or mock, does the
 * work.
 */
using System;
using System.Collections.Generic;
using Framework.Assets;
using Framework.Common;
using Framework.Data;
using Game.Data;
using UnityEngine;

namespace Game.Multiplayer
{
    public static class PlayerIOHelper
    {
        public static string PlayerioGameId = "YOUR_PLAYERIO_GAME_ID";

        /// <summary>
        /// isLobby is sent as "1" or "0", and the mock service treats only "1" as true. The creator
        /// is always the current user.
        /// </summary>
        public static Dictionary<string, string> GetRoomData(string name, string password, bool isLobby)
        {
            var dataService = Locator.Get<IDataService>();
            return new Dictionary<string, string>
            {
                { "name", name },
                { "password", password },
                { "roomCreatedBy", dataService.UserData.username},
                { "isLobby", isLobby ? "1" : "0"},
                { "inactivityCheckInterval", "90000"}
            };
        }

        public static Dictionary<string, string> GetJoinData()
        {
            var dataService = Locator.Get<IDataService>();
            return new Dictionary<string, string>
            {
                { "userId", dataService.UserData.id.ToString() },
                { "username", dataService.UserData.username },
                { "rank", dataService.UserData.rank.ToString() }
            };
        }

        /// <summary>
        /// The caller's callback runs at most once. A reply that arrives after the returned object
        /// was disposed is dropped, and the object is disposed after forwarding, so a second reply
        /// is ignored too.
        /// </summary>
        public static AsyncSuccessCallback Authenticate(Action<bool> callback)
        {
            AsyncSuccessCallback result = new AsyncSuccessCallback(callback);
            Locator.Get<LoadingSpinnerService>().Add(result);

            Locator.Get<IMultiplayerServerService>().Authenticate(PlayerioGameId, successAuth =>
            {
                if (!result.IsDisposed)
                {
                    if (successAuth)
                    {
                        result.Success(true);
                    }
                    else
                    {
                        result.Success(false);
                    }
                    result.Dispose();
                }
            });

            return result;
        }

        public static AsyncSuccessCallback JoinRoom(string roomId, string roomName, string password, Action<bool> callback, bool isLobby = false)
        {
            Debug.Log("JoinRoom: " + roomId);
            var result = new AsyncSuccessCallback(callback);
            Locator.Get<LoadingSpinnerService>().Add(result);
            // The room type is fixed. roomName and password go into the room data, while roomId
            // alone identifies the room.
            Locator.Get<IMultiplayerServerService>().JoinRoom(roomId, "UB2_v10",
                GetRoomData(roomName, password, isLobby), GetJoinData(), successJoinRoom =>
                {
                    if (!result.IsDisposed)
                    {
                        if (successJoinRoom)
                        {
                            result.Success(true);
                        }
                        else
                        {
                            result.Success(false);
                        }

                        result.Dispose();
                    }
                });
            return result;
        }

    }
}
