/*
 * Jig sampling result kept apart from AutoCAD types and converted back with ToSamplerStatus.
 */
namespace Vellara
{
	public enum LocalSamplerStatus
	{
		OK,
		NoChange,
		Cancel
	}
}
