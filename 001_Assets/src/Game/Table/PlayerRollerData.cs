/*
 * Serialized roller entry: username and a dictionary of DiceRollOccurrencesData keyed by integer.
 */
using System.Collections.Generic;

namespace Game.Table
{
    public class PlayerRollerData
    {
        public string username;
        public Dictionary<int, DiceRollOccurrencesData> diceRollOccurrences;
    }
}
