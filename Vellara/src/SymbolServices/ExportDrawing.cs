using System;
using System.IO;
using Vellara.Wrappers.AutoCAD;

namespace Vellara.SymbolServices
{
    /// <summary>
    /// Exports a drawing as a picture through AutoCAD's automation document.
    /// </summary>
    public static class ExportDrawing
    {
        // AcSelect.acSelectionSetAll: every object of the drawing.
        private const int SelectionSetAll = 5;

        /// <summary>
        /// Writes every object of the document to a Windows metafile, as it shows in the current view.
        /// </summary>
        /// <param name="document">The document to export; it must be the active one.</param>
        /// <param name="wmfFileName">Full name of the WMF file to write.</param>
        public static void ToWmf(IDocumentWrapper document, string wmfFileName)
        {
            if (document == null) throw new ArgumentNullException(nameof(document));
            if (string.IsNullOrEmpty(wmfFileName)) throw new ArgumentNullException(nameof(wmfFileName));

            object acadDocument = document.GetAcadDocument();
            object selectionSets = LateBinding.GetPropertyValue(acadDocument, "SelectionSets");
            object selectionSet = LateBinding.InvokeMethod(selectionSets, "Add", "VELLARA_WMF_" + Guid.NewGuid().ToString("N"));
            try
            {
                LateBinding.InvokeMethod(selectionSet, "Select", SelectionSetAll);

                // Export adds the extension to the name it is given.
                string directory = Path.GetDirectoryName(wmfFileName) ?? string.Empty;
                LateBinding.InvokeMethod(acadDocument, "Export", Path.Combine(directory, Path.GetFileNameWithoutExtension(wmfFileName)), "WMF", selectionSet);
            }
            finally
            {
                LateBinding.InvokeMethod(selectionSet, "Delete");
            }
        }
    }
}
