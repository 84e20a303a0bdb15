/*
 * Splits a bar mark into a leading number and a remaining text part. MarkComparer uses this split
 * for ordering, and Inc gives the next plain numeric mark.
 */
using System;
using System.Text.RegularExpressions;

namespace Vellara
{
	/// <summary>
	/// Parts
	/// </summary>
	public struct Parts
	{
		/// <summary>
		/// Partie numérique
		/// </summary>
		public int? Num { get; private set; }

		/// <summary>
		/// Partie alphanumérique
		/// </summary>
		public string Alpha { get; private set; }

		public Parts Inc()
		{
			// The letter part is dropped and a missing number stays null, so "12A" gives "13".
			return new Parts() { Num =  Num +1, Alpha = null };
		}

		/// <exception cref="ArgumentNullException"><paramref name="mark"/> is <c>null</c></exception>
		public static Parts Parse(string mark)
		{
			if (mark == null) throw new ArgumentNullException(nameof(mark));

			var result = new Parts();
			int num;
			// int.TryParse accepts a sign and surrounding white space, so " -3 " is treated as a
			// number only.
			if (int.TryParse(mark, out num))
				result.Num = num;
			else
			{
				// Only the first match is used: digits followed by at least one more character.
				// "12AB" gives 12 and "AB"; the match need not start the string, so "A12B" gives
				// 12 and "B".
				var matches = Regex.Matches(mark, @"(\d+)(.+)");
				if (matches.Count > 0 && matches[0].Success)
				{
					if (matches[0].Groups.Count > 1)
					{
						result.Num = Convert.ToInt32(matches[0].Groups[1].Value);
					}
					if (matches[0].Groups.Count > 2)
					{
						result.Alpha = matches[0].Groups[2].Value;
					}
				}
				else
				{
					// Without any digits followed by more text, the whole mark becomes the text
					// part, e.g. "B".
					result.Alpha = mark;
				}
			}
			return result;
		}

		public override string ToString()
		{
			// A null part prints as nothing, so a number alone prints as its digits.
			return Num + Alpha;
		}
	}
}
