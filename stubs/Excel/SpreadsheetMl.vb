' Part of the Excel stand-in: reads and writes workbooks as Excel 2003 XML (SpreadsheetML), the plain text format
' Excel 2003 and later open and save, whatever the file's extension. Kept: sheets, cell values (text, numbers,
' booleans), formulas (R1C1 in the file, A1 in memory), number formats, cell borders, bold, horizontal
' alignment, merged cells, row heights, column widths and workbook names referring to a cell or an area.
Imports System.Globalization
Imports System.IO
Imports System.Text
Imports System.Text.RegularExpressions
Imports System.Xml

Namespace Excel

    ''' <summary>
    ''' A style's ss:Parent is not followed here, so inherited settings are lost, where Excel
    ''' applies the parent style first.
    ''' </summary>
    Friend Module SpreadsheetMl
        Private Const Ss As String = "urn:schemas-microsoft-com:office:spreadsheet"

        Public Sub Load(book As Workbook, fileName As String)
            Dim doc = New XmlDocument()
            Try
                doc.Load(fileName)
            Catch ex As XmlException
                Throw New Runtime.InteropServices.COMException("The file '" & fileName & "' is not in a format the Excel stand-in reads (Excel 2003 XML).", ErrorCodes.ApplicationDefined)
            End Try
            Dim ns = New XmlNamespaceManager(doc.NameTable)
            ns.AddNamespace("ss", Ss)
            Dim styles = New Dictionary(Of String, Cell)
            For Each style As XmlElement In doc.SelectNodes("/ss:Workbook/ss:Styles/ss:Style", ns)
                Dim f = New Cell()
                Dim numberFormat = TryCast(style.SelectSingleNode("ss:NumberFormat", ns), XmlElement)
                If numberFormat IsNot Nothing AndAlso numberFormat.HasAttribute("Format", Ss) Then f.NumberFormat = FromFileFormat(numberFormat.GetAttribute("Format", Ss))
                ' Any continuous border edge gives the whole cell a single border style here, and
                ' line weight, colour and the other edges' styles are dropped, all of which Excel
                ' keeps.
                If style.SelectSingleNode("ss:Borders/ss:Border[@ss:LineStyle='Continuous']", ns) IsNot Nothing Then f.LineStyle = 1
                ' Of the font only bold is kept; Excel also reads its name, size, colour and
                ' italics.
                If style.SelectSingleNode("ss:Font[@ss:Bold='1']", ns) IsNot Nothing Then f.Bold = True
                Dim alignment = TryCast(style.SelectSingleNode("ss:Alignment", ns), XmlElement)
                If alignment IsNot Nothing AndAlso alignment.HasAttribute("Horizontal", Ss) Then f.Alignment = alignment.GetAttribute("Horizontal", Ss)
                styles(style.GetAttribute("ID", Ss)) = f
            Next
            For Each ws As XmlElement In doc.SelectNodes("/ss:Workbook/ss:Worksheet", ns)
                Dim sheet = New Worksheet(book, ws.GetAttribute("Name", Ss))
                book.SheetList.Add(sheet)
                Dim column = 0
                For Each col As XmlElement In ws.SelectNodes("ss:Table/ss:Column", ns)
                    column = If(col.HasAttribute("Index", Ss), Integer.Parse(col.GetAttribute("Index", Ss)), column + 1)
                    Dim span = If(col.HasAttribute("Span", Ss), Integer.Parse(col.GetAttribute("Span", Ss)), 0)
                    If col.HasAttribute("Width", Ss) Then
                        For i = 0 To span
                            sheet.ColumnWidths(column + i) = Double.Parse(col.GetAttribute("Width", Ss), CultureInfo.InvariantCulture)
                        Next
                    End If
                    column += span
                Next
                Dim row = 0
                For Each rowElement As XmlElement In ws.SelectNodes("ss:Table/ss:Row", ns)
                    row = If(rowElement.HasAttribute("Index", Ss), Integer.Parse(rowElement.GetAttribute("Index", Ss)), row + 1)
                    If rowElement.HasAttribute("Height", Ss) Then sheet.RowHeights(row) = Double.Parse(rowElement.GetAttribute("Height", Ss), CultureInfo.InvariantCulture)
                    column = 0
                    For Each cellElement As XmlElement In rowElement.SelectNodes("ss:Cell", ns)
                        column = If(cellElement.HasAttribute("Index", Ss), Integer.Parse(cellElement.GetAttribute("Index", Ss)), column + 1)
                        Dim cell = sheet.GetOrAddCell(row, column)
                        Dim f As Cell = Nothing
                        If styles.TryGetValue(cellElement.GetAttribute("StyleID", Ss), f) Then
                            cell.NumberFormat = f.NumberFormat : cell.LineStyle = f.LineStyle : cell.Bold = f.Bold : cell.Alignment = f.Alignment
                        End If
                        Dim data = TryCast(cellElement.SelectSingleNode("ss:Data", ns), XmlElement)
                        If data IsNot Nothing Then
                            Select Case data.GetAttribute("Type", Ss)
                                Case "Number" : cell.Value = Double.Parse(data.InnerText, CultureInfo.InvariantCulture)
                                Case "Boolean" : cell.Value = data.InnerText = "1"
                                Case "DateTime" : cell.Value = DateTime.Parse(data.InnerText, CultureInfo.InvariantCulture).ToOADate()
                                Case Else : cell.Value = data.InnerText
                            End Select
                        End If
                        If cellElement.HasAttribute("Formula", Ss) Then cell.Formula = Formulas.ToA1(cellElement.GetAttribute("Formula", Ss), row, column)
                        Dim across = If(cellElement.HasAttribute("MergeAcross", Ss), Integer.Parse(cellElement.GetAttribute("MergeAcross", Ss)), 0)
                        Dim down = If(cellElement.HasAttribute("MergeDown", Ss), Integer.Parse(cellElement.GetAttribute("MergeDown", Ss)), 0)
                        If across > 0 OrElse down > 0 Then sheet.Merges.Add(New Area(row, column, row + down, column + across))
                        column += across
                    Next
                Next
                For Each named As XmlElement In ws.SelectNodes("ss:Names/ss:NamedRange", ns)
                    AddName(book, sheet, named)
                Next
            Next
            For Each named As XmlElement In doc.SelectNodes("/ss:Workbook/ss:Names/ss:NamedRange", ns)
                ' Workbook-level names land on the sheet they point into, and Save writes every
                ' name at workbook level, so a sheet-scoped name in the file loses its scope,
                ' which Excel keeps.
                AddName(book, Nothing, named)
            Next
            If book.SheetList.Count = 0 Then
                Throw New Runtime.InteropServices.COMException("The file '" & fileName & "' holds no worksheet.", ErrorCodes.ApplicationDefined)
            End If
        End Sub

        Private ReadOnly RefersTo As New Regex("^=(?:'((?:[^']|'')+)'|([^!]+))!R([0-9]+)C([0-9]+)(?::R([0-9]+)C([0-9]+))?$")

        Private Sub AddName(book As Workbook, sheet As Worksheet, named As XmlElement)
            Dim m = RefersTo.Match(named.GetAttribute("RefersTo", Ss))
            ' Names that refer to a constant, a formula or several areas are dropped here, while
            ' Excel keeps them.
            If Not m.Success Then Return
            Dim sheetName = If(m.Groups(1).Success, m.Groups(1).Value.Replace("''", "'"), m.Groups(2).Value)
            Dim target = book.SheetList.FirstOrDefault(Function(s) String.Equals(s.Name, sheetName, StringComparison.OrdinalIgnoreCase))
            If target Is Nothing Then Return
            Dim r1 = Integer.Parse(m.Groups(3).Value), c1 = Integer.Parse(m.Groups(4).Value)
            Dim r2 = If(m.Groups(5).Success, Integer.Parse(m.Groups(5).Value), r1), c2 = If(m.Groups(6).Success, Integer.Parse(m.Groups(6).Value), c1)
            target.NamedAreas(named.GetAttribute("Name", Ss)) = New Area(r1, c1, r2, c2)
        End Sub

        ''' <summary>SpreadsheetML writes a few formats by name.</summary>
        Private Function FromFileFormat(format As String) As String
            Select Case format
                Case "General Number" : Return "General"
                Case "Percent" : Return "0.00%"
                Case "Fixed" : Return "0.00"
                Case "Standard" : Return "#,##0.00"
                ' Other named formats Excel may write, such as "Short Date" or "Currency", are
                ' kept as their names here rather than turned into format codes.
                Case Else : Return format
            End Select
        End Function

        Public Sub Save(book As Workbook, fileName As String)
            Dim styleIds = New Dictionary(Of String, String)
            Dim styleXml = New StringBuilder()
            Dim settings = New XmlWriterSettings() With {.Indent = True, .Encoding = New UTF8Encoding(False)}
            Using w = XmlWriter.Create(fileName, settings)
                w.WriteStartDocument()
                w.WriteProcessingInstruction("mso-application", "progid=""Excel.Sheet""")
                w.WriteStartElement("", "Workbook", Ss)
                w.WriteAttributeString("xmlns", "ss", Nothing, Ss)
                w.WriteAttributeString("xmlns", "x", Nothing, "urn:schemas-microsoft-com:office:excel")
                ' Styles: one per distinct cell format.
                w.WriteStartElement("", "Styles", Ss)
                Dim formats = New List(Of Cell)
                For Each sheet In book.SheetList
                    For Each c In sheet.CellMap.Values
                        If StyleId(formats, c, False) Is Nothing Then formats.Add(c)
                    Next
                Next
                For i = 0 To formats.Count - 1
                    Dim f = formats(i)
                    w.WriteStartElement("", "Style", Ss)
                    w.WriteAttributeString("ss", "ID", Ss, "s" & (21 + i))
                    If f.Alignment IsNot Nothing Then
                        w.WriteStartElement("", "Alignment", Ss) : w.WriteAttributeString("ss", "Horizontal", Ss, f.Alignment) : w.WriteEndElement()
                    End If
                    If f.LineStyle <> 0 Then
                        w.WriteStartElement("", "Borders", Ss)
                        For Each position In {"Bottom", "Left", "Right", "Top"}
                            w.WriteStartElement("", "Border", Ss)
                            w.WriteAttributeString("ss", "Position", Ss, position)
                            w.WriteAttributeString("ss", "LineStyle", Ss, "Continuous")
                            w.WriteAttributeString("ss", "Weight", Ss, "1")
                            w.WriteEndElement()
                        Next
                        w.WriteEndElement()
                    End If
                    If f.Bold Then
                        w.WriteStartElement("", "Font", Ss) : w.WriteAttributeString("ss", "Bold", Ss, "1") : w.WriteEndElement()
                    End If
                    If f.NumberFormat <> "General" Then
                        w.WriteStartElement("", "NumberFormat", Ss) : w.WriteAttributeString("ss", "Format", Ss, f.NumberFormat) : w.WriteEndElement()
                    End If
                    w.WriteEndElement()
                Next
                w.WriteEndElement()
                ' Names, all at workbook level.
                Dim names = book.SheetList.SelectMany(Function(s) s.NamedAreas.Select(Function(n) Tuple.Create(n.Key, s, n.Value))).ToList()
                If names.Count > 0 Then
                    w.WriteStartElement("", "Names", Ss)
                    For Each n In names
                        Dim a = n.Item3
                        Dim reference = "R" & a.FirstRow & "C" & a.FirstColumn
                        If a.LastRow <> a.FirstRow OrElse a.LastColumn <> a.FirstColumn Then reference &= ":R" & a.LastRow & "C" & a.LastColumn
                        w.WriteStartElement("", "NamedRange", Ss)
                        w.WriteAttributeString("ss", "Name", Ss, n.Item1)
                        w.WriteAttributeString("ss", "RefersTo", Ss, "='" & n.Item2.Name.Replace("'", "''") & "'!" & reference)
                        w.WriteEndElement()
                    Next
                    w.WriteEndElement()
                End If
                For Each sheet In book.SheetList
                    w.WriteStartElement("", "Worksheet", Ss)
                    w.WriteAttributeString("ss", "Name", Ss, sheet.Name)
                    w.WriteStartElement("", "Table", Ss)
                    For Each col In sheet.ColumnWidths.OrderBy(Function(p) p.Key)
                        w.WriteStartElement("", "Column", Ss)
                        w.WriteAttributeString("ss", "Index", Ss, col.Key.ToString(CultureInfo.InvariantCulture))
                        w.WriteAttributeString("ss", "Width", Ss, col.Value.ToString(CultureInfo.InvariantCulture))
                        w.WriteEndElement()
                    Next
                    Dim rows = sheet.CellMap.Keys.Select(Function(k) CInt(k \ 1000)).Union(sheet.RowHeights.Keys).Distinct().OrderBy(Function(r) r)
                    For Each row In rows
                        w.WriteStartElement("", "Row", Ss)
                        w.WriteAttributeString("ss", "Index", Ss, row.ToString(CultureInfo.InvariantCulture))
                        Dim height As Double
                        If sheet.RowHeights.TryGetValue(row, height) Then w.WriteAttributeString("ss", "Height", Ss, height.ToString(CultureInfo.InvariantCulture))
                        Dim r = row
                        Dim skipTo = 0
                        For Each p In sheet.CellMap.Where(Function(x) x.Key \ 1000 = r).OrderBy(Function(x) x.Key)
                            Dim column = CInt(p.Key Mod 1000)
                            Dim c = p.Value
                            Dim merge = sheet.Merges.Where(Function(m) m.FirstRow = r AndAlso m.FirstColumn = column).ToList()
                            Dim covered = sheet.Merges.Any(Function(m) m.FirstRow <= r AndAlso r <= m.LastRow AndAlso m.FirstColumn <= column AndAlso column <= m.LastColumn AndAlso Not (m.FirstRow = r AndAlso m.FirstColumn = column))
                            If covered OrElse (c.IsEmpty() AndAlso merge.Count = 0) Then Continue For
                            w.WriteStartElement("", "Cell", Ss)
                            w.WriteAttributeString("ss", "Index", Ss, column.ToString(CultureInfo.InvariantCulture))
                            Dim id = StyleId(formats, c, True)
                            If id IsNot Nothing Then w.WriteAttributeString("ss", "StyleID", Ss, id)
                            If merge.Count > 0 Then
                                If merge(0).LastColumn > column Then w.WriteAttributeString("ss", "MergeAcross", Ss, (merge(0).LastColumn - column).ToString(CultureInfo.InvariantCulture))
                                If merge(0).LastRow > r Then w.WriteAttributeString("ss", "MergeDown", Ss, (merge(0).LastRow - r).ToString(CultureInfo.InvariantCulture))
                            End If
                            ' A formula set through Range has no value here, so its cell is
                            ' written without ss:Data, where Excel writes the computed result.
                            If c.Formula IsNot Nothing Then w.WriteAttributeString("ss", "Formula", Ss, Formulas.ToR1C1(c.Formula, r, column))
                            If c.Value IsNot Nothing Then
                                w.WriteStartElement("", "Data", Ss)
                                If TypeOf c.Value Is Double Then
                                    w.WriteAttributeString("ss", "Type", Ss, "Number")
                                    w.WriteString(CDbl(c.Value).ToString("R", CultureInfo.InvariantCulture))
                                ElseIf TypeOf c.Value Is Boolean Then
                                    w.WriteAttributeString("ss", "Type", Ss, "Boolean")
                                    w.WriteString(If(CBool(c.Value), "1", "0"))
                                Else
                                    w.WriteAttributeString("ss", "Type", Ss, "String")
                                    w.WriteString(CStr(c.Value))
                                End If
                                w.WriteEndElement()
                            End If
                            w.WriteEndElement()
                        Next
                        w.WriteEndElement()
                    Next
                    w.WriteEndElement()
                    w.WriteEndElement()
                Next
                w.WriteEndElement()
            End Using
        End Sub

        ''' <summary>The style of a cell's format among those listed (Nothing for the default format).</summary>
        Private Function StyleId(formats As List(Of Cell), c As Cell, mustExist As Boolean) As String
            If c.NumberFormat = "General" AndAlso c.LineStyle = 0 AndAlso Not c.Bold AndAlso c.Alignment Is Nothing Then Return If(mustExist, Nothing, "")
            Dim i = formats.FindIndex(Function(f) f.NumberFormat = c.NumberFormat AndAlso f.LineStyle = c.LineStyle AndAlso f.Bold = c.Bold AndAlso f.Alignment = c.Alignment)
            Return If(i < 0, Nothing, "s" & (21 + i))
        End Function
    End Module

    ''' <summary>Cell references inside formulas, outside string literals.</summary>
    Friend Module Formulas
        Private ReadOnly A1 As New Regex("(?<![A-Za-z0-9_.$])(?:((?:'(?:[^']|'')+'|[A-Za-z_][A-Za-z0-9_.\-]*))!)?(\$?)([A-Z]{1,3})(\$?)([0-9]+)(?![A-Za-z0-9_(])")
        Private ReadOnly R1C1 As New Regex("(?<![A-Za-z0-9_.])R(\[-?[0-9]+\]|[0-9]+)?C(\[-?[0-9]+\]|[0-9]+)?(?![A-Za-z0-9_(\[])")

        Private Function OutsideStrings(formula As String, map As Func(Of String, String)) As String
            Dim parts = formula.Split(""""c)
            For i = 0 To parts.Length - 1 Step 2
                parts(i) = map(parts(i))
            Next
            Return String.Join("""", parts)
        End Function

        ''' <summary>Rewrites the row number of each A1 reference: map(sheet name or Nothing, row, absolute) gives the new row.</summary>
        Public Function MapA1(formula As String, map As Func(Of String, Integer, Boolean, Integer)) As String
            Return OutsideStrings(formula, Function(part) A1.Replace(part,
                Function(m)
                    Dim sheet = If(m.Groups(1).Success, m.Groups(1).Value.Trim("'"c).Replace("''", "'"), Nothing)
                    Dim row = map(sheet, Integer.Parse(m.Groups(5).Value), m.Groups(4).Value = "$")
                    Return If(m.Groups(1).Success, m.Groups(1).Value & "!", "") & m.Groups(2).Value & m.Groups(3).Value & m.Groups(4).Value & row.ToString(CultureInfo.InvariantCulture)
                End Function))
        End Function

        ''' <summary>A1 to R1C1 as the file holds it, relative to the formula's cell.</summary>
        Public Function ToR1C1(formula As String, row As Integer, column As Integer) As String
            Return OutsideStrings(formula, Function(part) A1.Replace(part,
                Function(m)
                    Dim r = Integer.Parse(m.Groups(5).Value), c = Worksheet.ColumnNumber(m.Groups(3).Value)
                    Dim rowPart = If(m.Groups(4).Value = "$", "R" & r, If(r = row, "R", "R[" & (r - row) & "]"))
                    Dim columnPart = If(m.Groups(2).Value = "$", "C" & c, If(c = column, "C", "C[" & (c - column) & "]"))
                    Return If(m.Groups(1).Success, m.Groups(1).Value & "!", "") & rowPart & columnPart
                End Function))
        End Function

        ''' <summary>R1C1 from the file to A1, relative to the formula's cell.</summary>
        Public Function ToA1(formula As String, row As Integer, column As Integer) As String
            Return OutsideStrings(formula, Function(part) R1C1.Replace(part,
                Function(m)
                    Dim rowText = m.Groups(1).Value, columnText = m.Groups(2).Value
                    Dim rowPart = If(rowText.StartsWith("["), (row + Integer.Parse(rowText.Trim("["c, "]"c))).ToString(CultureInfo.InvariantCulture),
                                  If(rowText = "", row.ToString(CultureInfo.InvariantCulture), "$" & rowText))
                    Dim columnPart = If(columnText.StartsWith("["), Worksheet.ColumnLetters(column + Integer.Parse(columnText.Trim("["c, "]"c))),
                                     If(columnText = "", Worksheet.ColumnLetters(column), "$" & Worksheet.ColumnLetters(Integer.Parse(columnText))))
                    Return columnPart & rowPart
                End Function))
        End Function
    End Module

End Namespace
