using Aspose.Cells;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex
{


    /// <summary>
    /// Reads the first worksheet of a spreadsheet, using row group (outline) levels to locate
    /// headers and build parent/detail row trees.
    /// </summary>
    public class ExcelCellsService : CellsService
    {
        #region Static

        
        public void ConvertToCsv(Stream excelFileStream, Stream csvFileStream)
        {
            var workbook = new Workbook(excelFileStream);
            // The library's default CSV separator is used, the one CsvCellsService reads by default.
            ConvertToCsv(workbook, csvFileStream, CsvCellsService.DEFAULT_SEPERATOR.ToString());
        }
        public void ConvertToCsv(Workbook workbook, Stream csvFileStream, string separator)
        {
            if (workbook == null)
                return;

            if (workbook.Worksheets.Count > 0)
            {
                var worksheet = workbook.Worksheets[0];

                //Create a new style
                Style style = workbook.CreateStyle();
                // "@" is the text number format; applying only the number-format flag keeps the
                // rest of the cell style.
                style.Custom = "@";

                //Create a new StyleFlag object
                StyleFlag styleFlag = new StyleFlag();
                styleFlag.NumberFormat = true;

                // check every cell and if the cell is richtext and its style is set then change its style to generalstyle
                foreach (Cell cell in worksheet.Cells)
                {
                    if (cell.IsRichText() && cell.IsStyleSet)
                    {
                        cell.SetStyle(style, styleFlag);
                    }

                    // Line breaks are removed so each sheet row stays on one CSV line; "\r" is
                    // stripped separately to cover both "\n" and "\r\n" endings.
                    cell.PutValue(cell.StringValue.Replace("\n", ""));
                    cell.PutValue(cell.StringValue.Replace("\r", ""));
                }

                // Only the first worksheet is written; a workbook with no worksheets writes
                // nothing to the output stream.
                workbook.Save(csvFileStream, new TxtSaveOptions { Encoding = System.Text.Encoding.UTF8, SeparatorString = separator });
            }
        }

        public List<string> GetExcelSheetNames(Stream fileStream)
        {
            // Names are returned in worksheet order.
            return new Workbook(fileStream).Worksheets.Select(ws => ws.Name).ToList();
        }
        #endregion Static


        #region Column Information
        /// <summary>
        /// Gets the information of the columns. The first row is assumed to be column headings.
        /// </summary>
        /// <param name="fileStream">The file stream.</param>
        /// <exception cref="System.InvalidOperationException">
        /// The excel wookbook doesn't contain a cell.
        /// </exception>
        public override IEnumerable<ColumnInfo> GetColumnInfosFromExcel(Stream fileStream)
        {
            return GetColumnInfosFromExcel(fileStream, 0);
        }

        /// <summary>
        /// Gets the columns information, but the first row doesn't need to be column headings <br/>
        /// Groups are recognized by the row-group-level: <br/>
        /// eg: <br/>
        ///  - level 0 <br/>
        ///  - level 0 <br/>
        ///  - level 0 <br/>
        ///  - level 0 <br/>
        ///   - headings level 1 <br/>
        ///      - group data level 2 <br/>
        ///      - group data level 2 <br/>
        ///      - group data level 2 <br/>
        ///  - level 0 <br/>
        ///  - level 0 <br/>
        ///  - level 0 <br/>
        ///  - level 0 <br/>
        ///  - level 0 <br/>
        /// </summary>
        /// <param name="fileStream">The file stream.</param>
        /// <param name="groupLevelDepth">The depth of the group level, relative to the group level of the first row. Starts always at 0.</param>
        /// <exception cref="System.InvalidOperationException">
        /// The excel wookbook doesn't contain a cell.
        /// </exception>
        public IEnumerable<ColumnInfo> GetColumnInfosFromExcel(Stream fileStream, int groupLevelDepth)
        {
            // Unlike the CSV reader, an empty workbook gives an empty result instead of an
            // exception.
            var workbook = new Workbook(fileStream);
            if (workbook.Worksheets == null || workbook.Worksheets.Count == 0)
                return Enumerable.Empty<ColumnInfo>();

            var worksheet = workbook.Worksheets[0];

            return GetColumnInfos(worksheet, groupLevelDepth);
        }

        private IEnumerable<ColumnInfo> GetColumnInfos(Worksheet worksheet, int groupLevelDepth)
        {
            if (worksheet == null)
                return Enumerable.Empty<ColumnInfo>();

            var columnInfos = new List<ColumnInfo>();
            // The first row is the one holding the first non-empty cell, which may lie below
            // leading empty rows.
            var firstRow = worksheet.Cells.FirstCell != null ? worksheet.Cells.GetRow(worksheet.Cells.FirstCell.Row) : null;

            if (firstRow == null)
                throw new InvalidOperationException("_MESSAGE_|DocumentComposer_Exceptions_ExcelWorkbookWithoutCells");

            // search for header row
            // can start by first row, in case there is no empty row and the header row is also the first row
            var headerRow = SearchForHeaderRowWithGroupLevelDepth(worksheet, firstRow, groupLevelDepth);
            // No row at the requested relative group level means no columns rather than an error.
            if (headerRow == null)
                return Enumerable.Empty<ColumnInfo>();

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
            var isColumnHeadingExists = false;
            var cell = headerRow.GetCellOrNull(columnIndex);
            var columnInfo = new ColumnInfo(
                headerName: GetHeaderName(headerRow, columnIndex, cell, ref isColumnHeadingExists),
                columnIdx: columnIndex);

            // Only rows at the same group level as the header are sampled, so rows of other
            // outline levels do not mix into a column's values.
            foreach (Row row in worksheet.Cells.Rows)
            {
                if (row.Index == headerRow.Index) continue; //skip the heading row
                if (headerRow.GroupLevel != row.GroupLevel) continue;

                // Blank or whitespace-only values are skipped, unlike the CSV reader which keeps
                // them.
                var value = row[columnInfo.ColumnIdx].Value;
                if (value != null)
                {
                    var cellValue = value.ToString().Trim();
                    // Check if cell value is blank again (whole cells could be blank)
                    if (string.IsNullOrEmpty(cellValue) || string.IsNullOrWhiteSpace(cellValue)) continue;

                    columnInfo.ExistingRepresentableValues.Add(cellValue);
                    //Representable values only if the value count is below a certain number
                    if (columnInfo.ExistingRepresentableValues.Count > 20)
                    {
                        columnInfo.ExistingRepresentableValues.Clear();
                        return columnInfo;
                    }
                }
            }

            // Columns without a header cell and without values are dropped.
            if (!columnInfo.ExistingRepresentableValues.Any() && !isColumnHeadingExists)
                return null;

            return columnInfo;
        }
        #endregion Column Information

        #region Row Information
        /// <summary>
        /// Gets the information of the rows.
        /// The first row should contain the column headings. The columns should contain headings, because headings will be used to describe document properties e.g. [ID].
        /// If your excel sheet is having a column named "ID" the document property [ID] will later be replaced accordingly.
        /// </summary>
        /// <param name="fileStream">The file stream.</param>
        /// <exception cref="System.InvalidOperationException">
        /// The excel wookbook doesn't contain a cell.
        /// </exception>
        public override IEnumerable<RowInfo> GetRowInfosFromExcel(Stream fileStream)
        {
            var workbook = new Workbook(fileStream);

            if (workbook.Worksheets == null || workbook.Worksheets.Count == 0)
                return Enumerable.Empty<RowInfo>();

            var worksheet = workbook.Worksheets[0];
            if (worksheet == null)
                return Enumerable.Empty<RowInfo>(); 

            return GetHierarchicalRowInfosByGroupLevel(worksheet);
        }

        /// <summary>
        /// Get's the row informations, where each level can have their own different headings
        /// 
        /// Example:
        ///  - Level0; Invoice 1; Invoice Date: 02.02.2020; Invoice-No: 0244644 <br/>
        ///   - Level1; ArticleNo; ProductName <br/>
        ///      - Level2; A12244; Hammer<br/>
        ///      - Level2; B4433; Wood<br/>
        ///  - Level0; Invoice 2; Invoice Date: 05.02.2020; Invoice-No: 0244939 <br/>
        ///   - Level1; ArticleNo; ProductName; QTY<br/>
        ///      - Level2; 83; Table<br/>
        ///      - Level2; 884; Chair<br/>
        /// </summary>
        /// <param name="worksheet">Current Excel Worksheet</param>
        /// <returns>A list of row-informations</returns>
        private IEnumerable<RowInfo> GetHierarchicalRowInfosByGroupLevel(Worksheet worksheet)
        {
            var rowInfos = new List<RowInfo>();

            var firstRow = worksheet.Cells.FirstCell != null ? worksheet.Cells.GetRow(worksheet.Cells.FirstCell.Row) : null;

            if (firstRow == null)
                throw new InvalidOperationException("_MESSAGE_|DocumentComposer_Exceptions_ExcelWorkbookWithoutCells");

            // Starts as the first row; any row deeper than the previous one replaces it and is
            // then skipped as a heading.
            var headerRow = firstRow; //heading rows

            var currentRowGroupDepthLevel = firstRow.GroupLevel; //current Excel Row Level
            var currentHeaderRow = firstRow; //current Header for Excel Row

            var parentRowInfo = new RowInfo(0);

            foreach (Row row in worksheet.Cells.Rows)
            {
                if (row.Index == headerRow.Index) continue; //skip heading rows
                if (row.IsBlank) continue;

                // A row at the same level as the current parent starts a new top-level entry;
                // otherwise it becomes a detail of the latest parent.
                if (currentRowGroupDepthLevel == row.GroupLevel)
                { //Same Level
                    if (currentRowGroupDepthLevel == currentHeaderRow.GroupLevel)
                    { //new Header
                        currentHeaderRow = row;
                        parentRowInfo = CreateRowInfos(row);
                        if (parentRowInfo != null)
                            rowInfos.Add(parentRowInfo);
                    }
                    else
                    { //other cell
                        var rowInfo = CreateRowInfos(row);
                        if (rowInfo != null && parentRowInfo != null)
                            parentRowInfo.DetailRows.Add(rowInfo);
                    }
                }
                else if (currentRowGroupDepthLevel < row.GroupLevel)
                { //Headings
                    headerRow = row;
                }
                else if (currentRowGroupDepthLevel > row.GroupLevel)
                { //new Header or Grand Parent Header
                    currentHeaderRow = row;
                    parentRowInfo = CreateRowInfos(row);
                    if (parentRowInfo != null)
                        rowInfos.Add(parentRowInfo);
                }

                // Tracked after each row so the next row compares with its immediate predecessor.
                currentRowGroupDepthLevel = row.GroupLevel;
            }

            return rowInfos;
        }

        /// <summary>
        /// Converts an excel row to a row-information object
        /// </summary>
        /// <param name="row">Actual excel-row</param>
        /// <returns>The row-information object</returns>
        private RowInfo CreateRowInfos(Row row)
        {            
            RowInfo rowInfo = new RowInfo(row.Index);
            foreach (Cell cell in row)
            {
                // Keys are sheet column indexes, so the dictionary can have gaps where cells are
                // blank.
                if(cell.Value != null && !string.IsNullOrWhiteSpace(cell.Value.ToString().Trim()))
                    rowInfo.ExistingValues.Add(cell.Column, cell.Value.ToString().Trim());
            }

            return rowInfo;
        }

        /// <summary>
        /// Returns the heading row
        /// </summary>
        /// <param name="worksheet">actual worksheet</param>
        /// <param name="firstRow">first row</param>
        /// <param name="groupLevelDepth">group level</param>
        /// <returns>suitable heading row for current level</returns>
        private Row SearchForHeaderRowWithGroupLevelDepth(Worksheet worksheet, Row firstRow, int groupLevelDepth)
        {
            var headerRow = firstRow;
            var baseGroupLevel = firstRow.GroupLevel;
            var headerFound = false;

            // Scans from the first row and returns the first row whose level equals the first
            // row's level plus the depth.
            for (int rowIndex = firstRow.Index; rowIndex <= worksheet.Cells.MaxDataRow; rowIndex++)
            {
                var searchRow = worksheet.Cells.Rows[rowIndex];

                // search for starting row, in case it is only a certain group
                if (searchRow.GroupLevel == (baseGroupLevel + groupLevelDepth))
                {                    
                    headerFound = true;
                    headerRow = searchRow;
                    break;
                }
            }
            //Returns the header row if is found or null if it does not exist.
            if (headerFound)
            {
                return headerRow;
            }
            else {
                return null;
            }
        }

        private string GetHeaderName(Row headerRow, int columnIndex, Cell cell, ref bool isColumnHeadingExisting)
        {
            string headerNameResult;
            if (cell == null)
            {
                // Fallback name uses the one-based header row number, e.g. column index 2 on row
                // index 4 gives "C5".
                headerNameResult = string.Format("{0}{1}", GetColumnNameFromIndex(columnIndex), headerRow.Index + 1);
                isColumnHeadingExisting = false;
            }
            else
            {
                isColumnHeadingExisting = true;
                // A header cell without a value is named by its cell address, e.g. "B1".
                headerNameResult = cell.Value == null ? cell.Name : cell.Value.ToString().Trim();
            }

            return headerNameResult;
        }

        /// <summary>
        /// Gets the name of the column.
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        /// <returns>The column name.</returns>
        private string GetColumnNameFromIndex(int columnIndex)
        {
            string alpha = string.Empty;
            int columnOrdinal = columnIndex + 1;
            while (columnOrdinal > 0)
            {
                // Bijective base-26: ordinal 28 gives "AB" (28 → B, then 1 → A).
                int letterIndex = ((columnOrdinal - 1) % 26);
                alpha = string.Format("{0}{1}", Convert.ToChar(65 + letterIndex), alpha);
                columnOrdinal = (columnOrdinal - letterIndex) / 26;
            }
            return alpha;
        }

        #endregion Row Information
    }
}
