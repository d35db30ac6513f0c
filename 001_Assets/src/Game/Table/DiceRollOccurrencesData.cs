/*
 * Serialized dice summary: face count, dice amount and occurrence list.
 */
using System.Collections.Generic;

namespace Game.Table
{
    public class DiceRollOccurrencesData
    {
        public int faces;
        public int amount;
        public List<int> occurrences;
    }
}
