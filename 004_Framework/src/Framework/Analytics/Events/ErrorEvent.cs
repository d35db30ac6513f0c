/*
 * Carries an error's severity and message under the ERROR domain with the fixed name "error"; the
 * GameAnalytics provider reads Severity and Message directly rather than through Params.
 */
namespace Framework.Analytics.Events
{
    public class ErrorEvent : BaseEvent
    {
        public ErrorSeverity Severity { get; }
        public string Message { get; }
        
        public ErrorEvent(ErrorSeverity errorSeverity, string message) : base(Domain.ERROR, "error")
        {
            Severity = errorSeverity;
            Message = message;
        }

        public enum ErrorSeverity
        {
            Debug = 0,
            Info = 1,
            Warning = 2,
            Error = 3,
            Critical = 4
        }
    }
}
