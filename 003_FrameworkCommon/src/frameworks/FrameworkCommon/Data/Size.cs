/*
 * Value type holding a float width and height, with readable ToString output.
 */
namespace Common.Data
{
    public struct Size
    {
        public float width;
        public float height;

        public Size(float width, float height)
        {
            this.width = width;
            this.height = height;
        }

        public override string ToString()
        {
            return $"Size width:{this.width}, height:{this.height}";
        }
    }
}
