/*
 * Abstract base for the queued actions that ActionsListService runs and then discards.
 */
namespace Framework.Common.Actions
{
    public abstract class BaseAction
    {
        public abstract void Execute();
    }
}
