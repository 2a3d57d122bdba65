// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using System.Collections;
using System.Collections.Generic;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
    /// <summary>
    /// The rows of a worksheet. Enumerating yields the rows that exist, in order.
    /// </summary>
    public class RowCollection : IEnumerable<Row>
    {
        private readonly Worksheet _worksheet;

        internal RowCollection(Worksheet worksheet)
        {
            _worksheet = worksheet;
        }

        /// <summary>
        /// Gets a row, creating it where it does not exist.
        /// </summary>
        public Row this[int row] => new Row(_worksheet, _worksheet.Sheet.GetRow(row) ?? _worksheet.Sheet.CreateRow(row));

        /// <inheritdoc />
        public IEnumerator<Row> GetEnumerator()
        {
            var rows = new List<Row>();
            var enumerator = _worksheet.Sheet.GetRowEnumerator();
            while (enumerator.MoveNext())
                rows.Add(new Row(_worksheet, (IRow)enumerator.Current));
            return rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
