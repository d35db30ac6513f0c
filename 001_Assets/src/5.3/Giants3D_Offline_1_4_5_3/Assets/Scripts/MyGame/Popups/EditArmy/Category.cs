namespace Game.Popups.EditArmy
{
    public enum Category
    {
        Featured,
        Mine,
        Favourite,
        Search
    }
}
