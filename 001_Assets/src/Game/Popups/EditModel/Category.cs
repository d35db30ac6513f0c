/*
 * Seven model categories, a separate type from the chat Category enum.
 */
namespace Game.Popups.EditModel
{
    public enum Category
    {
        Warriors,
        Animals,
        Monsters,
        Weapons,
        Siege,
        Scenics,
        Various
    }
}
