/*
 * Exception that keeps the name of the workbook file it concerns in FileName.
 */
using Vellara.Exceptions;
using System;

namespace Vellara
{
    internal class ExcelWorkbookInUseException : CustomException
    {
        public ExcelWorkbookInUseException(string fileName, string message, Exception innerException)
            : base(message, innerException) { FileName = fileName; }


        public string FileName { get; }
    }
}
