/*
 * Five map list categories, separate from the other Category enums shown here.
 */
namespace Game.Popups.Map
{
    public enum Category
    {
        Basic,
        Mine,
        Favourite,
        Search,
        Mostused
    }
}
