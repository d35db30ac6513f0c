/*
 * Exposes GoToTable and fires GoToLobbyTrigger when the model's latest change is named
 * GO_TO_TABLE, as happens after a room join.
 */
using Framework.Mvvm;


namespace Game.Lobby
{
	public class LobbyVM : ViewModelService<LobbyModel, LobbyService>
	{
		protected override void OnServiceInitialized()
		{
			SetAction("GoToTable", () => S.GoToTable());
		}

		protected override void SetObservables()
		{
			SetTrigger("GoToLobbyTrigger", M?.GetChangedName() == LobbyService.GO_TO_TABLE);
		}
	}
}
