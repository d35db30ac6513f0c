/*
 * Value type for a line segment between two Positions, with its length and direction.
 */
using System;

namespace Common.Data
{
    public struct Segment
    {
        public Position p1;
        public Position p2;

        public Segment(Position p1, Position p2)
        {
            this.p1 = p1;
            this.p2 = p2;
        }

        public override string ToString()
        {
            return $"Segment p1:[{this.p1}], p2:[{this.p2}]";
        }

        /// <summary>
        /// Euclidean length. For example, (0,0) to (3,4) gives 5.
        /// </summary>
        public float Distance()
        {
            return MathF.Sqrt(MathF.Pow(this.p2.x - this.p1.x, 2) + MathF.Pow(this.p2.y - this.p1.y, 2));
        }

        /// <summary>
        /// Direction from p1 toward p2, in radians in the range −π to π. A zero-length segment
        /// gives 0.
        /// </summary>
        public float Angle()
        {
            var deltaX = this.p2.x - this.p1.x;
            var deltaY = this.p2.y - this.p1.y;
            return MathF.Atan2(deltaY, deltaX);
        }
    }
}
