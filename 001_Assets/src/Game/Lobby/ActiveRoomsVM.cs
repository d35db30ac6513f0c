/*
 * Binds the active rooms model to the view and exposes the RefreshRooms and ApplyFilter actions.
 */
using Framework.Common.Mvvm;
using Framework.Mvvm;


namespace Game.Lobby
{
	public class ActiveRoomsVM : ViewModelService<ActiveRoomsModel, ActiveRoomsService>
	{
		protected override void OnServiceInitialized()
		{
			SetAction("RefreshRooms", () => S.RefreshRooms());
			SetAction("ApplyFilter", ApplyFilter);
		}

		protected override void SetObservables()
		{
			SetList("Rooms", M?.Rooms);
			SetList("UnfilteredRooms", M?.UnfilteredRooms);
			Set("Filter", M?.Filter);
			Set("NoRoomsFound", M?.NoRoomsFound);
		}

		void ApplyFilter()
		{
			// Copies the bound filter text into the model before filtering, because the service
			// reads Model.Filter.
			M.Filter = Get<string>("Filter");
			S.ApplyFilter();
		}
	}
}
