/*
 * Contract for showing the user errors, warnings, information and UserErrorException details, and
 * for asking a question that returns true or false.
 */
using Vellara.Exceptions;

namespace Vellara
{
    public interface IMessenger
    {
        void Error(string message);

        bool Confirm(string message);

        void Warning(string message);

        void Info(string message);

        void ShowUserErrorException(UserErrorException ex);
    }
}
