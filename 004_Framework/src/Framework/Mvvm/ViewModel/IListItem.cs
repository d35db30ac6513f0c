/*
 * Marker interface with no members; implementing it demands nothing.
 */
namespace Framework.Mvvm
{
    public interface IListItem
    {
    }
}
