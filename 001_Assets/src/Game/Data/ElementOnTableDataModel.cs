/*
 * Serialized record of one table element, an entry of MatchDataModel.elements, made of integer,
 * float and string fields with no behaviour.
 */
namespace Game.Data
{
    public class ElementOnTableDataModel
    {
        public int id;
        public int t;
        public int userId;
        public float x;
        public float y;
        public float r;
        public string name;
        public string info;
        public string extra;
        public int hidden;
        public int activated;
        public int w;
        public int cId;
        public int cW;
        public int cH;
        public int cC;
        public int cR;
        public float cFS;
    }
}
