using Aspose.Cells;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex
{
    /// <summary>
    /// Reads a CSV as a single worksheet where row 0 is always the header row.
    /// </summary>
    public class CsvCellsService : CellsService
    {
        public const char DEFAULT_SEPERATOR = ';';
        public CsvCellsService(char seperator)
        {
            _loadOptions = new TxtLoadOptions(LoadFormat.CSV);
            _loadOptions.Separator = seperator;
        }

        #region Column Information
        /// <summary>
        /// Gets the information of the columns.
        /// WARNING: To guarantee valid information of the csv file, the checkbook should
        /// be saved with an encoding format (For example, UTF-8)
        /// </summary>
        /// <param name="fileStream">The file stream.</param>
        /// <exception cref="System.InvalidOperationException">
        /// The excel/csv wookbook doesn't contain a worksheet.
        /// or
        /// The excel/csv wookbook doesn't contain a cell.
        /// </exception>
        public override IEnumerable<ColumnInfo> GetColumnInfosFromExcel(System.IO.Stream fileStream)
        {
            // Each of the three checks below throws the same message key, so callers cannot tell
            // an empty file from a missing worksheet.
            using (var workbook = new Workbook(fileStream, _loadOptions))
            {
                if (workbook.Worksheets == null || workbook.Worksheets.Count == 0)
                    throw new InvalidOperationException("_MESSAGE_|DocumentComposer_Exceptions_ExcelWorkbookWithoutCells");

                var worksheet = workbook.Worksheets.FirstOrDefault();

                if (worksheet == null)
                    throw new InvalidOperationException("_MESSAGE_|DocumentComposer_Exceptions_ExcelWorkbookWithoutCells");

                // MaxDataRow is -1 when the sheet has no data at all; a header-only file passes
                // and yields columns without sample values.
                if (worksheet.Cells.MaxDataRow == -1)
                    throw new InvalidOperationException("_MESSAGE_|DocumentComposer_Exceptions_ExcelWorkbookWithoutCells");

                return GetColumnInfos(worksheet);
            }
        }

        /// <summary>
        /// Columns with neither a header cell nor any values are dropped, so indexes in the result
        /// may have gaps.
        /// </summary>
        private HashSet<ColumnInfo> GetColumnInfos(Worksheet worksheet)
        {
            var headerRow = worksheet.Cells.GetRow(0);
            HashSet<ColumnInfo> columnInfos = new HashSet<ColumnInfo>();
            for (int columnIndex = 0; columnIndex <= worksheet.Cells.MaxDataColumn; columnIndex++)
            {
                var columnInfo = GetColumnInfo(worksheet, headerRow, columnIndex);
                //columnInfo could be null if it is unclear how the header would be name
                if (columnInfo != null)
                    columnInfos.Add(columnInfo);
            }
            return columnInfos;
        }

        private ColumnInfo GetColumnInfo(Worksheet worksheet, Row headerRow, int columnIndex)
        {
            bool isDefaultHeaderName;

            var columnInfo = new ColumnInfo(
                headerName: GetHeaderName(headerRow, columnIndex, out isDefaultHeaderName),
                columnIdx: columnIndex);

            // Starts at 1 to skip the header row. Duplicate values collapse in the set, so 21
            // distinct values are needed to trigger the clear.
            for (int rowIndex = 1; rowIndex <= worksheet.Cells.MaxDataRow; rowIndex++)
            {
                var cell = worksheet.Cells.GetCell(rowIndex, columnIndex);
                // Empty strings are also added when a cell exists but is blank after trimming.
                if (cell != null)
                    columnInfo.ExistingRepresentableValues.Add(cell.StringValue.Trim());

                //Representable values only if the value count is below a ceratin number
                if (columnInfo.ExistingRepresentableValues.Count > 20)
                {
                    // Clearing signals "too many values to list"; the column is still returned
                    // because it has a header or values.
                    columnInfo.ExistingRepresentableValues.Clear();
                    return columnInfo;
                }
            }

            // A column with no header cell and no sample values carries nothing usable, so it is
            // omitted.
            if (!columnInfo.ExistingRepresentableValues.Any() && isDefaultHeaderName)
                return null;

            return columnInfo;
        }

        private string GetHeaderName(Row headerRow, int columnIndex, out bool isDefaultHeaderName)
        {
            var cell = headerRow.GetCellOrNull(columnIndex);
            if (cell != null)
            {
                isDefaultHeaderName = false;
                return cell.StringValue.Trim();
            }

            isDefaultHeaderName = true;
            // Fallback name is the header cell's address, e.g. column 2 becomes "C1".
            return string.Format("{0}{1}", CellsHelper.ColumnIndexToName(columnIndex), headerRow.Index + 1);
        }
        #endregion Column Information

        #region Row Information
        /// <summary>
        /// Gets the information of the rows.
        /// WARNING: To guarantee valid information of the csv file, the checkbook should
        /// be saved with an encoding format (For example, UTF-8)
        /// </summary>
        /// <param name="fileStream">The file stream.</param>
        /// <exception cref="System.InvalidOperationException">
        /// The excel/csv wookbook doesn't contain a worksheet.
        /// or
        /// The excel/csv wookbook doesn't contain a cell.
        /// </exception>
        public override IEnumerable<RowInfo> GetRowInfosFromExcel(System.IO.Stream fileStream)
        {
            using (var workbook = new Workbook(fileStream, _loadOptions))
            {
                if (workbook.Worksheets == null || workbook.Worksheets.Count == 0)
                    throw new InvalidOperationException("_MESSAGE_|DocumentComposer_Exceptions_ExcelWorkbookWithoutCells");

                var worksheet = workbook.Worksheets.FirstOrDefault();

                if (worksheet == null)
                    throw new InvalidOperationException("_MESSAGE_|DocumentComposer_Exceptions_ExcelWorkbookWithoutCells");

                if (worksheet.Cells.MaxDataRow == -1)
                    throw new InvalidOperationException("_MESSAGE_|DocumentComposer_Exceptions_ExcelWorkbookWithoutCells");

                return GetRowInfos(worksheet);
            }
        }

        private HashSet<RowInfo> GetRowInfos(Worksheet worksheet)
        {
            HashSet<RowInfo> rowInfos = new HashSet<RowInfo>();
            // Starts at 1 so the header row never appears as data; RowIdx keeps the sheet row
            // index.
            for (int rowIndex = 1; rowIndex <= worksheet.Cells.MaxDataRow; rowIndex++)
            {
                var rowInfo = GetRowInfo(worksheet, rowIndex);
                if (rowInfo != null)
                    rowInfos.Add(rowInfo);
            }

            return rowInfos;
        }

        private RowInfo GetRowInfo(Worksheet worksheet, int rowIndex)
        {
            var rowInfo = new RowInfo(rowIndex);

            //For-Loop from 0. We need the actual position of the column, because there is no column heading
            for (int columnIndex = 0; columnIndex <= worksheet.Cells.MaxDataColumn; columnIndex++)
            {
                var cell = worksheet.Cells.GetCell(rowIndex, columnIndex);
                if (cell != null)
                    rowInfo.ExistingValues.Add(columnIndex, cell.StringValue.Trim());
            }

            // Rows without any cell are skipped, so the result can have fewer entries than
            // CountRows reports.
            if (!rowInfo.ExistingValues.Any())
                return null;

            return rowInfo;
        }

        #endregion Row Information
    }
}
