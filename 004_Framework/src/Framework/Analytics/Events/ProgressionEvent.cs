/*
 * Describes a progression step as a status plus world and level numbers, in the GAME domain under
 * the name "progression"; providers format these three fields themselves.
 */
namespace Framework.Analytics.Events
{
    public class ProgressionEvent : BaseEvent
    {
        public int WorldId { get; }
        public int LevelId { get; }
        public ProgressionStatus Status { get; }

        public ProgressionEvent(ProgressionStatus status, int worldId, int levelId) : base(Domain.GAME, "progression")
        {
            Status = status;
            WorldId = worldId;
            LevelId = levelId;
        }
    }
}
