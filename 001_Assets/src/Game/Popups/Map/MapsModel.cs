/*
 * Maps popup state: category, fetched map list, selected map with its preview texture and
 * ownership flag, search text and page, and a loading flag.
 */
using Framework.Common.Mvvm;
using Game.Data;
using UnityEngine;

namespace Game.Popups.Map
{
    public class MapsModel : ObservableModel
    {
        public Category Category { get; set; }
        public RawDBMatchDataModel[] Maps { get; set; }
        public RawDBMatchDataModel LoadedMap { get; set; }
        public Texture2D Texture { get; set; }
        public bool IsLoadedMapPersonal { get; set; }
        public string SearchFilter { get; set; }
        public int SearchPage { get; set; }        
        public bool Loading { get; set; }        
    }
}
