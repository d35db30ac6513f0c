/*
 * Holds the unfiltered and filtered room lists and the filter text for the room browser.
 */
using Framework.Common.Mvvm;
using PlayerIOClient;


namespace Game.Lobby
{
	public class ActiveRoomsModel : ObservableModel
	{
		public RoomInfo[] Rooms { get; set; }
		public RoomInfo[] UnfilteredRooms { get; set; }
		public string Filter { get; set; }
		/// <summary>
		/// A null Rooms gives null == 0, so this stays false until a filter pass has run.
		/// </summary>
		public bool NoRoomsFound => Rooms?.Length == 0;
	}
}
