/*
 * Value type holding a 2D point with float coordinates, with readable ToString output.
 */
namespace Common.Data
{
    public struct Position
    {
        public float x;
        public float y;

        public Position(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString()
        {
            return $"Position x:{this.x}, y:{this.y}";
        }
    }
}
