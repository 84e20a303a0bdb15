/*
 * Kinds of object an export can cover: bars or rebar grids.
 */
namespace Vellara
{
	public enum ExportType
	{
		Bar,
		RebarGrid
	}
}
