/*
 * Returns a new dialog on every call, so each command starts with fresh options.
 */
namespace Vellara.BalloonServices
{
    public class BalloonFactory : IBalloonFactory
    {
        public IBalloonWindow NewBalloonWindow()
        {
            return new BalloonWindow();
        }
    }
}
