using System;
using System.Globalization;

namespace Vellara.DistributionDimServices
{
    /// <summary>
    /// Name of the dimension style of a distribution dimension: "ZONE", the main scale written with "-"
    /// (as the multileader styles write it: "1-50" for 1/50) and the distribution step, for instance
    /// "ZONE1-50-15". The step is read back from that name, after the last "-".
    /// </summary>
    public static class DistributionDimStyleName
    {
        public const string Prefix = "ZONE";

        public static string Create(double mainScale, double step)
        {
            return Prefix + new Scale(mainScale).ToString("-") + "-" + step.ToString(CultureInfo.InvariantCulture);
        }

        public static double GetStep(string dimensionStyleName)
        {
            if (dimensionStyleName == null)
            {
                throw new ArgumentNullException(nameof(dimensionStyleName));
            }

            int separator = dimensionStyleName.LastIndexOf('-');
            if (!dimensionStyleName.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase) || separator < 0)
            {
                throw new ArgumentException("Le style de cote " + dimensionStyleName + " n'est pas celui d'une cote de répartition.", nameof(dimensionStyleName));
            }

            return double.Parse(dimensionStyleName.Substring(separator + 1), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
