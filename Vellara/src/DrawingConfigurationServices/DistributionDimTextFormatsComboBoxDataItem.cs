/*
 * Combo box item for a distribution dimension text format. Its display text is the resource string
 * named after the enum member, and ResourceManager returns null when no such resource exists.
 */
using Vellara.DistributionDimServices;
using Vellara.Properties;

namespace Vellara.DrawingConfigurationServices
{
    public class DistributionDimTextFormatsComboBoxDataItem
    {
        public string DisplayValue => Resources.ResourceManager.GetString(Value.ToString());
        public DistributionDimTextFormatEnum Value { get; }

        public DistributionDimTextFormatsComboBoxDataItem(DistributionDimTextFormatEnum value)
        {
            Value = value;
        }
    }
}
