/*
 * Wraps AutoCAD double prompt options, rejecting null, and forwards the default value and whether
 * negative numbers are accepted straight to them.
 */
using Autodesk.AutoCAD.EditorInput;
using System;

namespace Vellara.Wrappers.AutoCAD
{
	internal class PromptDoubleOptionsWrapper : IPromptDoubleOptionsWrapper
	{
		public PromptDoubleOptions PromptDoubleOptions { get; }

		public double DefaultValue
		{
			get => PromptDoubleOptions.DefaultValue;
			set => PromptDoubleOptions.DefaultValue = value;
		}

		public bool AllowNegative
		{
			get => PromptDoubleOptions.AllowNegative;
			set => PromptDoubleOptions.AllowNegative = value;
		}

		public PromptDoubleOptionsWrapper(PromptDoubleOptions promptDoubleOptions)
		{
			PromptDoubleOptions = promptDoubleOptions ?? throw new ArgumentNullException(nameof(promptDoubleOptions));
		}
	}
}
