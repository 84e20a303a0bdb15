/*
 * Wraps a PromptDoubleResult, rejecting null, and reads Value from it on each access; the base
 * wrapper receives the same result.
 */
using Autodesk.AutoCAD.EditorInput;
using System;

namespace Vellara.Wrappers.AutoCAD
{
	internal class PromptDoubleResultWrapper : PromptResultWrapper, IPromptDoubleResultWrapper
	{
		public PromptDoubleResult PromptDoubleResult { get; }

		public double Value => PromptDoubleResult.Value;

		public PromptDoubleResultWrapper(PromptDoubleResult promptDoubleResult) : base(promptDoubleResult)
		{
			PromptDoubleResult = promptDoubleResult ?? throw new ArgumentNullException(nameof(promptDoubleResult));
		}
	}
}
