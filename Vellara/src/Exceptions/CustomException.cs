/*
 * Exception whose message can be a format string plus arguments, run through string.Format each
 * time Message is read; with no arguments it reports the base message.
 */
using System;

namespace Vellara.Exceptions
{
	public class CustomException : Exception
	{
		private readonly object[] args;
		private readonly string format;

		public override string Message
		{
			get
			{
				if (args != null)
				{
					return string.Format(format, args);
				}
				return base.Message;
			}
		}

		protected CustomException()
		{
		}

		public CustomException(string message) : base(message)
		{
		}

		public CustomException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// A call with a single string binds to the message constructor instead, so this
		/// constructor is used only when at least one argument follows the format.
		/// </summary>
		public CustomException(string format, params object[] args)
		{
			this.format = format;
			this.args = args;
		}
	}
}
