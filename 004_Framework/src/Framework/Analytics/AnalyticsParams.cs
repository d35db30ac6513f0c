/*
 * Turns configured key/value pairs into string parameters and registers them as purchase
 * parameters with the analytics service when a binder state applies. Each param gives either its
 * fixed Value or, with UseObserverValue, the observed value. The binder collects the params into a
 * dictionary and passes it on with IsOrigin.
 */
using System;
using System.Linq;
using UnityEngine;
using Framework.Mvvm;
using System.Collections.Generic;
using Framework.Extensions;

namespace Framework.Analytics
{
	[Serializable]
	public class AnalyticsParam
	{
		[StatesBinderBase.Required]
		public string Key;
		public bool UseObserverValue;
		[Observes(typeof(int), typeof(string))]
		public Observer Observer;
		[StatesBinderBase.Required]
		public string Value;

		public string GetStringValue()
		{
			if (UseObserverValue)
			{
				// The observer may hold only int or string, so any value that is not an int is
				// read as a string.
				if (Observer.GetValueType() == typeof(int))
					return Observer.GetValue<int>().ToString();
				return Observer.GetValue<string>();
			}
			return Value;
		}
	}

	public class AnalyticsPurchaseParamsStatesBinder : StatesBinder<AnalyticsPurchaseParamsStatesBinder.Properties>
	{
		[Serializable]
		public class Properties : PropertiesBase
		{
			[Required]
			[SerializeField]
			public bool IsOrigin;
			[Required]
			[SerializeField]
			public AnalyticsParam[] Params;
		}

		protected override void OnProperties(Properties properties)
		{
			// ToDictionary throws if two params share a Key, so keys must be unique within one
			// state.
			Dictionary<string, string> parameters = properties.Params.ToDictionary(p => p.Key, p => p.GetStringValue());
			Framework.Common.Locator.Get<IAnalyticsService>().RegisterPurchaseParams(properties.IsOrigin, parameters);
		}
	}
}
