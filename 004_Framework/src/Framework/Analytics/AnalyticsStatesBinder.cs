/*
 * Builds and logs one analytics event each time a binder state applies. The BaseEvent is made from
 * Domain and EventName, gets any params as strings and may get a key metric read from an observer.
 * It is then sent to the IAnalyticsService found through Locator.
 */
using System;
using UnityEngine;
using Framework.Mvvm;
using Framework.Analytics.Events;
using Framework.Common;

namespace Framework.Analytics
{
	public class AnalyticsStatesBinder : StatesBinder<AnalyticsStatesBinder.Properties>
	{
		[Serializable]
		public class Properties : PropertiesBase
		{
			[SerializeField]
			[Required]
			public Domain Domain;
			[SerializeField]
			[Required]
			public string EventName;
			[SerializeField]
			public AnalyticsParam[] Params;
			[Observes(typeof(int), typeof(float))]
			[SerializeField]
			public Observer KeyMetric;
		}

		protected override void OnProperties(Properties properties)
		{
			BaseEvent e = new BaseEvent(properties.Domain, properties.EventName);

			if (properties.Params != null)
			{
				foreach (var param in properties.Params)
					e.AddParam(param.Key, param.GetStringValue());
			}

			var keyMetric = properties.KeyMetric;
			if (keyMetric != null)
			{
				// The metric is named after the observed property. Any value that is not an int is
				// read as a float, matching the two types the observer allows.
				if (keyMetric.GetValueType() == typeof(int))
					e.SetKeyMetric(keyMetric.ObservableName, keyMetric.GetValue<int>());
				else
					e.SetKeyMetric(keyMetric.ObservableName, keyMetric.GetValue<float>());
			}

			Locator.Get<IAnalyticsService>().LogEvent(e);
		}
	}
}
