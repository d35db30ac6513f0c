/*
 * Plain IDataService holding game data, user data and player basic data in settable properties.
 */
using Game.Common.Data;

namespace Game.Data
{
    public class DataService : IDataService
    {
        public GameDataModel GameData { get; set; }
        public UserDataModel UserData { get; set; }
        public PlayerBasicData PlayerBasicData { get; set; }
    }
}
