/*
 * Single-method command contract; BalloonCommand does all its work inside Execute.
 */
namespace Vellara
{
    public interface ICommand
    {
        void Execute();
    }
}
