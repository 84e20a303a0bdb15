/*
 * The balloon options dialog as the commands see it: ShowModal returns false when the user cancels.
 */
namespace Vellara.BalloonServices
{
	public interface IBalloonWindow
	{
		BalloonViewModel ViewModel { get; }

		bool ShowModal();
	}
}
