/*
 * Shows one room entry in the lobby list and joins that room. Each model change copies the id,
 * name, date, formatted player names and password from the room data. Join either connects at once
 * or opens a password popup. A successful join tells LobbyService to go to the table.
 */
using System;
using Framework.Assets;
using Framework.Common;
using Framework.Mvvm;
using Framework.Popups;
using Game.Common.Multiplayer;
using Game.Multiplayer;
using Game.Popups;


namespace Game.Lobby
{
	public class MatchContainer : ViewModel<PlayerIOClient.RoomInfo>
	{
		[UnityEngine.SerializeField] AssetSource _passwordPopup;

		Observable<string> _name;
		Observable<string> _date;
		Observable<string> _playersNames;
		Observable<bool> _hasPassword;
		ObservableAction _join;

		string _roomId;
		string _password;

		public MatchContainer()
		{
			AddObservable("_name", ref _name);
			AddObservable("_date", ref _date);
			AddObservable("_playersNames", ref _playersNames);
			AddObservable("_hasPassword", ref _hasPassword);
			AddObservable("_join", ref _join).Value = Join;
		}

		protected override void OnModelChange()
		{
			_roomId = M.Id;
			
			_name.Value = M.RoomData[RoomDataTypes.Name];
			_date.Value = M.RoomData[RoomDataTypes.Date];
			_playersNames.Value = ParsePlayersNames(M.RoomData[RoomDataTypes.PlayersNames]);
			_password = M.RoomData[RoomDataTypes.Password];
			_hasPassword.Value = !string.IsNullOrEmpty(_password);
		}

		/// <summary>
		/// Names containing '!' sort ahead of the rest. After '!' and the $0 to $3 markers are
		/// stripped, marked names get a sprite and yellow colour, and lines join with newlines. For
		/// example, "a,!b" gives the marked b line first, then a. Array.Sort is not stable, so
		/// order within each group can change.
		/// </summary>
		string ParsePlayersNames(string playersNames)
		{
			string[] parts = playersNames.Split(',');
			Array.Sort(parts, (x, y) =>
			{
				if (x.Contains("!"))
				{
					if (!y.Contains("!"))
					{
						return -1;
					}
				}
				else
				{
					if (y.Contains("!"))
					{
						return 1;
					}
				}

				return 0;
			});

			string text = "";
			foreach (string part in parts)
			{
				string name = part.Replace("!", "").Replace("$0", "").Replace("$1", "").Replace("$2", "").Replace("$3", "");
				if (!string.IsNullOrEmpty(text))
				{
					text += "\n";
				}

				if (part.Contains("!"))
				{
					text += "<sprite index=0>";
					text += $"<color=yellow>{name}</color>";
				}
				else
				{
					text += $"{name}";
				}
			}

			return text;
		}

		void Join()
		{
			// Only an exact empty string skips the popup.
			if (_password == "")
			{
				Connect();
			}
			else
			{
				Locator.Get<IPopupsStackService>().AddPopup(_passwordPopup, new MatchPasswordModel {RoomId = _roomId, RoomName = _name.Value, Password = _password});
			}
		}

		void Connect()
		{
			PlayerIOHelper.JoinRoom(_roomId, _name.Value, _password, OnJoined);
		}

		void OnJoined(bool success)
		{
			if (success)
			{
				Locator.Get<LobbyService>().GoToTable();
			}
		}
	}
}
