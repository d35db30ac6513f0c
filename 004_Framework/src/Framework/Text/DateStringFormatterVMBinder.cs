/*
 * Turns a date string from the observed string into display text held in _string. The input is
 * parsed with _dateFormatOrigin under the invariant culture. With _isRelativeDate it becomes a
 * translated relative-past phrase. Otherwise it is written back with _dateFormatResult in the
 * current culture.
 */
using System;
using System.Globalization;
using Framework.Attributes;
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Text
{
	public class DateStringFormatterVMBinder : ObservableBehaviour
	{
		[Observes(typeof(string))]
		[SerializeField]
		private Observer _observer;
		
		[SerializeField]
		private string _dateFormatOrigin;

		[SerializeField]
		private bool _isRelativeDate;

		[SerializeField]
		[ConditionalField("_isRelativeDate", true)]
		private string _dateFormatResult;

		private Observable<string> _string;

		protected DateStringFormatterVMBinder()
		{
			AddObservable("_string", ref _string);
		}

		private void Start()
		{
			if (_observer != null && _observer.IsSet())
			{
				_observer.AddListener<string>(BindText);
			}
		}

		private void BindText(string s)
		{
			// Empty input or a missing format leaves _string unchanged. The result format is only
			// needed when the date is not relative.
			if (string.IsNullOrEmpty(s) || string.IsNullOrEmpty(_dateFormatOrigin) || (!_isRelativeDate && string.IsNullOrEmpty(_dateFormatResult)))
			{
				return;
			}

			if (_isRelativeDate)
			{
				// Input that fails to parse is skipped here without a change.
				if (!DateTime.TryParseExact(s, _dateFormatOrigin, CultureInfo.InvariantCulture, DateTimeStyles.None, out var valueTime))
				{
					return;
				}
				var calculatedDate = valueTime.RelativePast();
				_string.Value = calculatedDate.Translate();
			}
			else
			{
				// ParseExact throws FormatException when the input does not match
				// _dateFormatOrigin.
				var date = DateTime.ParseExact(s, _dateFormatOrigin, CultureInfo.InvariantCulture);
				_string.Value = date.ToString(_dateFormatResult);
			}
		}

		private void OnDestroy()
		{
			_observer.SafeDispose();
		}
	}
}
