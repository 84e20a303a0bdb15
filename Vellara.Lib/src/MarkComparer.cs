/*
 * Orders bar marks such as "12", "12A" or "B". Each mark is split with Parts.Parse and the numeric
 * parts are compared; only when they are equal is the result moved by one according to the letter
 * parts as converted by MarkUtils.AlphaToNum. Parse throws on null, so null marks cannot be compared.
 */
using System.Collections.Generic;

namespace Vellara
{
	public class MarkComparer : IComparer<string>
	{
		public int Compare(string x, string y)
		{
			var parts1 = Parts.Parse(x);
			var parts2 = Parts.Parse(y);
			var compareResult = 0;

			if (parts1.Num.HasValue && parts2.Num.HasValue)
				compareResult = parts1.Num.Value - parts2.Num.Value;
			else if (parts1.Num.HasValue)
				compareResult = parts1.Num.Value;
			else if (parts2.Num.HasValue)
				compareResult = -parts2.Num.Value;

			if (compareResult != 0) return compareResult;

			// A missing letter part counts as 0, so "12" sorts before "12A": the numbers give 0,
			// then the letter step gives -1.
			var alphaValue1 = ((parts1.Alpha != null) ? MarkUtils.AlphaToNum(parts1.Alpha) : 0);
			var alphaValue2 = ((parts2.Alpha != null) ? MarkUtils.AlphaToNum(parts2.Alpha) : 0);

			if (alphaValue1 < alphaValue2) compareResult--;
			else if (alphaValue1 > alphaValue2) compareResult++;

			return compareResult;
		}
	}
}
