// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
    /// <summary>
    /// The columns of a worksheet.
    /// </summary>
    public class ColumnCollection
    {
        private readonly ISheet _sheet;

        internal ColumnCollection(ISheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>Gets a column by its zero-based index.</summary>
        public Column this[int index] => new Column(_sheet, index);
    }
}
