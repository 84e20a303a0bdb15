/*
 * Wraps an AutoCAD KeywordCollection, rejecting null in the constructor, and forwards each Add
 * with the keyword's global name straight to it.
 */
using Autodesk.AutoCAD.EditorInput;
using System;

namespace Vellara.Wrappers.AutoCAD
{
	internal class KeywordCollectionWrapper : IKeywordCollectionWrapper
	{
		public KeywordCollection KeywordCollection { get; }

		public KeywordCollectionWrapper(KeywordCollection keywordCollection)
		{
			KeywordCollection = keywordCollection ?? throw new ArgumentNullException(nameof(keywordCollection));
		}

		public void Add(string globalName)
		{
			KeywordCollection.Add(globalName);
		}
	}
}
