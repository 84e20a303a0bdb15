using Vellara.Wrappers.AutoCAD;

namespace Vellara.DistributionDimServices
{
    /// <summary>
    /// Jig that places a distribution dimension; the properties give what its text shows while it is dragged.
    /// </summary>
    public interface IDimJig
    {
        double Diameter { set; }
        double Distribution { set; }
        DistributionDimTextFormatEnum DistributionDimTextFormat { set; }
        string Mark { set; }
        MarkType MarkType { set; }

        IPromptResultWrapper GetUserInput();
    }
}
