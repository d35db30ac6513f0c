/*
 * Pivot choice with explicit values: Left −1, Center 0 and Right 1.
 */
namespace Game.Table
{
    public enum WheelingRotationPivot
    {
        Center = 0,
        Left = -1,
        Right = 1
    }
}
