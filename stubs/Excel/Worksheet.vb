' Stand-in for Microsoft Excel's worksheet, range, borders and shapes objects (late-bound, called by name).
' A worksheet holds its cells, merged areas, row heights, column widths and named ranges in memory. Inserting or
' deleting rows moves the cells, merged areas, names and the row numbers in formulas that point below.
' Formulas are kept as the text written (A1 style) and are not computed; pictures are kept in memory only
' (the file format cannot hold them).
Imports System.Globalization
Imports System.Runtime.InteropServices
Imports System.Text.RegularExpressions

Namespace Excel

    Friend Class Cell
        Public Value As Object
        Public Formula As String
        Public NumberFormat As String = "General"
        Public LineStyle As Integer
        Public Bold As Boolean
        Public Alignment As String

        Public Function IsEmpty() As Boolean
            Return Value Is Nothing AndAlso Formula Is Nothing AndAlso NumberFormat = "General" AndAlso LineStyle = 0 AndAlso Not Bold AndAlso Alignment Is Nothing
        End Function
    End Class

    ''' <summary>A rectangle of cells, 1-based and inclusive.</summary>
    Friend Structure Area
        Public FirstRow, FirstColumn, LastRow, LastColumn As Integer

        Public Sub New(r1 As Integer, c1 As Integer, r2 As Integer, c2 As Integer)
            FirstRow = Math.Min(r1, r2) : LastRow = Math.Max(r1, r2)
            FirstColumn = Math.Min(c1, c2) : LastColumn = Math.Max(c1, c2)
        End Sub

        Public Function Intersects(other As Area) As Boolean
            Return FirstRow <= other.LastRow AndAlso other.FirstRow <= LastRow AndAlso FirstColumn <= other.LastColumn AndAlso other.FirstColumn <= LastColumn
        End Function
    End Structure

    Public Class Worksheet
        ''' <summary>
        ''' The grid stops at 65,536 rows and 256 columns here, so larger addresses throw, where a
        ''' worksheet in current Excel has 1,048,576 rows and 16,384 columns.
        ''' </summary>
        Friend Const MaxRow As Integer = 65536
        Friend Const MaxColumn As Integer = 256
        Friend Const DefaultRowHeight As Double = 12.75
        Friend Const DefaultColumnWidth As Double = 48

        Friend ReadOnly Book As Workbook
        Private sheetName As String
        Friend ReadOnly CellMap As New Dictionary(Of Long, Cell)
        Friend ReadOnly Merges As New List(Of Area)
        Friend ReadOnly RowHeights As New Dictionary(Of Integer, Double)
        Friend ReadOnly ColumnWidths As New Dictionary(Of Integer, Double)
        Friend ReadOnly NamedAreas As New Dictionary(Of String, Area)(StringComparer.OrdinalIgnoreCase)
        Private ReadOnly sheetShapes As Shapes

        Friend Sub New(book As Workbook, name As String)
            Me.Book = book
            sheetName = name
            sheetShapes = New Shapes()
        End Sub

        Public Property Name As String
            Get
                Return sheetName
            End Get
            Set(value As String)
                ' Only empty and duplicate names are refused here; Excel also rejects names over
                ' 31 characters or holding any of : \ / ? * [ ].
                If String.IsNullOrEmpty(value) OrElse Book.SheetList.Any(Function(s) s IsNot Me AndAlso String.Equals(s.Name, value, StringComparison.OrdinalIgnoreCase)) Then
                    Throw New COMException("Cannot rename a sheet to the same name as another sheet.", ErrorCodes.ApplicationDefined)
                End If
                sheetName = value
            End Set
        End Property

        Public ReadOnly Property Shapes As Shapes
            Get
                Return sheetShapes
            End Get
        End Property

        ''' <summary>An address ("B4", "A1:C3", "3:10") or a name defined on this sheet.</summary>
        Public ReadOnly Property Range(cell1 As Object) As Global.Excel.Range
            Get
                Return New Global.Excel.Range(Me, Resolve(cell1))
            End Get
        End Property

        ''' <summary>The smallest range holding both corners.</summary>
        Public ReadOnly Property Range(cell1 As Object, cell2 As Object) As Global.Excel.Range
            Get
                Dim a = Resolve(cell1), b = Resolve(cell2)
                Return New Global.Excel.Range(Me, New Area(Math.Min(a.FirstRow, b.FirstRow), Math.Min(a.FirstColumn, b.FirstColumn),
                                                           Math.Max(a.LastRow, b.LastRow), Math.Max(a.LastColumn, b.LastColumn)))
            End Get
        End Property

        Public ReadOnly Property Cells(row As Object, column As Object) As Global.Excel.Range
            Get
                Dim r = Convert.ToInt32(row), c = Convert.ToInt32(column)
                CheckCell(r, c)
                Return New Global.Excel.Range(Me, New Area(r, c, r, c))
            End Get
        End Property

        ''' <summary>One whole row.</summary>
        Public ReadOnly Property Rows(row As Object) As Global.Excel.Range
            Get
                Dim r = Convert.ToInt32(row)
                CheckCell(r, 1)
                Return New Global.Excel.Range(Me, New Area(r, 1, r, MaxColumn))
            End Get
        End Property

        ''' <summary>
        ''' Does nothing here, where Excel makes the sheet the active one.
        ''' </summary>
        Public Sub Activate()
        End Sub

        Public Sub Delete()
            If Book.SheetList.Count = 1 Then
                Throw New COMException("A workbook must contain at least one visible worksheet.", ErrorCodes.ApplicationDefined)
            End If
            ' The sheet goes at once, without the confirmation Excel asks for when DisplayAlerts
            ' is True.
            Book.SheetList.Remove(Me)
        End Sub

        Private Shared Sub CheckCell(row As Integer, column As Integer)
            If row < 1 OrElse row > MaxRow OrElse column < 1 OrElse column > MaxColumn Then
                Throw New COMException("Application-defined or object-defined error.", ErrorCodes.ApplicationDefined)
            End If
        End Sub

        Private Shared ReadOnly CellAddress As New Regex("^\$?([A-Za-z]{1,3})\$?([0-9]+)(?::\$?([A-Za-z]{1,3})\$?([0-9]+))?$")
        Private Shared ReadOnly RowAddress As New Regex("^\$?([0-9]+):\$?([0-9]+)$")

        Private Function Resolve(cell As Object) As Area
            Dim range = TryCast(cell, Global.Excel.Range)
            If range IsNot Nothing Then Return range.Area
            Dim text = TryCast(cell, String)
            If text IsNot Nothing Then
                text = text.Trim()
                Dim m = CellAddress.Match(text)
                If m.Success Then
                    Dim r1 = Integer.Parse(m.Groups(2).Value), c1 = ColumnNumber(m.Groups(1).Value)
                    Dim r2 = r1, c2 = c1
                    If m.Groups(3).Success Then r2 = Integer.Parse(m.Groups(4).Value) : c2 = ColumnNumber(m.Groups(3).Value)
                    CheckCell(r1, c1) : CheckCell(r2, c2)
                    Return New Area(r1, c1, r2, c2)
                End If
                m = RowAddress.Match(text)
                If m.Success Then
                    Dim r1 = Integer.Parse(m.Groups(1).Value), r2 = Integer.Parse(m.Groups(2).Value)
                    CheckCell(r1, 1) : CheckCell(r2, 1)
                    Return New Area(r1, 1, r2, MaxColumn)
                End If
                Dim named As Area
                ' Only names held by this sheet are found and column addresses such as "A:C" are
                ' not parsed, though Excel's Range takes both.
                If NamedAreas.TryGetValue(text, named) Then Return named
            End If
            Throw New COMException("Method 'Range' of object '_Worksheet' failed", ErrorCodes.ApplicationDefined)
        End Function

        Friend Shared Function ColumnNumber(letters As String) As Integer
            Dim n = 0
            For Each ch In letters.ToUpperInvariant()
                n = n * 26 + (AscW(ch) - AscW("A"c) + 1)
            Next
            Return n
        End Function

        Friend Shared Function ColumnLetters(column As Integer) As String
            Dim s = ""
            While column > 0
                Dim d = (column - 1) Mod 26
                s = ChrW(AscW("A"c) + d) & s
                column = (column - 1) \ 26
            End While
            Return s
        End Function

        Friend Shared Function CellKey(row As Integer, column As Integer) As Long
            Return CLng(row) * 1000 + column
        End Function

        Friend Function GetCell(row As Integer, column As Integer) As Cell
            Dim c As Cell = Nothing
            CellMap.TryGetValue(CellKey(row, column), c)
            Return c
        End Function

        Friend Function GetOrAddCell(row As Integer, column As Integer) As Cell
            Dim c = GetCell(row, column)
            If c Is Nothing Then
                c = New Cell()
                CellMap(CellKey(row, column)) = c
            End If
            Return c
        End Function

        Friend Function RowHeight(row As Integer) As Double
            Dim h As Double
            Return If(RowHeights.TryGetValue(row, h), h, DefaultRowHeight)
        End Function

        Friend Function ColumnWidth(column As Integer) As Double
            Dim w As Double
            Return If(ColumnWidths.TryGetValue(column, w), w, DefaultColumnWidth)
        End Function

        ''' <summary>Inserts count empty rows before the given row; what lies there and below moves down.</summary>
        Friend Sub InsertRows(at As Integer, count As Integer)
            ' Rows pushed past MaxRow are kept here, where Excel refuses an insert that would
            ' shift non-empty cells off the sheet.
            MoveRows(Function(r) If(r >= at, r + count, r))
            For i = 0 To Merges.Count - 1
                Dim m = Merges(i)
                If m.FirstRow >= at Then
                    m.FirstRow += count : m.LastRow += count
                ElseIf m.LastRow >= at Then
                    m.LastRow += count
                End If
                Merges(i) = m
            Next
            For Each key In NamedAreas.Keys.ToList()
                Dim a = NamedAreas(key)
                If a.FirstRow >= at Then a.FirstRow += count
                If a.LastRow >= at Then a.LastRow += count
                NamedAreas(key) = a
            Next
            ShiftFormulas(at, count, 0)
        End Sub

        ''' <summary>Deletes the rows first..last; what lies below moves up. Names and merged areas inside them go.</summary>
        Friend Sub DeleteRows(first As Integer, last As Integer)
            Dim count = last - first + 1
            For Each k In CellMap.Keys.Where(Function(x) x \ 1000 >= first AndAlso x \ 1000 <= last).ToList()
                CellMap.Remove(k)
            Next
            MoveRows(Function(r) If(r > last, r - count, r))
            Dim deleted = New Area(first, 1, last, MaxColumn)
            For i = Merges.Count - 1 To 0 Step -1
                Dim m = Merges(i)
                If m.FirstRow >= first AndAlso m.LastRow <= last Then
                    Merges.RemoveAt(i)
                Else
                    m.FirstRow = ShiftDeleted(m.FirstRow, first, last)
                    m.LastRow = ShiftDeleted(m.LastRow, first, last) - If(m.LastRow >= first AndAlso m.LastRow <= last, 1, 0)
                    Merges(i) = m
                End If
            Next
            For Each key In NamedAreas.Keys.ToList()
                Dim a = NamedAreas(key)
                If a.FirstRow >= first AndAlso a.LastRow <= last Then
                    NamedAreas.Remove(key)
                Else
                    a.LastRow = ShiftDeleted(a.LastRow, first, last) - If(a.LastRow >= first AndAlso a.LastRow <= last, 1, 0)
                    a.FirstRow = ShiftDeleted(a.FirstRow, first, last)
                    NamedAreas(key) = a
                End If
            Next
            ShiftFormulas(first, -count, last)
        End Sub

        Private Shared Function ShiftDeleted(row As Integer, first As Integer, last As Integer) As Integer
            If row > last Then Return row - (last - first + 1)
            If row >= first Then Return first
            Return row
        End Function

        Private Sub MoveRows(map As Func(Of Integer, Integer))
            Dim moved = CellMap.ToList()
            CellMap.Clear()
            For Each p In moved
                CellMap(CellKey(map(CInt(p.Key \ 1000)), CInt(p.Key Mod 1000))) = p.Value
            Next
            Dim heights = RowHeights.ToList()
            RowHeights.Clear()
            For Each p In heights
                RowHeights(map(p.Key)) = p.Value
            Next
        End Sub

        ''' <summary>Moves the row numbers of the references to this sheet, in the formulas of every sheet.</summary>
        Private Sub ShiftFormulas(at As Integer, delta As Integer, lastDeleted As Integer)
            For Each sheet In Book.SheetList
                For Each c In sheet.CellMap.Values.Where(Function(x) x.Formula IsNot Nothing)
                    ' Only single-cell references are rewritten, so whole-row references such as
                    ' "3:10" stay as written, while Excel moves them too.
                    c.Formula = Formulas.MapA1(c.Formula,
                        Function(refSheet, row, absolute)
                            Dim target = If(refSheet Is Nothing, sheet, Book.SheetList.FirstOrDefault(Function(s) String.Equals(s.Name, refSheet, StringComparison.OrdinalIgnoreCase)))
                            If target IsNot Me Then Return row
                            If delta > 0 Then Return If(row >= at, row + delta, row)
                            ' A reference to a deleted row points afterwards at the first row
                            ' below the deleted block, where Excel turns it into #REF!.
                            Return ShiftDeleted(row, at, lastDeleted)
                        End Function)
                Next
            Next
        End Sub
    End Class

    Public Class Range
        Private ReadOnly sheet As Worksheet
        Friend ReadOnly Area As Area

        Friend Sub New(sheet As Worksheet, area As Area)
            Me.sheet = sheet
            Me.Area = area
        End Sub

        Private ReadOnly Property IsWholeRows As Boolean
            Get
                Return Area.FirstColumn = 1 AndAlso Area.LastColumn = Worksheet.MaxColumn
            End Get
        End Property

        Private Iterator Function AllCells() As IEnumerable(Of Cell)
            Dim lastColumn = Area.LastColumn
            If IsWholeRows Then lastColumn = Math.Max(1, sheet.CellMap.Keys.Select(Function(k) CInt(k Mod 1000)).DefaultIfEmpty(1).Max())
            For r = Area.FirstRow To Area.LastRow
                For c = Area.FirstColumn To lastColumn
                    Yield sheet.GetOrAddCell(r, c)
                Next
            Next
        End Function

        Public ReadOnly Property Row As Integer
            Get
                Return Area.FirstRow
            End Get
        End Property

        Public ReadOnly Property Column As Integer
            Get
                Return Area.FirstColumn
            End Get
        End Property

        ''' <summary>The first cell's value: a Double for a number, a String for text, Nothing when empty.</summary>
        Public Property Value As Object
            Get
                ' Only the first cell's value comes back, where Excel gives a two-dimensional
                ' array for a multi-cell range, and a formula cell gives Nothing, not its computed
                ' result.
                Dim c = sheet.GetCell(Area.FirstRow, Area.FirstColumn)
                Return If(c Is Nothing, Nothing, c.Value)
            End Get
            Set(value As Object)
                For Each c In AllCells()
                    SetValue(c, value)
                Next
            End Set
        End Property

        ''' <summary>A string that starts with "=" is a formula; text that reads as a number becomes a number, unless the
        ''' cell is formatted as text ("@").</summary>
        Private Shared Sub SetValue(c As Cell, value As Object)
            c.Formula = Nothing
            Dim text = TryCast(value, String)
            If text IsNot Nothing Then
                If c.NumberFormat = "@" Then
                    c.Value = text
                ElseIf text.StartsWith("=") Then
                    c.Formula = text
                    c.Value = Nothing
                Else
                    Dim number As Double
                    ' Only numbers are read from text; Excel also turns date text and "TRUE" or
                    ' "FALSE" into dates and booleans.
                    If text.Trim().Length > 0 AndAlso Double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, number) Then
                        c.Value = number
                    Else
                        c.Value = If(text.Length = 0, Nothing, text)
                    End If
                End If
            ElseIf value Is Nothing OrElse TypeOf value Is DBNull Then
                c.Value = Nothing
            ElseIf TypeOf value Is Boolean Then
                c.Value = value
            ElseIf TypeOf value Is DateTime Then
                ' A date is kept as its serial number, so Value then reads a Double, where Excel
                ' gives back a date.
                c.Value = CDate(value).ToOADate()
            ElseIf TypeOf value Is IConvertible Then
                c.Value = Convert.ToDouble(value, CultureInfo.InvariantCulture)
            Else
                c.Value = value.ToString()
            End If
        End Sub

        Public Property Formula As Object
            Get
                Dim c = sheet.GetCell(Area.FirstRow, Area.FirstColumn)
                If c Is Nothing Then Return ""
                If c.Formula IsNot Nothing Then Return c.Formula
                Return If(c.Value Is Nothing, "", Convert.ToString(c.Value, CultureInfo.InvariantCulture))
            End Get
            Set(value As Object)
                For Each c In AllCells()
                    SetValue(c, If(TypeOf value Is String, value, Convert.ToString(value, CultureInfo.InvariantCulture)))
                Next
            End Set
        End Property

        ''' <summary>The first cell as shown: numbers through the number format; formulas, not computed, show nothing.</summary>
        Public ReadOnly Property Text As String
            Get
                Dim c = sheet.GetCell(Area.FirstRow, Area.FirstColumn)
                If c Is Nothing OrElse c.Value Is Nothing Then Return ""
                If TypeOf c.Value Is Double Then
                    Dim d = CDbl(c.Value)
                    If c.NumberFormat = "General" OrElse c.NumberFormat = "@" Then Return d.ToString("G10", CultureInfo.CurrentCulture)
                    Try
                        ' The format is applied as a .NET format string, which does not read
                        ' Excel's date and time codes.
                        Return d.ToString(c.NumberFormat, CultureInfo.CurrentCulture)
                    Catch ex As FormatException
                        Return d.ToString("G10", CultureInfo.CurrentCulture)
                    End Try
                End If
                If TypeOf c.Value Is Boolean Then Return If(CBool(c.Value), "TRUE", "FALSE")
                Return CStr(c.Value)
            End Get
        End Property

        Public Property NumberFormat As Object
            Get
                Dim c = sheet.GetCell(Area.FirstRow, Area.FirstColumn)
                Return If(c Is Nothing, "General", c.NumberFormat)
            End Get
            Set(value As Object)
                For Each c In AllCells()
                    c.NumberFormat = CStr(value)
                Next
            End Set
        End Property

        Public ReadOnly Property Borders As Borders
            Get
                Return New Borders(AllCells().ToList())
            End Get
        End Property

        ''' <summary>Height in points of the range's rows.</summary>
        Public ReadOnly Property Height As Double
            Get
                Return Enumerable.Range(Area.FirstRow, Area.LastRow - Area.FirstRow + 1).Sum(Function(r) sheet.RowHeight(r))
            End Get
        End Property

        Public ReadOnly Property Width As Double
            Get
                Return Enumerable.Range(Area.FirstColumn, Area.LastColumn - Area.FirstColumn + 1).Sum(Function(c) sheet.ColumnWidth(c))
            End Get
        End Property

        ''' <summary>Distance in points from the sheet's left edge.</summary>
        Public ReadOnly Property Left As Double
            Get
                Return Enumerable.Range(1, Area.FirstColumn - 1).Sum(Function(c) sheet.ColumnWidth(c))
            End Get
        End Property

        Public ReadOnly Property Top As Double
            Get
                Return Enumerable.Range(1, Area.FirstRow - 1).Sum(Function(r) sheet.RowHeight(r))
            End Get
        End Property

        ''' <summary>Inserts as many rows as the range has, before its first row (whole rows only).</summary>
        Public Sub Insert()
            If Not IsWholeRows Then Throw New NotSupportedException("The Excel stand-in inserts whole rows only.")
            sheet.InsertRows(Area.FirstRow, Area.LastRow - Area.FirstRow + 1)
        End Sub

        ''' <summary>Deletes the range's rows (whole rows only).</summary>
        Public Sub Delete()
            If Not IsWholeRows Then Throw New NotSupportedException("The Excel stand-in deletes whole rows only.")
            sheet.DeleteRows(Area.FirstRow, Area.LastRow)
        End Sub

        ''' <summary>Merges the range into one cell, keeping the value of its first cell.</summary>
        Public Sub Merge()
            If Area.FirstRow = Area.LastRow AndAlso Area.FirstColumn = Area.LastColumn Then Return
            Dim span = Area
            sheet.Merges.RemoveAll(Function(m) m.Intersects(span))
            sheet.Merges.Add(span)
            For r = span.FirstRow To span.LastRow
                For c = span.FirstColumn To span.LastColumn
                    If r <> span.FirstRow OrElse c <> span.FirstColumn Then
                        Dim cell = sheet.GetCell(r, c)
                        ' Other cells are cleared without the warning Excel shows, when
                        ' DisplayAlerts is True, that only the upper-left value stays.
                        If cell IsNot Nothing Then cell.Value = Nothing : cell.Formula = Nothing
                    End If
                Next
            Next
        End Sub

        ''' <summary>Splits every merged area the range touches.</summary>
        Public Sub UnMerge()
            Dim span = Area
            sheet.Merges.RemoveAll(Function(m) m.Intersects(span))
        End Sub
    End Class

    Public Class Borders
        Private ReadOnly cells As List(Of Cell)

        Friend Sub New(cells As List(Of Cell))
            Me.cells = cells
        End Sub

        ''' <summary>The line style of the cells' edges (1 = xlContinuous, -4142 = xlLineStyleNone).</summary>
        Public Property LineStyle As Object
            Get
                ' A cell without borders reads 0, where Excel gives xlLineStyleNone (-4142), and
                ' mixed cells give the first cell's style rather than Null.
                Return If(cells.Count = 0, 0, cells(0).LineStyle)
            End Get
            Set(value As Object)
                Dim style = Convert.ToInt32(value)
                For Each c In cells
                    c.LineStyle = If(style = -4142, 0, style)
                Next
            End Set
        End Property
    End Class

    Public Class Shapes
        Friend ReadOnly Pictures As New List(Of Tuple(Of String, Double, Double, Double, Double))

        Public ReadOnly Property Count As Integer
            Get
                Return Pictures.Count
            End Get
        End Property

        ''' <summary>Places a picture file at a position and size given in points.</summary>
        Public Sub AddPicture(fileName As String, linkToFile As Object, saveWithDocument As Object, left As Double, top As Double, width As Double, height As Double)
            If Not IO.File.Exists(fileName) Then
                Throw New COMException("The specified file wasn't found.", ErrorCodes.ApplicationDefined)
            End If
            ' Returns nothing and ignores linkToFile and saveWithDocument, unlike Excel's
            ' AddPicture, which returns the new Shape.
            Pictures.Add(Tuple.Create(fileName, left, top, width, height))
        End Sub
    End Class

End Namespace
