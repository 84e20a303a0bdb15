/*
 * Wraps the options for a point prompt. Every property reads and writes the held
 * PromptPointOptions directly, so changes made through the wrapper are visible to anyone holding
 * the unwrapped options object. A null options object is rejected at construction.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace Vellara.Wrappers.AutoCAD
{
    internal class PromptPointOptionsWrapper : IPromptPointOptionsWrapper
    {
        public PromptPointOptions PromptPointOptions { get; }

        public Point3d BasePoint
        {
            get { return PromptPointOptions.BasePoint; }
            set { PromptPointOptions.BasePoint = value; }
        }

        public bool UseBasePoint
        {
            get { return PromptPointOptions.UseBasePoint; }
            set { PromptPointOptions.UseBasePoint = value; }
        }

        public bool AllowNone
        {
            get { return PromptPointOptions.AllowNone; }
            set { PromptPointOptions.AllowNone = value; }
        }

        /// <summary>
        /// Each read builds a new KeywordCollectionWrapper around PromptPointOptions.Keywords.
        /// </summary>
        public IKeywordCollectionWrapper Keywords => new KeywordCollectionWrapper(PromptPointOptions.Keywords);

        public PromptPointOptionsWrapper(PromptPointOptions promptPointOptions)
        {
            PromptPointOptions = promptPointOptions ?? throw new ArgumentNullException(nameof(promptPointOptions));
        }
    }
}
