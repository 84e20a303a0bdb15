using System.Globalization;
using System.Text.RegularExpressions;

namespace Vellara
{
	public static class Validate
	{
		/// <summary>
		/// Determines whether a string represents an integer greater than 0.
		/// </summary>
		/// <param name="text">The string to validate.</param>
		/// <param name="cultureInfo">The <see cref="CultureInfo" /> used to validate the string.</param>
		/// <returns>True if the value is greater than 0, false otherwise.</returns>
		public static bool IsIntegerGreaterThan( string text, CultureInfo cultureInfo ) {
			return int.TryParse( text, NumberStyles.Integer, cultureInfo, out var number ) && number > 0;
		}

		/// <summary>
		/// Determines whether a string represents an float greater than 0.
		/// </summary>
		/// <param name="text">The string to validate.</param>
		/// <param name="cultureInfo">The <see cref="CultureInfo" /> used to validate the string.</param>
		/// <returns>True if the value is greater than 0, false otherwise.</returns>
		public static bool IsNumberGreaterThan( string text, CultureInfo cultureInfo ) {
			return double.TryParse( text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowDecimalPoint, cultureInfo, out var number ) && number > 0;
		}

		public static bool IsNumberGreaterThanOrEqualTo( string text, double number, CultureInfo cultureInfo ) {
			return double.TryParse( text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowDecimalPoint, cultureInfo, out double number1 ) && number1 >= number;
		}

		/// <summary>
		/// Determines whether an email is a correct format.
		/// </summary>
		/// <param name="text">The email to verify.</param>
		/// <returns>True if the email is a correct format, false otherwise.</returns>
		public static bool IsEmail( string text ) {
			Regex regex =
				new Regex( @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$" );

			return regex.IsMatch( text );
		}
	}
}
