/*
 * Contract for an update step that acts on the given UpdaterData.
 */
namespace Vellara
{
	public interface IUpdater
	{
		void Execute(UpdaterData updaterData);
	}
}
