/*
 * Wraps AutoCAD entity selection options, rejecting null, and forwards AllowNone, the reject
 * message and the allowed entity classes.
 */
using Autodesk.AutoCAD.EditorInput;
using System;

namespace Vellara.Wrappers.AutoCAD
{
	internal class PromptEntityOptionsWrapper : IPromptEntityOptionsWrapper
	{
		public PromptEntityOptions PromptEntityOptions { get; }

		public PromptEntityOptionsWrapper(PromptEntityOptions promptEntityOptions)
		{
			if (promptEntityOptions == null)
			{
				throw new ArgumentNullException(nameof(promptEntityOptions));
			}

			PromptEntityOptions = promptEntityOptions;
		}

		public bool AllowNone
		{
			get => PromptEntityOptions.AllowNone;
			set => PromptEntityOptions.AllowNone = value;
		}

		public void SetRejectMessage(string message)
		{
			// Null or blank messages throw ArgumentException here before reaching AutoCAD.
			if (string.IsNullOrWhiteSpace(message))
			{
				throw new ArgumentException("Value cannot be null or whitespace.", nameof(message));
			}

			PromptEntityOptions.SetRejectMessage(message);
		}

		/// <summary>
		/// AutoCAD expects SetRejectMessage before AddAllowedClass; exactMatch false also admits
		/// derived types.
		/// </summary>
		public void AddAllowedClass(Type type, bool exactMatch)
		{
			PromptEntityOptions.AddAllowedClass(type, exactMatch);
		}
	}
}
