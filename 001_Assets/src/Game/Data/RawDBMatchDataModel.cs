/*
 * Serialized match row holding owner, name, ground id and a code string.
 */
namespace Game.Data
{
    public class RawDBMatchDataModel
    {
        public int id;
        public int user_id;
        public string name;
        public int ground_id;
        public string code;
    }
}
