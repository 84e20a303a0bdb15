/*
 * Read-only defaults for bars, marks, scales and distribution that the commands read from a
 * palette. BalloonCommand uses only MainScale and rejects Scale.Invalid before building anything.
 */
namespace Vellara
{
	using Vellara.BarServices;
	using Vellara.MarkBlockServices;

	public interface IDefaultsPalette
	{
        double Coating { get; }
        double BendRadius { get; }
        ExtremityType StartExtremityType { get; }
        ExtremityType EndExtremityType { get; }
        double Diameter { get; }
        double StartExtremityLength { get; }
        double EndExtremityLength { get; }
        bool Filled { get; }
        short NumberOfItems { get; }
        short NumberOfBars { get; }
        MarkType MarkType { get; }
        Scale MainScale { get; }
        double DistributionStep { get; }
        string Remark { get; }
        string Group { get; }
        Scale SectionScale { get; }
        double DimDistributionStep { get; }
        void Lock();
		void Unlock();
        double GetBendRadius(double diameter);
	}
}
