/*
 * Contract for a command that can both be applied and reversed.
 */
namespace Framework.Common.Commands
{
    public interface ICommand
    {
        void Execute();

        void Undo();
    }
}
