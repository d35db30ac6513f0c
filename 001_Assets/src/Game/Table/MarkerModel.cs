/*
 * Element position data plus a movable marker point and a nested element-position list.
 */
using Game.Common.BinaryData;

namespace Game.Table
{
    public class MarkerModel : ElementPositionBinaryData
    {
        public float MarkerX { get; set; }
        public float MarkerY { get; set; }
        public ElementsPositionsListBinaryData ElementsPositionsList { get; set; }
    }
}
