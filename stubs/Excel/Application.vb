' Stand-in for Microsoft Excel's application object and its workbook collections, as reached by late binding
' through the ProgID "Excel.Application" (Interaction.CreateObject finds this class by its ProgId attribute).
' Workbooks live in memory; they are read from and written to Excel 2003 XML (SpreadsheetML) files, a plain text
' format that real Excel opens too. There is no window: Visible only records the request and Hwnd is 0.
Imports System.IO
Imports System.Runtime.InteropServices

Namespace Excel

    <ProgId("Excel.Application")>
    Public Class Application
        Public Property Visible As Boolean
        Public Property ScreenUpdating As Boolean = True
        Public Property DisplayAlerts As Boolean = True
        Public ReadOnly Property Workbooks As Workbooks

        ''' <summary>Handle of the main window: the stand-in has none.</summary>
        Public ReadOnly Property Hwnd As Integer
            Get
                Return 0
            End Get
        End Property

        Public Sub New()
            Workbooks = New Workbooks()
        End Sub
    End Class

    Public Class Workbooks
        Private ReadOnly books As New List(Of Workbook)

        Public ReadOnly Property Count As Integer
            Get
                Return books.Count
            End Get
        End Property

        ''' <summary>A workbook by its 1-based index or its name.</summary>
        Default Public ReadOnly Property Item(index As Object) As Workbook
            Get
                If TypeOf index Is String Then
                    Dim found = books.FirstOrDefault(Function(b) String.Equals(b.Name, CStr(index), StringComparison.OrdinalIgnoreCase))
                    If found IsNot Nothing Then Return found
                Else
                    Dim i = Convert.ToInt32(index)
                    If i >= 1 AndAlso i <= books.Count Then Return books(i - 1)
                End If
                Throw New COMException("Invalid index.", ErrorCodes.BadIndex)
            End Get
        End Property

        ''' <summary>Opens a workbook file; a workbook already open from the same file is returned as it is.</summary>
        Public Function Open(fileName As String) As Workbook
            Dim fullName = Path.GetFullPath(fileName)
            Dim already = books.FirstOrDefault(Function(b) String.Equals(b.FullName, fullName, StringComparison.OrdinalIgnoreCase))
            If already IsNot Nothing Then Return already
            If Not File.Exists(fullName) Then
                Throw New COMException("'" & fileName & "' could not be found.", ErrorCodes.ApplicationDefined)
            End If
            Dim book = New Workbook(fullName)
            SpreadsheetMl.Load(book, fullName)
            books.Add(book)
            Return book
        End Function
    End Class

    Public Class Workbook
        Friend ReadOnly SheetList As New List(Of Worksheet)
        Private path As String

        Friend Sub New(fileName As String)
            path = fileName
            Worksheets = New Sheets(Me)
        End Sub

        Public ReadOnly Property FullName As String
            Get
                Return path
            End Get
        End Property

        Public ReadOnly Property Name As String
            Get
                Return IO.Path.GetFileName(path)
            End Get
        End Property

        Public ReadOnly Property Worksheets As Sheets

        Public Sub Activate()
        End Sub

        Public Sub Save()
            SpreadsheetMl.Save(Me, path)
        End Sub

        ''' <summary>Writes the workbook to a new file, which becomes the workbook's file.</summary>
        Public Sub SaveAs(fileName As String)
            Dim fullName = IO.Path.GetFullPath(fileName)
            SpreadsheetMl.Save(Me, fullName)
            path = fullName
        End Sub
    End Class

    Public Class Sheets
        Private ReadOnly book As Workbook

        Friend Sub New(book As Workbook)
            Me.book = book
        End Sub

        Public ReadOnly Property Count As Integer
            Get
                Return book.SheetList.Count
            End Get
        End Property

        ''' <summary>A sheet by its 1-based index or its name; DISP_E_BADINDEX when there is none.</summary>
        Default Public ReadOnly Property Item(index As Object) As Worksheet
            Get
                If TypeOf index Is String Then
                    Dim found = book.SheetList.FirstOrDefault(Function(s) String.Equals(s.Name, CStr(index), StringComparison.OrdinalIgnoreCase))
                    If found IsNot Nothing Then Return found
                Else
                    Dim i = Convert.ToInt32(index)
                    If i >= 1 AndAlso i <= book.SheetList.Count Then Return book.SheetList(i - 1)
                End If
                Throw New COMException("Invalid index.", ErrorCodes.BadIndex)
            End Get
        End Property
    End Class

    Friend Module ErrorCodes
        ''' <summary>Excel's "Application-defined or object-defined error" (0x800A03EC).</summary>
        Public Const ApplicationDefined As Integer = &H800A03EC
        ''' <summary>DISP_E_BADINDEX (0x8002000B).</summary>
        Public Const BadIndex As Integer = &H8002000B
    End Module

End Namespace
