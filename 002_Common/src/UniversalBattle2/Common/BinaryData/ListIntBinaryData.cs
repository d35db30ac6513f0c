using System.Collections.Generic;

namespace Game.Common.BinaryData
{
    public class ListIntBinaryData
    {
        public List<int> ints;
    }
}
