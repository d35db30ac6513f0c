/*
 * Contract for one analytics backend: initialization plus logging of generic, progression,
 * purchase and error events.
 */
using Framework.Analytics.Events;

namespace Framework.Analytics
{
    public interface IAnalyticsProvider
    {
        void Initialize();
        void LogEvent(IAnalyticsEvent e);
        void LogProgression(ProgressionEvent e);
        void LogPurchase(PurchaseEvent e);
        void LogError(ErrorEvent e);
    }
}
