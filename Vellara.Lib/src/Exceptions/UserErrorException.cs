namespace Vellara.Exceptions
{
	using System;
	using System.ComponentModel;

	/// <summary>
	/// Exception thrown when a user does something wrong.
	/// </summary>
	[Serializable]
	public class UserErrorException : Exception
	{
		/// <summary>
		/// Exception thrown when a user does something wrong.
		/// </summary>
		public UserErrorException([Localizable(true)] string message)
			: base(message)
		{ }

		/// <summary>
		/// Exception thrown when a user does something wrong.
		/// </summary>
		public UserErrorException([Localizable(true)] string message, Exception innerException)
			: base(message, innerException)
		{ }

		/// <summary>
		/// Gets or sets instructions on how to correct the problem.
		/// </summary>
		[Localizable(true)]
		public string Instructions { get; set; }
	}
}
