/*
 * Declares a table style whose text style, text height and alignment are set for row types passed
 * as an integer, and whose margins are set for a named style. Once configured, it is posted to a
 * database under a table style name, which returns the new style's identifier.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    public interface ITableStyleWrapper : IDBObjectWrapper, IDisposable
    {
        bool IsTitleSuppressed { get; set; }
        void SetTextStyle(IObjectIdWrapper textStyleId, int allRowsTypes);
        void SetTextHeight(double height, int allRowsTypes);
        void SetAlignment(CellAlignment cellAlignment, int rowsTypes);
        void SetMargin(CellMargins cellMargins, double margin, string styleName);
        IObjectIdWrapper PostTableStyleToDatabase(IDatabaseWrapper database, string tableStyleName);
    }
}
