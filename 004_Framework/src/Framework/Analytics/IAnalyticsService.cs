/*
 * Analytics entry point: providers are registered with AddProvider, whose IAnalyticsService return
 * allows chained calls; events, purchases, errors and purchase parameters are then logged.
 */
using System.Collections.Generic;
using Framework.Analytics.Events;

namespace Framework.Analytics
{
	public interface IAnalyticsService
	{
		IAnalyticsService AddProvider(IAnalyticsProvider provider);
		void Initialize();
		void LogEvent(IAnalyticsEvent e);
		void LogPurchase(PurchaseEvent e);
		void LogError(ErrorEvent e);
		void RegisterPurchaseParams(bool isOrigin, Dictionary<string, string> parameters);
	}
}
