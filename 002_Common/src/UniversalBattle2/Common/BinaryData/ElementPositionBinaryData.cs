namespace Game.Common.BinaryData
{
    public class ElementPositionBinaryData
    {
        public int uniqueId;
        public float x;
        public float y;
        public float rotation;
    }
}
