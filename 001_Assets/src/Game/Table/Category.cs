/*
 * Eight table item categories, separate from the other Category enums shown here.
 */
namespace Game.Table
{
    public enum Category
    {
        Walls,
        Hills,
        Plants,
        Relics,
        Water,
        Rocks,
        Various,
        Buildings,
    }
}
