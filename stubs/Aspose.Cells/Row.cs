// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
    /// <summary>
    /// A row of a worksheet. Enumerating yields the cells that exist, in column order.
    /// </summary>
    public class Row : IEnumerable<Cell>
    {
        private readonly Worksheet _worksheet;

        internal Row(Worksheet worksheet, IRow row)
        {
            _worksheet = worksheet;
            NpoiRow = row;
        }

        internal IRow NpoiRow { get; }

        /// <summary>Gets the zero-based row index.</summary>
        public int Index => NpoiRow.RowNum;

        /// <summary>Gets the row's outline level.</summary>
        public int GroupLevel => NpoiRow.OutlineLevel;

        /// <summary>Gets whether no cell of the row holds a value.</summary>
        public bool IsBlank => !NpoiRow.Cells.Any(Cells.HoldsValue);

        /// <summary>Gets a cell of the row, creating it where it does not exist.</summary>
        public Cell this[int column] => _worksheet.Cells[Index, column];

        /// <summary>Gets a cell of the row, or null where it does not exist.</summary>
        public Cell GetCellOrNull(int column)
        {
            ICell cell = NpoiRow.GetCell(column);
            return cell == null ? null : new Cell(_worksheet, cell);
        }

        /// <inheritdoc />
        public IEnumerator<Cell> GetEnumerator()
        {
            return NpoiRow.Cells.Select(cell => new Cell(_worksheet, cell)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
