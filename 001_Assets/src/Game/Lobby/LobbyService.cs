/*
 * Raises a GO_TO_TABLE change on the lobby model, which LobbyVM turns into a trigger.
 */
using Framework.Mvvm;


namespace Game.Lobby
{
	public class LobbyService : ModelService<LobbyModel>
	{
		public static string GO_TO_TABLE = "GO_TO_TABLE";

		public void GoToTable()
		{
			Model.RaiseChange(GO_TO_TABLE);
		}
	}
}
