/*
 * Serializable exception whose message names a null member. The static helper builds the text
 * because the base constructor runs before any instance member exists.
 */
using System;

namespace Vellara.Exceptions
{
    [Serializable]
    public class NullMemberException : Exception
    {
        public NullMemberException(string memberName)
            : base(BuildMessage(memberName))
        {
        }

        private static string BuildMessage(string memberName)
        {
            return String.Format("Member {0} is null.", memberName);
        }
    }
}
