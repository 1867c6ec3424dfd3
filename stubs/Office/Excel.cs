// Stand-in for Microsoft Excel, driven through Microsoft.Office.Interop.Excel: only the members i-Note PC calls.
// Workbooks open the given file as it is; a workbook that has cells written saves them as tab-separated text
// (the stand-in writes no spreadsheet format); ExportAsFixedFormat writes a PDF. Version is the Office version that
// the stand-in stands for (16.0).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeStandIn;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }

    public enum XlFixedFormatType
    {
        xlTypePDF = 0
    }

    public class Application
    {
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; } = true;
        public bool Interactive { get; set; } = true;
        public string Version => "16.0";
        public Workbooks Workbooks { get; } = new Workbooks();

        /// <summary>
        /// Quit only forgets the open workbooks, without saving or closing any file, while Excel
        /// itself ends its process.
        /// </summary>
        public void Quit() => Workbooks.open.Clear();
    }

    public class Workbooks
    {
        internal readonly List<Workbook> open = new List<Workbook>();

        public int Count => open.Count;

        public Workbook Add(object Template = null) => Track(new Workbook(this, new OfficeFile(null, false)));

        public Workbook Open(string Filename) => Track(new Workbook(this, new OfficeFile(Filename, false)));

        private Workbook Track(Workbook workbook)
        {
            open.Add(workbook);
            return workbook;
        }
    }

    public class Workbook
    {
        private readonly Workbooks workbooks;
        private readonly OfficeFile file;

        internal Workbook(Workbooks workbooks, OfficeFile file)
        {
            this.workbooks = workbooks;
            this.file = file;
        }

        public Worksheet ActiveSheet { get; } = new Worksheet();

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local)
        {
            if (ActiveSheet.Cells.values.Count == 0)
                file.SaveAs((string)Filename);
            else
                File.WriteAllText((string)Filename, ActiveSheet.Cells.Text());
        }

        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null) => workbooks.open.Remove(this);

        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename) => OfficeFile.WritePdf((string)Filename);
    }

    public class Worksheet
    {
        public Range Cells { get; } = new Range();
    }

    public class Range
    {
        internal readonly Dictionary<Tuple<int, int>, object> values = new Dictionary<Tuple<int, int>, object>();

        public object NumberFormat { get; set; }

        /// <summary>
        /// The indexer only stores values and has no getter, unlike Excel, where Cells[row, column]
        /// returns a Range that can be read back.
        /// </summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            set { values[Tuple.Create(Convert.ToInt32(RowIndex), Convert.ToInt32(ColumnIndex))] = value; }
        }

        // One line per row, the columns separated by tabs.
        internal string Text()
        {
            int rows = values.Keys.Max(k => k.Item1), columns = values.Keys.Max(k => k.Item2);
            return string.Concat(Enumerable.Range(1, rows).Select(r => string.Join("\t", Enumerable.Range(1, columns)
                .Select(c => values.TryGetValue(Tuple.Create(r, c), out object v) ? Convert.ToString(v) : "")) + "\r\n"));
        }
    }
}
