using System;

namespace Vellara
{
    public class WrongExtendedDataException : Exception
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WrongExtendedDataException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public WrongExtendedDataException(string message)
        : base(message)
        {
        }

        #endregion
    }
}
