/*
 * Connects the maps popup view to MapsService. Named actions forward to the service, and
 * SetObservables republishes the model on each change. A pagination observable bounded from 0 to
 * 999 mirrors the search page.
 */
using Framework.Mvvm;
using Game.Data;

namespace Game.Popups.Map
{
    public class MapsVM : ViewModelService<MapsModel, MapsService>
    {
        private Observable<PaginationModel> _searchPagination;

        public MapsVM()
        {
            // Pagination limits are fixed here; the current page is copied into it on each
            // refresh.
            AddObservable("_searchPagination", ref _searchPagination, new PaginationModel { Min = 0, Max = 999 });
        }

        protected override void LocateServiceModel()
        {
            // Starts the first maps request before handing on to the base locate step.
            S.LoadMaps();
            base.LocateServiceModel();
        }
        protected override void OnServiceInitialized()
        {
            SetAction("SetCategory", (Category category) => S.SetCategory(category));
            SetAction("ListAllUserMaps", (string username) => S.ListAllUserMaps(username));
            SetAction("DeleteLoadedMap", () => S.DeleteLoadedMap());
            SetAction("SaveLoadedMapName", (string mapName) => S.SaveLoadedMapName(mapName));
            SetAction("SetSearchFilter", (string searchFilter) => S.SetSearchFilter(searchFilter));
            SetAction("SetSearchPage", (int searchPage) => S.SetSearchPage(searchPage));
            SetAction("LoadMapOnTable", () => S.LoadMapOnTable());
            SetAction("SelectMap", (RawDBMatchDataModel map) => S.SelectMap(map));
        }
        protected override void SetObservables()
        {
            Set("Category", M?.Category);
            Set("LoadedMap", M?.LoadedMap);
            SetList("Maps", M?.Maps);
            Set("SearchFilter", M?.SearchFilter);
            Set("SearchPage", M?.SearchPage);   
            // Skipped while M is null; otherwise the pagination value follows SearchPage.
            if (M != null) _searchPagination.Value.SetValue(M.SearchPage);
            Set("Loading", M?.Loading);
            Set("IsLoadedMapPersonal", M?.IsLoadedMapPersonal);
            Set("Texture", M?.Texture);         
        }        
    }
}
