/*
 * Holds the state of the army popup: which category of armies is listed, the buttons shown for it,
 * the army whose models are loaded, and the search and loading flags. ArmyButton is one list
 * entry, either an army or a featured-group header. ArmyButtonVM exposes that entry's fields to
 * the view by name.
 */
using System.Collections.Generic;
using Framework.Common.Mvvm;
using Game.Data;

namespace Game.Popups.EditArmy
{
    public class ArmiesModel : ObservableModel
    {
        public Category Category { get; set; }
        public List<ArmyButton> Armies { get; set; }
        /// <summary>
        /// Full featured list from the last featured load, sorted by name. Armies is rebuilt from
        /// it when FeaturedCategory changes.
        /// </summary>
        public ArmyDataModel[] AllFeaturedArmies { get; set; }
        public ArmyDataModel LoadedArmy { get; set; }
        public ModelDataModel HighlightedModel { get; set; }
        public bool IsLoadedArmyPersonal { get; set; }
        public bool CanAddModel { get; set; }

        public string SearchFilter { get; set; }
        public int SearchPage { get; set; }

        public bool Loading { get; set; }
        public string FeaturedCategory { get; set; }
    }

    public class ArmyButton : ObservableModel, ITemplatized<ArmyButton.Templates>
    {
        public string Name;
        public ArmyDataModel Army;
        public Templates Template { get; set; }

        public int GetTemplateId()
        {
            return (int)Template;
        }

        public enum Templates
        {
            Army,
            Category
        }
    }

    public class ArmyButtonVM : Framework.Mvvm.ViewModel<ArmyButton>
    {
        protected override void SetObservables()
        {
            Set("Name", M?.Name);
            Set("Army", M?.Army);
            Set("Template", M?.Template);
        }
    }


    public enum Category
    {
        Featured,
        Mine,
        Favourite,
        Shared,
        Search
    }
}
