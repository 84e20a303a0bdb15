using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Vellara
{
	public class Scale
	{
		public static Scale Invalid { get; } = new Scale( 0 );

		public double Inverse => ( 1.0 / Value );

		public double Value { get; }

		public Scale( double scale )
		{
			if( double.IsInfinity( scale ) )
				throw new ArgumentException( "Scale can not be infinity.", nameof( scale ) );

			Value = scale;
		}

		public static bool TryParse( string text, out Scale scale ) {
			if( Validate( text ) ) {
				scale = new Scale( Parse( text ) );
				return true;
			}

			scale = Invalid;
			return false;
		}

		/// <summary>
		/// Converts the string representation of a scale to its numeric value.
		/// </summary>
		/// <param name="text">A string that contains the number to convert.</param>
		/// <returns>The numeric value of the scale contained in text.</returns>
		public static double Parse( string text ) {
			if( string.IsNullOrWhiteSpace( text ) )
				throw new ArgumentException( "Value cannot be null or whitespace.", nameof( text ) );

			string[] nums = text.Split( '/' );
			switch( nums.Length ) {
				case 1:
					if( double.TryParse( text, NumberStyles.Float, CultureInfo.InvariantCulture, out double size ) )
						return size;

					throw new InvalidScaleException( text );
				case 2:
					if( double.TryParse( nums[ 0 ], NumberStyles.Float, CultureInfo.InvariantCulture, out double numerator ) &&
					    double.TryParse( nums[ 1 ], NumberStyles.Float, CultureInfo.InvariantCulture, out double denominator ) ) {
						return numerator / denominator;
					}

					throw new InvalidScaleException( text );
				default:
					throw new InvalidScaleException( text );
			}
		}

		/// <summary>
		/// Determines whether a string is valid <see cref="Scale"/>.
		/// </summary>
		/// <param name="scale">The string to validate.</param>
		/// <returns>true if scale is valid; otherwise, false.</returns>
		public static bool Validate( string scale ) {
			if( string.IsNullOrWhiteSpace( scale ) )
				return false;

			Match match = Regex.Match( scale, @"^([0-9\.]+)(?:\/([0-9\.]+))?$" );
			if( match.Success ) {
				if( !double.TryParse( match.Groups[ 1 ].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double numerator ) || numerator.Equals( 0 ) )
					return false;

				if( !string.IsNullOrEmpty( match.Groups[ 2 ].Value ) )
					if( !double.TryParse( match.Groups[ 2 ].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double denominator ) || denominator.Equals( 0 ) )
						return false;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Converts the numeric value of this instance to its equivalent string representation.
		/// </summary>
		/// <returns>The string representation of the value of this instance.</returns>
		public override string ToString() {
			return ToString( "/" );
		}

		/// <summary>
		/// Converts the numeric value of this instance to its equivalent string representation.
		/// </summary>
		/// <param name="separator">The character to use as separator.</param>
		/// <returns>
		/// The string representation of the value of this instance.
		/// </returns>
		public string ToString( string separator ) {
			if( !( Value < 1 ) ) {
				return Value.ToString( CultureInfo.InvariantCulture );
			}

			return $"1{separator}{( 1.0 / Value ).ToString( CultureInfo.InvariantCulture )}";
		}
	}
}
