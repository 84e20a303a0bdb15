/*
 * Builds jig point-prompt options from a message; RakeJigWorker calls it on every sample.
 */
namespace Vellara
{
	using Vellara.Wrappers.AutoCAD;

	public interface IJigPromptPointOptionsFactory
	{
		IJigPromptPointOptionsWrapper NewPromptPointOptions(string message);
	}
}
