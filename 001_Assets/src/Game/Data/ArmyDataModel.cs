/*
 * Observable army record: id, name, owner, favourite flag, free value and its ModelDataModel
 * array.
 */
using Framework.Common.Mvvm;

namespace Game.Data
{
    public class ArmyDataModel : ObservableModel
    {
        public int id;
        public string name;
        public int user_id;
        public string username;
        public bool favourite;
        public int free;
        public ModelDataModel[] models;
    }
}
