/*
 * Fixed list of the cultures the add-in supports; UserSettings takes the first, fr-BE, as the
 * default culture for new drawings.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Vellara
{
	public static class Cultures
	{
		public static IEnumerable<CultureInfo> CultureInfos { get; } = new[]
		{
			new CultureInfo("fr-BE"),
			new CultureInfo("fr-FR"),
			new CultureInfo("nl-BE")
		};
	}
}
