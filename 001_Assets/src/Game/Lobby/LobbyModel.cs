/*
 * Carries no data; LobbyService uses it only to raise named changes.
 */
using Framework.Common.Mvvm;


namespace Game.Lobby
{
	public class LobbyModel : ObservableModel
	{
	}
}
