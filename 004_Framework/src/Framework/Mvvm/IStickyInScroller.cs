namespace Framework.Mvvm
{
    /// <summary>
    /// Marker interface with no members; only a type implementing it carries meaning.
    /// </summary>
    public interface IStickyInScroller
    {
    }
}
