using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;

namespace Vellara.ExcelServices
{
    /// <summary>
    /// Reaches Excel by late binding through its ProgID: attaches to the running instance or starts one,
    /// shows it, opens workbooks and writes cells. The application is left running when the manager is
    /// disposed, so that the user sees the workbook.
    /// </summary>
    public class ExcelManager : IDisposable
    {
        private const string EXCEL_PROG_ID = "Excel.Application";

        /// <summary>
        /// The late-bound Excel application, null once disposed.
        /// </summary>
        public object ExcelApp { get; private set; }

        public ExcelManager()
        {
            GetOrCreateExcelInstance();
        }

        /// <summary>
        /// Attaches to the running Excel, or starts a new one when none runs.
        /// </summary>
        public void GetOrCreateExcelInstance()
        {
            if (ExcelApp != null)
            {
                return;
            }

            try
            {
                ExcelApp = Interaction.GetObject(null, EXCEL_PROG_ID);
            }
            catch (Exception)
            {
                // No running instance (error 429): start one.
                ExcelApp = Interaction.CreateObject(EXCEL_PROG_ID);
            }
        }

        public void ShowExcel()
        {
            LateBinding.SetPropertyValue(ExcelApp, "Visible", true);
        }

        /// <summary>
        /// Brings Excel's main window to the front, so that the user can close a workbook there.
        /// </summary>
        public void SetExcelAsForegroundWindow()
        {
            int hwnd = Convert.ToInt32(LateBinding.GetPropertyValue(ExcelApp, "Hwnd"));
            if (hwnd != 0)
            {
                NativeMethods.SetForegroundWindow(new IntPtr(hwnd));
            }
        }

        /// <summary>
        /// Returns the workbook of the given file: activated if Excel already has it open, otherwise opened.
        /// </summary>
        public object OpenOrActivateWorkbook(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("Argument is null or empty", nameof(path));
            }

            string fullPath = Path.GetFullPath(path);
            object workbooks = LateBinding.GetPropertyValue(ExcelApp, "Workbooks");
            int count = Convert.ToInt32(LateBinding.GetPropertyValue(workbooks, "Count"));
            for (int i = 1; i <= count; i++)
            {
                object workbook = LateBinding.GetIndexedPropertyValue(workbooks, "Item", i);
                if (string.Equals((string)LateBinding.GetPropertyValue(workbook, "FullName"), fullPath, StringComparison.OrdinalIgnoreCase))
                {
                    LateBinding.InvokeMethod(workbook, "Activate");
                    return workbook;
                }
            }

            return LateBinding.InvokeMethod(workbooks, "Open", fullPath);
        }

        /// <summary>
        /// Writes a value into the cell of the given name.
        /// </summary>
        public void SetCell(object sheet, string name, string value)
        {
            object range = LateBinding.GetIndexedPropertyValue(sheet, "Range", name);
            LateBinding.SetPropertyValue(range, "Value", value);
        }

        /// <summary>
        /// Writes a value (text or number) into a cell.
        /// </summary>
        public void SetCell(object sheet, int row, int column, object value)
        {
            SetCell(sheet, row, column, value, null, false);
        }

        /// <param name="asText">Formats the cell as text first, so that text such as "01" is not turned into a number.</param>
        public void SetCell(object sheet, int row, int column, object value, bool asText)
        {
            SetCell(sheet, row, column, value, null, asText);
        }

        /// <param name="numberFormat">The number format given to the cell after the value, or null to keep the cell's own.</param>
        /// <param name="asText">Formats the cell as text first, so that text such as "01" is not turned into a number.</param>
        public void SetCell(object sheet, int row, int column, object value, string numberFormat, bool asText)
        {
            object cell = LateBinding.GetIndexedPropertyValue(sheet, "Cells", row, column);
            if (asText)
            {
                LateBinding.SetPropertyValue(cell, "NumberFormat", "@");
            }
            LateBinding.SetPropertyValue(cell, "Value", value);
            if (numberFormat != null)
            {
                LateBinding.SetPropertyValue(cell, "NumberFormat", numberFormat);
            }
        }

        /// <summary>
        /// Reads a cell's value: a boxed double for a number, a string for text, null for an empty cell.
        /// </summary>
        public static object GetCellValue(object sheet, int row, int column)
        {
            object cell = LateBinding.GetIndexedPropertyValue(sheet, "Cells", row, column);
            return LateBinding.GetPropertyValue(cell, "Value");
        }

        /// <summary>
        /// Lets go of Excel without quitting it.
        /// </summary>
        public void Dispose()
        {
            if (ExcelApp != null && Marshal.IsComObject(ExcelApp))
            {
                Marshal.ReleaseComObject(ExcelApp);
            }
            ExcelApp = null;
        }
    }
}
