/*
 * Stand-in for AutoCAD's drawing files and linetype files (Database.SaveAs, ReadDwgFile, LoadLineTypeFile,
 * DwgVersion, DatabaseIOEventArgs/Handler), written from the add-in's callers. Real DWG cannot be read here: a
 * "drawing" is the stand-in's own plain text file:
 *     VELLARA-STANDIN-DRAWING 1
 *     HEADER            then the header fields (handle seed, table ids, current layer/styles, summary info)
 *     OBJECT <class> <handle> <owner handle>   then the object's fields (DwgOutFields), one "tag value" per line
 *     END
 * Erased objects are not written. A file in another format cannot be read (eNotImplementedYet, which the add-in
 * reports as a drawing of a later version); a file held by another process gives eFileSharingViolation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion
    {
        AC1024 = 29,
        AC1027 = 31,
        AC1032 = 33,
        Current = 33,
        Newest = 33,
    }

    public delegate void DatabaseIOEventHandler(object sender, DatabaseIOEventArgs e);

    public class DatabaseIOEventArgs : EventArgs
    {
        public DatabaseIOEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }

    public sealed partial class Database
    {
        private const string FileSignature = "VELLARA-STANDIN-DRAWING 1";

        /// <summary>
        /// The version argument is ignored, and the file is written in this stub's own text format.
        /// AutoCAD writes a real DWG in the requested version, so files from either one cannot be
        /// opened by the other.
        /// </summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException(nameof(fileName));
            BeginSave?.Invoke(this, new DatabaseIOEventArgs(fileName));
            var text = new StringWriter(CultureInfo.InvariantCulture) { NewLine = "\n" };
            text.WriteLine(FileSignature);
            text.WriteLine("HEADER");
            var header = new DwgFiler(DwgFilerType.FileFiler);
            HeaderOut(header);
            header.WriteText(text);
            foreach (DBObject obj in Objects.Values.Where(o => !o.IsErased).OrderBy(o => o.handle))
            {
                text.WriteLine("OBJECT " + obj.GetType().FullName + " " + obj.Handle + " " + (obj.OwnerId.IsValid ? obj.OwnerId.Handle.ToString() : "0"));
                obj.FileOut(DwgFilerType.FileFiler).WriteText(text);
                text.WriteLine("END");
            }
            try
            {
                File.WriteAllText(fileName, text.ToString(), new UTF8Encoding(false));
            }
            catch (IOException e) when (IsSharingViolation(e))
            {
                throw new Runtime.Exception(ErrorStatus.FileSharingViolation, e.Message);
            }
            Filename = fileName;
        }

        /// <summary>
        /// The allowCPConversion and password arguments are ignored. Only the text format written
        /// by SaveAs can be read; a real DWG, which AutoCAD would open, fails here with
        /// eNotImplementedYet.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare fileSharing, bool allowCPConversion, string password)
        {
            if (!File.Exists(fileName))
            {
                throw new Runtime.Exception(ErrorStatus.FileNotFound, fileName);
            }
            string[] lines;
            try
            {
                using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, fileSharing))
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    lines = reader.ReadToEnd().Split('\n');
                }
            }
            catch (IOException e) when (IsSharingViolation(e))
            {
                throw new Runtime.Exception(ErrorStatus.FileSharingViolation, e.Message);
            }
            if (lines.Length < 2 || lines[0].TrimEnd('\r') != FileSignature || lines[1].TrimEnd('\r') != "HEADER")
            {
                throw new Runtime.Exception(ErrorStatus.NotImplementedYet, "Not a drawing of this stand-in: " + fileName);
            }
            Objects.Clear();
            Transactions.Clear();
            var header = new DwgFiler(DwgFilerType.FileFiler);
            var read = new List<KeyValuePair<DBObject, DwgFiler>>();
            var owners = new Dictionary<DBObject, long>();
            DwgFiler current = header;
            DBObject currentObject = null;
            for (int i = 2; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd('\r');
                if (line.StartsWith("OBJECT ", StringComparison.Ordinal))
                {
                    string[] parts = line.Split(' ');
                    Type type = typeof(DBObject).Assembly.GetType(parts[1])
                        ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(parts[1])).FirstOrDefault(t => t != null)
                        ?? throw new Runtime.Exception(ErrorStatus.BadDwgFile, "Unknown class " + parts[1]);
                    currentObject = (DBObject)Activator.CreateInstance(type, true);
                    AddObject(currentObject, Convert.ToInt64(parts[2], 16));
                    owners[currentObject] = Convert.ToInt64(parts[3], 16);
                    current = new DwgFiler(DwgFilerType.FileFiler);
                    read.Add(new KeyValuePair<DBObject, DwgFiler>(currentObject, current));
                }
                else if (line == "END")
                {
                    current = null;
                }
                else if (line.Length > 0)
                {
                    (current ?? throw new Runtime.Exception(ErrorStatus.BadDwgFile, "Line " + (i + 1))).ReadTextLine(line);
                }
            }
            Func<long, ObjectId> resolve = handle => Objects.TryGetValue(handle, out DBObject obj) ? obj.ObjectId : ObjectId.Null;
            foreach (var pair in read)
            {
                pair.Value.ResolveHandle = resolve;
                pair.Value.ResolveHandles();
                pair.Key.ownerId = resolve(owners[pair.Key]);
                pair.Key.FileIn(pair.Value);
            }
            header.ResolveHandle = resolve;
            header.ResolveHandles();
            HeaderIn(header);
            Filename = fileName;
        }

        private static bool IsSharingViolation(IOException e) =>
            !(e is FileNotFoundException || e is DirectoryNotFoundException || e is PathTooLongException || e is EndOfStreamException);

        /// <summary>
        /// Adds the linetype name from the .lin file (a path, or a file beside the stand-in, or the linetypes of
        /// acad.lin/acadiso.lin the stand-in holds); a name missing from the file gives ErrorStatus 162.
        /// </summary>
        public void LoadLineTypeFile(string ltName, string filename)
        {
            var table = (LinetypeTable)LinetypeTableId.Object;
            if (table.Has(ltName))
            {
                throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, ltName);
            }
            // When the file is found neither at the given path nor beside the stub, the built-in
            // linetypes below are used instead of failing. AutoCAD searches its support paths for
            // the file and fails if it is not found.
            string path = File.Exists(filename) ? filename : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filename ?? "");
            string[] lines = File.Exists(path) ? File.ReadAllLines(path) : StandardLinetypes.Split('\n');
            for (int i = 0; i < lines.Length - 1; i++)
            {
                string line = lines[i].Trim();
                if (!line.StartsWith("*", StringComparison.Ordinal))
                {
                    continue;
                }
                int comma = line.IndexOf(',');
                string name = comma < 0 ? line.Substring(1) : line.Substring(1, comma - 1);
                if (!string.Equals(name.Trim(), ltName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                double[] dashes = lines[i + 1].Trim().Split(',').Skip(1)
                    .Select(s => double.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
                var record = new LinetypeTableRecord { Name = name.Trim(), AsciiDescription = comma < 0 ? "" : line.Substring(comma + 1), Dashes = dashes };
                table.NoteChange();
                AddObject(record, table);
                table.Attach(record);
                return;
            }
            throw new Runtime.Exception(ErrorStatus.UndefinedLineType, ltName);
        }

        /// <summary>The simple linetypes of the standard linetype file, in its format.</summary>
        private const string StandardLinetypes =
            "*BORDER,Border __ __ . __ __ . __ __ . __ __ . __ __ .\nA,.5,-.25,.5,-.25,0,-.25\n" +
            "*CENTER,Center ____ _ ____ _ ____ _ ____ _ ____ _ ____\nA,1.25,-.25,.25,-.25\n" +
            "*DASHDOT,Dash dot __ . __ . __ . __ . __ . __ . __ . __\nA,.5,-.25,0,-.25\n" +
            "*DASHED,Dashed __ __ __ __ __ __ __ __ __ __ __ __ __ _\nA,.5,-.25\n" +
            "*DIVIDE,Divide ____ . . ____ . . ____ . . ____ . . ____\nA,.5,-.25,0,-.25,0,-.25\n" +
            "*DOT,Dot . . . . . . . . . . . . . . . . . . . . . . . .\nA,0,-.25\n" +
            "*HIDDEN,Hidden __ __ __ __ __ __ __ __ __ __ __ __ __ __\nA,.25,-.125\n" +
            "*HIDDEN2,Hidden (.5x) _ _ _ _ _ _ _ _ _ _ _ _ _ _ _ _ _ _ _\nA,.125,-.0625\n" +
            "*HIDDENX2,Hidden (2x) ____ ____ ____ ____ ____ ____ ____\nA,.5,-.25\n" +
            "*PHANTOM,Phantom ______  __  __  ______  __  __  ______\nA,1.25,-.25,.25,-.25,.25,-.25\n";
    }
}
