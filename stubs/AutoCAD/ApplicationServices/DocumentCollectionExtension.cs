// Stands in for AutoCAD's Autodesk.AutoCAD.ApplicationServices.DocumentCollectionExtension: opening a drawing file
// (in the stand-in's own drawing format, see DatabaseServices) and creating a new drawing.
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class DocumentCollectionExtension
    {
        /// <summary>Opens the drawing file <paramref name="fileName"/> and makes it the active drawing.</summary>
        public static Document Open(this DocumentCollection documents, string fileName, bool forReadOnly)
        {
            var fullPath = Path.GetFullPath(fileName);
            var database = new Database(false, false);
            database.ReadDwgFile(fullPath, FileShare.Read, true, "");
            return documents.Add(database, fullPath, true, forReadOnly);
        }

        /// <summary>
        /// Creates a new drawing, empty or from the drawing file <paramref name="templateFileName"/>, and makes it
        /// the active drawing.
        /// </summary>
        public static Document Add(this DocumentCollection documents, string templateFileName)
        {
            Database database;
            if (string.IsNullOrEmpty(templateFileName))
            {
                database = new Database(true, false);
            }
            else
            {
                database = new Database(false, false);
                database.ReadDwgFile(Path.GetFullPath(templateFileName), FileShare.Read, true, "");
            }
            return documents.Add(database, documents.NextNewDrawingName(), false, false);
        }
    }
}
