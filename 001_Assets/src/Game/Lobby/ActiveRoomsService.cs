using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Framework.Common;
using Framework.Common.Mvvm;
using Framework.Mvvm;
using Framework.Popups.Message;
using Game.Multiplayer;
using UnityEngine;
using Debug = UnityEngine.Debug;


namespace Game.Lobby
{
	public class ActiveRoomsService : ModelService<ActiveRoomsModel>
	{
		public void RefreshRooms()
		{
			Locator.Get<IMultiplayerServerService>().ListRooms("UB2_v10", OnListSuccessCallback, OnListErrorCallback);
		}

		void OnListSuccessCallback(PlayerIOClient.RoomInfo[] rooms)
		{
			List<PlayerIOClient.RoomInfo> roomsList = rooms.ToList();
			roomsList.Sort(RoomsSorter);
			Model.UnfilteredRooms = roomsList.ToArray();
			ApplyFilter();
		}

		int RoomsSorter(PlayerIOClient.RoomInfo x, PlayerIOClient.RoomInfo y)
		{
			if (x?.RoomData != null && x.RoomData.ContainsKey("date"))
			{
				if (y?.RoomData != null && y.RoomData.ContainsKey("date"))
				{
					string dateFormat = "MMMM dd, yyyy - H:mm:ss";
					var date1 = DateTime.ParseExact(x.RoomData["date"], dateFormat, CultureInfo.InvariantCulture);
					var date2 = DateTime.ParseExact(y.RoomData["date"], dateFormat, CultureInfo.InvariantCulture);
					return date2.CompareTo(date1);
				}
			}

			return (y?.RoomData != null && y.RoomData.ContainsKey("date") ? 1 : 0) - (x?.RoomData != null && x.RoomData.ContainsKey("date") ? 1 : 0);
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
				Model.Filter = Model.Filter ?? "";
				string auxFilter = Model.Filter.ToLowerInvariant().Trim();
				List<PlayerIOClient.RoomInfo> rooms = new List<PlayerIOClient.RoomInfo>();
				foreach (PlayerIOClient.RoomInfo room in Model.UnfilteredRooms)
				{
					if (room.Id != "LobbyUB2_v10")
					{
						if (room.RoomData.ContainsKey("playersNames") && room.RoomData["playersNames"] != null && room.RoomData["name"] != null)
						{
							if (room.RoomData["name"].ToLowerInvariant().Contains(auxFilter) || room.RoomData["playersNames"].ToLowerInvariant().Contains(auxFilter))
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
