/*
 * Enum for progression status; it declares no members, so only its zero default exists.
 */
namespace Framework.Analytics.Events
{
    public enum ProgressionStatus
    {
    }
}
