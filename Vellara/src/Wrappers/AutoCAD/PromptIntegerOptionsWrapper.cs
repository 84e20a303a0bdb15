/*
 * Wraps AutoCAD integer prompt options, rejecting null, and forwards the default value, the
 * negative, zero and empty-input flags, the lower limit and the keywords straight to the wrapped
 * options.
 */
using System;
using Autodesk.AutoCAD.EditorInput;

namespace Vellara.Wrappers.AutoCAD
{
	public class PromptIntegerOptionsWrapper : IPromptIntegerOptionsWrapper
	{
		public PromptIntegerOptions PromptIntegerOptions { get; }

		public int DefaultValue
		{
			get => PromptIntegerOptions.DefaultValue;
			set => PromptIntegerOptions.DefaultValue = value;
		}

		public bool AllowNegative
		{
			get => PromptIntegerOptions.AllowNegative;
			set => PromptIntegerOptions.AllowNegative = value;
		}

		public bool AllowZero
		{
			get => PromptIntegerOptions.AllowZero;
			set => PromptIntegerOptions.AllowZero = value;
		}

		public bool AllowNone
		{
			get => PromptIntegerOptions.AllowNone;
			set => PromptIntegerOptions.AllowNone = value;
		}

		public int LowerLimit
		{
			get => PromptIntegerOptions.LowerLimit;
			set => PromptIntegerOptions.LowerLimit = value;
		}

		/// <summary>
		/// Each read builds a new KeywordCollectionWrapper over the same underlying collection, so
		/// added keywords stay on the options.
		/// </summary>
		public IKeywordCollectionWrapper Keywords => new KeywordCollectionWrapper(PromptIntegerOptions.Keywords);

		public PromptIntegerOptionsWrapper(PromptIntegerOptions promptIntegerOptions)
		{
			if (promptIntegerOptions == null)
			{
				throw new ArgumentNullException(nameof(promptIntegerOptions));
			}

			PromptIntegerOptions = promptIntegerOptions;
		}
	}
}
