/*
 * Serializable exception with no message, so only its type distinguishes it from other errors.
 */
using System;

namespace Vellara.Exceptions
{
    [Serializable]
    public class CommandCanceledException : Exception
    {
        public CommandCanceledException()
            : base()
        {
        }
    }
}
