// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Aspose.Cells
{
    /// <summary>
    /// The cells of a worksheet. Enumerating yields the cells that exist, by row, then column.
    /// </summary>
    public class Cells : IEnumerable<Cell>
    {
        private readonly Worksheet _worksheet;
        private bool _boundsKnown;
        private int _maxDataRow, _maxDataColumn, _maxRow, _maxColumn, _minColumn;
        private ICell _firstCell;

        internal Cells(Worksheet worksheet)
        {
            _worksheet = worksheet;
            Rows = new RowCollection(worksheet);
            Columns = new ColumnCollection(worksheet.Sheet);
        }

        /// <summary>Gets the rows.</summary>
        public RowCollection Rows { get; }

        /// <summary>Gets the columns.</summary>
        public ColumnCollection Columns { get; }

        /// <summary>Gets the last row holding a value, or -1.</summary>
        public int MaxDataRow => Bounds()._maxDataRow;

        /// <summary>Gets the last column holding a value, or -1.</summary>
        public int MaxDataColumn => Bounds()._maxDataColumn;

        /// <summary>Gets the last row holding a cell, also one that only carries a style, or -1.</summary>
        public int MaxRow => Bounds()._maxRow;

        /// <summary>Gets the last column holding a cell, also one that only carries a style, or -1.</summary>
        public int MaxColumn => Bounds()._maxColumn;

        /// <summary>Gets the first column holding a cell, or 0.</summary>
        public int MinColumn => Bounds()._minColumn;

        /// <summary>Gets the first cell holding a value, by row, then column; or null.</summary>
        public Cell FirstCell => Bounds()._firstCell == null ? null : new Cell(_worksheet, _firstCell);

        /// <summary>
        /// Gets a cell, creating it and its row where they do not exist.
        /// </summary>
        public Cell this[int row, int column]
        {
            get
            {
                IRow npoiRow = _worksheet.Sheet.GetRow(row) ?? _worksheet.Sheet.CreateRow(row);
                ICell cell = npoiRow.GetCell(column);
                if (cell == null)
                {
                    cell = npoiRow.CreateCell(column);
                    Changed();
                }
                return new Cell(_worksheet, cell);
            }
        }

        /// <summary>Gets a row, or null where it does not exist.</summary>
        public Row GetRow(int row)
        {
            IRow npoiRow = _worksheet.Sheet.GetRow(row);
            return npoiRow == null ? null : new Row(_worksheet, npoiRow);
        }

        /// <summary>Gets a cell, or null where it does not exist.</summary>
        public Cell GetCell(int row, int column)
        {
            ICell cell = _worksheet.Sheet.GetRow(row)?.GetCell(column);
            return cell == null ? null : new Cell(_worksheet, cell);
        }

        /// <summary>Gets a row's outline level.</summary>
        public int GetGroupedRowOutlineLevel(int row)
        {
            return _worksheet.Sheet.GetRow(row)?.OutlineLevel ?? 0;
        }

        /// <summary>
        /// Raises the outline level of the rows by one, hiding them when asked.
        /// </summary>
        public void GroupRows(int firstIndex, int lastIndex, bool isHidden)
        {
            _worksheet.Sheet.GroupRow(firstIndex, lastIndex);
            for (int row = firstIndex; row <= lastIndex && isHidden; row++)
                (_worksheet.Sheet.GetRow(row) ?? _worksheet.Sheet.CreateRow(row)).ZeroHeight = true;
        }

        /// <summary>
        /// Lowers the outline level of the rows by one, or to none when isAll is set, and shows them.
        /// </summary>
        public void UngroupRows(int firstIndex, int lastIndex, bool isAll)
        {
            for (int row = firstIndex; row <= lastIndex; row++)
            {
                IRow npoiRow = _worksheet.Sheet.GetRow(row);
                if (npoiRow == null)
                    continue;
                for (int level = isAll ? npoiRow.OutlineLevel : Math.Min(1, npoiRow.OutlineLevel); level > 0; level--)
                    _worksheet.Sheet.UngroupRow(row, row);
                npoiRow.ZeroHeight = false;
            }
        }

        /// <summary>
        /// Clears the values and hyperlinks of the cells in the range; their styles stay.
        /// </summary>
        public void DeleteRange(int startRow, int startColumn, int endRow, int endColumn, ShiftType shiftType)
        {
            foreach (Cell cell in this.Where(cell => cell.Row >= startRow && cell.Row <= endRow && cell.Column >= startColumn && cell.Column <= endColumn))
            {
                cell.PutValue(null);
                cell.NpoiCell.RemoveHyperlink();
            }
        }

        /// <summary>
        /// Creates a range from an address such as "A1:D3", its corners in either order.
        /// </summary>
        public Range CreateRange(string address)
        {
            var corners = address.Split(':').Select(name => new CellReference(name)).ToList();
            return new Range(this,
                corners.Min(corner => corner.Row), corners.Min(corner => (int)corner.Col),
                corners.Max(corner => corner.Row), corners.Max(corner => (int)corner.Col));
        }

        /// <summary>
        /// Applies the flagged parts of the style to the existing cells of a column.
        /// </summary>
        public void ApplyColumnStyle(int column, Style style, StyleFlag flag)
        {
            foreach (Cell cell in Rows.Select(row => row.GetCellOrNull(column)).Where(cell => cell != null))
                cell.SetStyle(style, flag);
        }

        /// <inheritdoc />
        public IEnumerator<Cell> GetEnumerator()
        {
            return NpoiCells().Select(cell => new Cell(_worksheet, cell)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Tells the bounds to count again after a cell was made or written.
        /// </summary>
        internal void Changed()
        {
            _boundsKnown = false;
        }

        internal static bool HoldsValue(ICell cell)
        {
            return cell.CellType != CellType.Blank && (cell.CellType != CellType.String || cell.StringCellValue.Length > 0);
        }

        private IEnumerable<ICell> NpoiCells()
        {
            return Rows.Select(row => row.NpoiRow).SelectMany(row => row.Cells);
        }

        private Cells Bounds()
        {
            if (_boundsKnown)
                return this;

            _maxDataRow = _maxDataColumn = _maxRow = _maxColumn = -1;
            _minColumn = int.MaxValue;
            _firstCell = null;
            foreach (ICell cell in NpoiCells())
            {
                _maxRow = Math.Max(_maxRow, cell.RowIndex);
                _maxColumn = Math.Max(_maxColumn, cell.ColumnIndex);
                _minColumn = Math.Min(_minColumn, cell.ColumnIndex);
                if (HoldsValue(cell))
                {
                    _firstCell = _firstCell ?? cell;
                    _maxDataRow = Math.Max(_maxDataRow, cell.RowIndex);
                    _maxDataColumn = Math.Max(_maxDataColumn, cell.ColumnIndex);
                }
            }
            _minColumn = _maxColumn < 0 ? 0 : _minColumn;
            _boundsKnown = true;
            return this;
        }
    }
}
