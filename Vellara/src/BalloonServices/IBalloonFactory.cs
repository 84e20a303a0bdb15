/*
 * Makes the balloon options dialog; BalloonFactory returns a fresh one on every call.
 */
namespace Vellara.BalloonServices
{
	public interface IBalloonFactory
	{
		IBalloonWindow NewBalloonWindow();
	}
}
