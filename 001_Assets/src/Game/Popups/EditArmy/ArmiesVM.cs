/*
 * Binds the army popup to its view. The constructor registers two pagination observables, and
 * OnServiceInitialized maps named view actions to ArmiesService methods. SetObservables copies the
 * model's fields into named observables. One pagination follows the search page, and the other
 * follows the highlighted model's position among the loaded army's models.
 */
using System;
using Framework.Mvvm;
using Game.Data;


namespace Game.Popups.EditArmy
{
    public class ArmiesVM : ViewModelService<ArmiesModel, ArmiesService>
    {
        Observable<PaginationModel> _searchPagination;
        Observable<PaginationModel> _sortPagination;
        public ArmiesVM()
        {
            // Both start with a range of 0 to 999. The sort range is narrowed in SetObservables
            // once an army with models is loaded.
            AddObservable("_searchPagination", ref _searchPagination, new PaginationModel { Min = 0, Max = 999 });
            AddObservable("_sortPagination", ref _sortPagination, new PaginationModel { Min = 0, Max = 999 });
        }

        protected override void OnServiceInitialized()
        {
            // Each name is the string the view calls; the lambdas pass their argument through
            // unchanged.
            SetAction("LoadFirstArmy", () => S.LoadFirstArmy());
            SetAction<Category>("SetCategory", c => S.SetCategory(c));
            SetAction<string>("ListAllUserArmies", u => S.ListAllUserArmies(u));

            SetAction<ArmyDataModel>("StarArmy", a => S.StarArmy(a));
            SetAction<ArmyDataModel>("GetModels", a => S.GetModels(a));

            SetAction("AddNewArmy", () => S.AddNewArmy());
            SetAction("DeleteLoadedArmy", () => S.DeleteLoadedArmy());
            SetAction("CloneLoadedArmy", () => S.CloneLoadedArmy());

            SetAction<string>("SaveLoadedArmyName", armyName => S.SaveLoadedArmyName(armyName));

            SetAction<string>("SearchArmiesByUsername", username => S.SearchArmiesByUsername(username));
            SetAction<int>("SearchArmiesByArmyId", armyId => S.SearchArmiesByArmyId(armyId));
            SetAction<string>("SetSearchFilter", searchFilter => S.SetSearchFilter(searchFilter));
            SetAction<int>("SetSearchPage", searchPage => S.SetSearchPage(searchPage));

            SetAction<ModelDataModel>("HighlightModel", model => S.HighlightModel(model));
            SetAction<int>("SetHighlightedModelIndex", index => S.SetHighlightedModelIndex(index));
            SetAction("SaveHighlightedModelIndex", () => S.SaveHighlightedModelIndex());

            SetAction<ArmyDataModel>("SetDefaultArmy", army => S.SetDefaultArmy(army));

            SetAction<string>("SetFeaturedCategory", category => S.SetFeaturedCategory(category));
        }

        protected override void SetObservables()
        {
            Set("Category", M?.Category);
            Set("LoadedArmy", M?.LoadedArmy);
            Set("HighlightedModel", M?.HighlightedModel);

            SetList("Armies", M?.Armies);

            Set("SearchFilter", M?.SearchFilter);
            Set("SearchPage", M?.SearchPage);

            if (M != null)
            {
                // Keeps the page control in step with the model's search page.
                _searchPagination.Value.SetValue(M.SearchPage);

                if (M.LoadedArmy?.models != null)
                {
                    // Example: 5 models give a range of 0 to 4, matching the indexes
                    // SetHighlightedModelIndex accepts. With no highlighted model, Array.IndexOf
                    // returns -1.
                    _sortPagination.Value.Max = M.LoadedArmy.models.Length - 1;
                    _sortPagination.Value.SetValue(Array.IndexOf(M.LoadedArmy.models, M.HighlightedModel));
                }
            }

            Set("Loading", M?.Loading);
            Set("IsLoadedArmyPersonal", M?.IsLoadedArmyPersonal);
            Set("CanAddModel", M?.CanAddModel);

            Set("FeaturedCategory", M?.FeaturedCategory);
        }
    }
}
