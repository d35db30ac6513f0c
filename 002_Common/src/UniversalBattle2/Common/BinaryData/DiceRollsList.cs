using System.Collections.Generic;

namespace Game.Common.BinaryData
{

    public class DiceRollsList
    {
        public List<DiceRollData> diceRolls;
    }

    public class DiceRollData
    {
        public int userId;
        public int faces;
        public List<int> results;
    }
}
