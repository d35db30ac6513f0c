using System.Collections.Generic;

namespace Game.Common.BinaryData
{
    public class ElementsListBinaryData
    {
        public List<ElementBinaryData> elements;
    }

    public class ElementsPositionsListBinaryData
    {
        public List<ElementPositionBinaryData> elements;
    }
}
