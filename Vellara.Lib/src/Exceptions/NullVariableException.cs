/*
 * Exception whose message reads "Variable X is null." for the given name. The text is built by a
 * static helper because it must be ready for the base constructor call.
 */
using System;

namespace Vellara.Exceptions
{
    public class NullVariableException : Exception
    {
        public NullVariableException(string variableName)
            : base(BuildMessage(variableName))
        {
        }

        private static string BuildMessage(string variableName)
        {
            return String.Format("Variable {0} is null.", variableName);
        }
    }
}
