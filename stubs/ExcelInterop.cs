// Stand-in for Microsoft.Office.Interop.Excel (Office Excel over COM), used only by code that
// nothing calls (DistributionManager.cs, ReportsManager.cs). It holds just the members those files
// name; members the callers use as dynamic (as with embedded interop types) are typed dynamic.
// new Application() throws NotSupportedException, so nothing past it is ever reached.
using System;
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlVAlign { xlVAlignTop = -4160 }
    public enum XlHAlign { xlHAlignCenter = -4108, xlHAlignRight = -4152 }
    public enum XlFileFormat { xlOpenXMLWorkbook = 51 }
    public enum XlSaveAsAccessMode { xlNoChange = 1 }

    public class Application
    {
        /// <summary>
        /// Constructing the application always throws NotSupportedException here, unlike the Excel
        /// interop class, which starts an Excel instance over COM, so no other member of these
        /// types can be reached through it.
        /// </summary>
        public Application() { throw Unavailable.Error(); }
        public Workbooks Workbooks { get; }
        public Sheets Worksheets { get; }
        public void Quit() { throw Unavailable.Error(); }
    }

    public class Workbooks
    {
        public Workbook Add(object Template = null) { throw Unavailable.Error(); }
    }

    public class Workbook
    {
        public Application Application { get; }
        public Sheets Worksheets { get; }
        public Sheets Sheets { get; }
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
            object AddToMru, object TextCodepage, object TextVisualLayout, object Local) { throw Unavailable.Error(); }
        public void Close(object SaveChanges, object Filename, object RouteWorkbook) { throw Unavailable.Error(); }
    }

    public class Sheets
    {
        public int Count { get; }
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public dynamic this[object Index] { get { throw Unavailable.Error(); } }
        public dynamic get_Item(object Index) { throw Unavailable.Error(); }
        public dynamic Add(object Before, object After, object Count, object Type) { throw Unavailable.Error(); }
        public IEnumerator GetEnumerator() { throw Unavailable.Error(); }
    }

    public class Worksheet
    {
        public string Name { get; set; }
        public Range Cells { get; }
        public Range Columns { get; }
        public Range get_Range(object Cell1, object Cell2) { throw Unavailable.Error(); }
        public void Delete() { throw Unavailable.Error(); }
    }

    public class Range
    {
        public dynamic this[object RowIndex, object ColumnIndex] { get { throw Unavailable.Error(); } set { throw Unavailable.Error(); } }
        /// <summary>
        /// Value2 is a plain auto-property here that writes to no cell, unlike Excel, where setting
        /// it fills the range.
        /// </summary>
        public object Value2 { get; set; }
        public dynamic Interior { get; }
        public dynamic Borders { get; }
        public dynamic Font { get; }
        public object VerticalAlignment { get; set; }
        public object HorizontalAlignment { get; set; }
        public Range EntireColumn { get; }
        public object AutoFit() { throw Unavailable.Error(); }
        public object Delete(object Shift = null) { throw Unavailable.Error(); }
    }

    static class Unavailable
    {
        public static Exception Error() { return new NotSupportedException("Excel is not available here"); }
    }
}
