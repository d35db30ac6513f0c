/*
 * Analytics event domain categories, returned by IAnalyticsEvent.GetDomain.
 */
namespace Framework.Analytics.Events
{
    public enum Domain
    {
        GAME,
        DEVICE,
        POPUP,
        PURCHASE,
        ERROR
    }
}
