/*
 * Turns the jig sampling result of the add-in's own workers back into AutoCAD's.
 */
namespace Vellara
{
	using Autodesk.AutoCAD.EditorInput;

	public static class LocalSamplerStatusExtensions
	{
		public static SamplerStatus ToSamplerStatus(this LocalSamplerStatus status)
		{
			switch (status)
			{
				case LocalSamplerStatus.OK:
					return SamplerStatus.OK;
				case LocalSamplerStatus.NoChange:
					return SamplerStatus.NoChange;
				default:
					return SamplerStatus.Cancel;
			}
		}
	}
}
