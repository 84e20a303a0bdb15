/*
 * Converts between letter marks and numbers in a base-26 scheme without a zero digit: A = 1 … Z =
 * 26, AA = 27. AlphaToNum also accepts plain numbers and returns -1 for anything else, and
 * NumToAlpha is its inverse for positive numbers.
 */
using System;

namespace Vellara
{
	public static class MarkUtils
	{
		/// <summary>
		/// Converti un repère alphanumérique en nombre.
		/// </summary>
		/// <returns>Le nombre correspondant. -1 si le repère n'est pas valide.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="alpha"/> is <c>null</c></exception>
		public static int AlphaToNum(string alpha)
		{
			if (alpha == null) throw new ArgumentNullException(nameof(alpha));

			// Spaces anywhere and letter case are ignored, so " a b " is read as "AB".
			alpha = alpha.Trim();
			alpha = alpha.Replace(" ", "");
			alpha = alpha.ToUpper();

			int result;
			// Marks made only of digits are returned as their own number, e.g. "12" gives 12.
			if (int.TryParse(alpha, out result)) return result;

			var charArray = alpha.ToCharArray();
			var number = 0;
			var exposant = alpha.Length - 1;
			for (var i = 0; i < alpha.Length; i++)
			{
				var converted = Convert.ToInt32(charArray[i]);
				// A to Z
				if (converted < 65 || converted > 90) return -1;

				var num = converted - 65;
				// Each letter is worth 1 to 26, weighted by powers of 26 from the right: "AB" =
				// 1·26 + 2 = 28.
				number += (num + 1) * (int)Math.Pow(26, exposant);
				exposant--;
			}
			return number;
		}

		/// <summary>
		/// Convertit un nombre en repère alphabétiquement.
		/// </summary>
		/// <param name="num">Le nombre a convertir.</param>
		/// <returns>Le repère alphanumérique. Chaîne vide si le nombre n'est pas positif.</returns>
		public static string NumToAlpha(int num)
		{
			var n = num;
			var name = string.Empty;
			while (n > 0)
			{
				// Subtracting one before the modulo lets Z be a last digit: 28 gives r = 1 ("B")
				// and then n = 1 gives "A", so "AB"; zero or a negative number leaves the name
				// empty.
				var r = (n - 1) % 26;
				name = Convert.ToChar(65 + r) + name;
				n = (n - r) / 26;
			}
			return name;
		}
	}
}
