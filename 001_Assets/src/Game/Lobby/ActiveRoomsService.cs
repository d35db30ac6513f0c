/*
 * Fetches the room list from the multiplayer server, sorts it newest first, and keeps both the
 * sorted full list and a filtered copy in the model. ApplyFilter rebuilds Rooms from
 * UnfilteredRooms using the lower-case filter text and raises a model change. A listing error is
 * logged and shown as a localized prompt.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Framework.Common;
using Framework.Common.Mvvm;
using Framework.Mvvm;
using Framework.Popups.Message;
using Game.Common.Multiplayer;
using Game.Multiplayer;
using UnityEngine;
using Debug = UnityEngine.Debug;


namespace Game.Lobby
{
	public class ActiveRoomsService : ModelService<ActiveRoomsModel>
	{
		public void RefreshRooms()
		{
			Locator.Get<IMultiplayerServerService>().ListRooms(RoomDataTypes.RoomType, OnListSuccessCallback, OnListErrorCallback);
		}

		void OnListSuccessCallback(PlayerIOClient.RoomInfo[] rooms)
		{
			List<PlayerIOClient.RoomInfo> roomsList = rooms.ToList();
			// The sorted order is stored in UnfilteredRooms, so each later filter pass keeps it.
			roomsList.Sort(RoomsSorter);
			Model.UnfilteredRooms = roomsList.ToArray();
			ApplyFilter();
		}

		/// <summary>
		/// Rooms with a Date entry sort newest first and ahead of undated ones. Two dated rooms
		/// compare date2 against date1, so the later room gets a negative result and comes first.
		/// If only x is dated, the last line gives 0 - 1 = -1; if only y is dated, it gives 1 - 0 =
		/// 1. Two undated rooms give 0.
		/// </summary>
		int RoomsSorter(PlayerIOClient.RoomInfo x, PlayerIOClient.RoomInfo y)
		{
			if (x?.RoomData != null && x.RoomData.ContainsKey(RoomDataTypes.Date))
			{
				if (y?.RoomData != null && y.RoomData.ContainsKey(RoomDataTypes.Date))
				{
					string dateFormat = "MMMM dd, yyyy - H:mm:ss";
					var date1 = DateTime.ParseExact(x.RoomData[RoomDataTypes.Date], dateFormat, CultureInfo.InvariantCulture);
					var date2 = DateTime.ParseExact(y.RoomData[RoomDataTypes.Date], dateFormat, CultureInfo.InvariantCulture);
					return date2.CompareTo(date1);
				}
			}

			return (y?.RoomData != null && y.RoomData.ContainsKey(RoomDataTypes.Date) ? 1 : 0) - (x?.RoomData != null && x.RoomData.ContainsKey(RoomDataTypes.Date) ? 1 : 0);
		}

		void OnListErrorCallback(PlayerIOClient.PlayerIOError error)
		{
			Debug.LogError(error.Message);
			Locator.Get<MessagePromptDeliveryService>().Deliver(Languages.Words.unexpectedServerError.Localize());
		}

		public void ApplyFilter()
		{
			if (Model.UnfilteredRooms != null)
			{
				// A null filter becomes empty, and an empty filter matches every room that has
				// both a name and player names.
				Model.Filter = Model.Filter ?? "";
				string filter = Model.Filter.ToLowerInvariant().Trim();
				List<PlayerIOClient.RoomInfo> rooms = new List<PlayerIOClient.RoomInfo>();
				foreach (PlayerIOClient.RoomInfo room in Model.UnfilteredRooms)
				{
					// The room with this fixed Id is never listed.
					if (room.Id != "LobbyUB2_v10")
					{
						if (room.RoomData.ContainsKey(RoomDataTypes.PlayersNames) && room.RoomData[RoomDataTypes.PlayersNames] != null && room.RoomData[RoomDataTypes.Name] != null)
						{
							if (room.RoomData[RoomDataTypes.Name].ToLowerInvariant().Contains(filter) || room.RoomData[RoomDataTypes.PlayersNames].ToLowerInvariant().Contains(filter))
							{
								rooms.Add(room);
							}
						}
					}
				}

				Model.Rooms = rooms.ToArray();
			}

			Model.RaiseChange();
		}
	}
}
