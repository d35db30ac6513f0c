/*
 * Contract exposing an integer group identifier for commands or related objects.
 */
namespace Framework.Common.Commands
{
    public interface ICommandGroup
    {
        int GroupId { get; }
    }
}
