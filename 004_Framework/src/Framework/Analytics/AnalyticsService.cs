/*
 * Forwards every analytics call to each registered provider in the order they were added, then
 * writes a summary to the Unity console. Providers are added through the chainable AddProvider,
 * and Initialize is passed on to them in the same order. With no providers, every method does
 * nothing, including purchase-parameter registration. Purchase parameters registered between
 * purchases are merged into the next PurchaseEvent and then cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework.Analytics.Events;

namespace Framework.Analytics
{
	public class AnalyticsService : IAnalyticsService
	{
		private List<IAnalyticsProvider> _providers = new List<IAnalyticsProvider>();
		private Dictionary<string, string> _purchaseParams = new Dictionary<string, string>();



		public IAnalyticsService AddProvider(IAnalyticsProvider provider)
		{
			_providers.Add(provider);
			return this;
		}

		public void Initialize()
		{
			if (_providers.Count > 0)
			{
				foreach (var provider in _providers)
					provider.Initialize();
			}
		}

		public void LogEvent(IAnalyticsEvent e)
		{
			if (_providers.Count > 0)
			{
				foreach (var provider in _providers)
					provider.LogEvent(e);

				Debug.Log("[Analytics] Event: " + e.GetName() + ", KeyMetrics: " + e.GetKeyMetric());
			}
		}

		public void LogProgression(ProgressionEvent e)
		{
			if (_providers.Count > 0)
			{
				foreach (var provider in _providers)
					provider.LogProgression(e);

				Debug.Log("[Analytics] Progression: " + e.Status.ToString() + ", Name: " + e.GetName());
			}
		}

		public void LogPurchase(PurchaseEvent e)
		{
			if (_providers.Count > 0)
			{
				if (_purchaseParams.Count > 0)
				{
					foreach (var pair in _purchaseParams)
						e.AddParam(pair.Key, pair.Value);
				}

				foreach (var provider in _providers)
					provider.LogPurchase(e);

				Debug.Log("[Analytics] Purchase: " + e.ProductId + ", amount: " + e.PriceLocalized);

				// Clearing here means registered parameters apply to exactly one purchase, and the
				// next registration starts from empty.
				_purchaseParams.Clear();
			}
		}

		public void LogError(ErrorEvent e)
		{
			if (_providers.Count > 0)
			{
				foreach (var provider in _providers)
					provider.LogError(e);

				Debug.Log("[Analytics] Error: " + e.Message + ", " + e.Severity);
			}
		}

		public void RegisterPurchaseParams(bool isOrigin, Dictionary<string, string> parameters)
		{
			if (_providers.Count > 0)
			{
				// An origin registration stores the caller's dictionary instance itself, replacing
				// whatever was stored. Otherwise keys are merged and incoming values overwrite
				// existing ones. For example, stored {a:1} merged with {a:2,b:3} gives {a:2,b:3}.
				if (isOrigin)
					_purchaseParams = parameters;
				else
				{
					foreach (var pair in parameters)
						_purchaseParams[pair.Key] = pair.Value;
				}
			}
		}
	}
}
