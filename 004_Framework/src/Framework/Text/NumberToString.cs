using System;
using System.Globalization;

namespace Framework.Text
{
	/// <summary>
	/// Formats a double by a chosen Format using the current culture's separators. The format can
	/// be grouped digits, up to one or two decimals, or a K/M abbreviation.
	/// </summary>
	public static class NumberToString
	{
		//{0:N0} = 245,321
		private const string N0 = "N0";
		//{0:0.#} = 4.2, 4.0
		private const string ONE_FLOATING_DIGIT = "0.#";
		//{0:0.##} = 4.25, 4.38
		private const string TWO_FLOATING_DIGIT = "0.##";

		public enum Format
		{
			None,
			CommaSeparated,
			Abbreviated,
			OneFloatingDigit,
			TwoFloatingDigits
		}

		public static string Parse(double n, Format format)
		{
			string retval;
			switch (format)
			{
				case Format.CommaSeparated:
					retval = n.ToString(N0, CultureInfo.CurrentCulture);
					break;
				case Format.Abbreviated:
					retval = AbbreviatedNumber(n);
					break;
				case Format.OneFloatingDigit:
					retval = n.ToString(ONE_FLOATING_DIGIT, CultureInfo.CurrentCulture);
					break;
				case Format.TwoFloatingDigits:
					retval = n.ToString(TWO_FLOATING_DIGIT, CultureInfo.CurrentCulture);
					break;
				default:
					// None, or any value not listed, uses the plain culture-specific ToString.
					retval = n.ToString(CultureInfo.CurrentCulture);
					break;
			}

			return retval;
		}

		/// <summary>
		/// Examples: 2,500,000 gives "2.5M". 999,999 is floored to "999K". 1,240 gives "1.2K".
		/// Numbers under 1,000, including all negatives, are written out plainly, so -5000 gives
		/// "-5000".
		/// </summary>
		public static string AbbreviatedNumber(double n)
		{
			if (n >= 1000000)
				return (n / 1000000).ToString("0.#M", CultureInfo.CurrentCulture);
			// From 100,000 the value is floored with no decimal, so 150,900 gives "150K" rather
			// than "150.9K".
			if (n >= 100000)
				return Math.Floor(n / 1000).ToString(CultureInfo.CurrentCulture) + "K";
			if (n >= 1000)
				return (n / 1000).ToString("0.#K", CultureInfo.CurrentCulture);
			return n.ToString(CultureInfo.CurrentCulture);
		}
	}
}
