/*
 * Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime.Exception and ErrorStatus, written from the add-in's callers:
 * it catches the exception and tests ErrorStatus.NotImplementedYet, FileSharingViolation, UninitializedObject and
 * the number 162 (a linetype missing from the .lin file, RebarGridGroup). The other values are the ones the
 * stand-in throws itself.
 */
namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus
    {
        OK = 0,
        NotImplementedYet = 1,
        NotApplicable = 2,
        InvalidInput = 3,
        InvalidOpenState = 8,
        FileNotFound = 34,
        NullObjectId = 61,
        WasErased = 81,
        NotOpenForWrite = 84,
        KeyNotFound = 87,
        DuplicateKey = 88,
        DuplicateRecordName = 93,
        UnknownHandle = 95,
        NoActiveTransactions = 109,
        AlreadyInDb = 113,
        WrongDatabase = 116,
        InvalidExtents = 138,
        UndefinedLineType = 162,
        RegappIdNotFound = 173,
        BadDwgFile = 231,
        FileSharingViolation = 301,
        UninitializedObject = 406,
    }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus)
            : this(errorStatus, "e" + errorStatus)
        {
        }

        public Exception(ErrorStatus errorStatus, string message)
            : base(message)
        {
            ErrorStatus = errorStatus;
        }

        public ErrorStatus ErrorStatus { get; }
    }
}
