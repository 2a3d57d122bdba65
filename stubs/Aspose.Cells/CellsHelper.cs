// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using NPOI.SS.Util;

namespace Aspose.Cells
{
    /// <summary>
    /// Converts between zero-based indexes and cell address names.
    /// </summary>
    public static class CellsHelper
    {
        /// <summary>
        /// Gets the column letters of a zero-based column index, e.g. 27 gives "AB".
        /// </summary>
        public static string ColumnIndexToName(int column)
        {
            return CellReference.ConvertNumToColString(column);
        }

        /// <summary>
        /// Gets the row number of a zero-based row index, e.g. 0 gives "1".
        /// </summary>
        public static string RowIndexToName(int row)
        {
            return (row + 1).ToString();
        }
    }
}
