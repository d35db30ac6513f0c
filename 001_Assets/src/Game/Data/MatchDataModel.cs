/*
 * Serialized match: ground id and size plus the list of table elements.
 */
using System.Collections.Generic;

namespace Game.Data
{
    public class MatchDataModel
    {
        public int groundId;
        public int groundWidth;
        public int groundHeight;
        public List<ElementOnTableDataModel> elements;
    }
}
