// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
namespace Aspose.Cells
{
    /// <summary>
    /// A rectangle of cells.
    /// </summary>
    public class Range
    {
        private readonly Cells _cells;
        private readonly int _firstRow, _firstColumn, _lastRow, _lastColumn;

        internal Range(Cells cells, int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            _cells = cells;
            _firstRow = firstRow;
            _firstColumn = firstColumn;
            _lastRow = lastRow;
            _lastColumn = lastColumn;
        }

        /// <summary>
        /// Applies the flagged parts of the style to every cell of the range, creating the cells.
        /// </summary>
        public void ApplyStyle(Style style, StyleFlag flag)
        {
            for (int row = _firstRow; row <= _lastRow; row++)
            {
                for (int column = _firstColumn; column <= _lastColumn; column++)
                    _cells[row, column].SetStyle(style, flag);
            }
        }
    }
}
