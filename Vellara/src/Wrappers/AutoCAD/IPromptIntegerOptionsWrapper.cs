/*
 * Declares integer prompt options: a default, whether negative, zero or empty input is accepted, a
 * lower limit and keywords.
 */
namespace Vellara.Wrappers.AutoCAD
{
    public interface IPromptIntegerOptionsWrapper
    {
        int DefaultValue { get; set; }
        bool AllowNegative { get; set; }
        bool AllowZero { get; set; }
        bool AllowNone { get; set; }
        int LowerLimit { get; set; }
        IKeywordCollectionWrapper Keywords { get; }
    }
}
