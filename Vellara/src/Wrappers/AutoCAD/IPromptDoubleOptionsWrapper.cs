/*
 * Declares prompt options for a real number: default value and whether negatives are accepted.
 */
namespace Vellara.Wrappers.AutoCAD
{
    public interface IPromptDoubleOptionsWrapper
    {
        double DefaultValue { get; set; }
        bool AllowNegative { get; set; }
    }
}
