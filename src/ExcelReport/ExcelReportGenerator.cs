/*
 * Writes report rows into one Aspose.Cells worksheet and saves the result as a workbook file, an
 * xlsx stream or CSV text. Each public entry point first resets the workbook, the worksheet, the
 * column maps and the collected groups, then takes one of two layouts. The first writes master
 * rows, each with an optional block of detail rows shifted one column right. The second writes
 * nested child rows recursively. Both record row ranges in _groups while writing and turn them
 * into collapsed outline groups only after the columns and rows are auto-sized. ExportToCell picks
 * each cell's value, number format, alignment, pictures or hyperlinks from the column's data type.
 */
using log4net;
using Ixtevo.Objectif.Components.DocumentComposerComponent.DocumentComposer.Report;

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using Aspose.Cells;
using Aspose.Cells.Drawing;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex.ExcelReport
{
    /// <summary>
    /// Writes query results into one worksheet, either as flat master rows with grouped detail
    /// blocks or as nested rows. Each public entry point rebuilds the workbook and worksheet
    /// fields and clears _groups, but the style caches are kept for the life of the instance.
    /// </summary>
    public class ExcelReportGenerator
    {
        /// <summary>
        /// Shared by every instance; the static constructor sets it before any instance exists.
        /// </summary>
        private readonly static ILog _logger;

        /// <summary>
        /// Set again on every entry point from the output extension; its MaxColumnCount, when above
        /// zero, caps the master and detail column counts.
        /// </summary>
        private FileTypeLimits _targetFileTypeLimits;
        private Workbook _workBook;
        private Worksheet _workSheet;

        /// <summary>
        /// Keys match the keys of each row's Data dictionary, and values with no visible column
        /// here are skipped. AssignColumnInfoIndexes overwrites the Index of these caller-owned
        /// objects.
        /// </summary>
        private Dictionary<String, ReportColumnInfo> _masterColumns;
        /// <summary>
        /// Null in both hierarchical entry points, so code that reads it must allow null, as
        /// CreateMasterColumns does.
        /// </summary>
        private Dictionary<String, ReportColumnInfo> _detailColumns;

        /// <summary>
        /// Upper bound applied by AutoSizeColumns to each column width; the constructor only
        /// replaces it with a positive value.
        /// </summary>
        private int _maxColumnWidth = 150;
        private bool _ignoreRtfFormat;
        /// <summary>
        /// Number-format styles keyed by format. They are created from the workbook current at
        /// first use and kept across later calls.
        /// </summary>
        private Dictionary<ReportCellStyleFormat, Style> _defaultCellStyles = new Dictionary<ReportCellStyleFormat, Style>();
        /// <summary>
        /// Fill styles keyed by the ARGB value of a row's BackgroundColor, so rows of one color
        /// share one style.
        /// </summary>
        private Dictionary<long?, Style> _colorStyles = new Dictionary<long?, Style>();
        /// <summary>
        /// Row ranges and outline levels gathered while writing; CreateGroupsFromGroupInfos applies
        /// them all at the end of a pass.
        /// </summary>
        private List<GroupInfo> _groups = new List<GroupInfo>();
        /// <summary>
        /// Used as both the width and the height argument when small icons and state icons are
        /// added, and again by ResetIconScales.
        /// </summary>
        private const int DefaultIconScale = 18;

        /// <summary>
        /// Optional heading colors; a null value leaves that part of the heading style unchanged.
        /// </summary>
        private Color? _masterBackColor;
        private Color? _masterForeColor;
        private Color? _detailBackColor;
        private Color? _detailForeColor;

        /// <summary>
        /// Rows above this zero-based index are never written; every writing loop checks it before
        /// each row.
        /// </summary>
        private const int _maxRowIndex = 1048575;
        /// <summary>
        /// Zero-based column limit; AssignColumnInfoIndexes gives columns past it Index -1.
        /// </summary>
        private const int _maxColumnIndex = 16383;

        /// <summary>
        /// Runs once per type, before the first instance is built, so the license is loaded before
        /// any Workbook is created.
        /// </summary>
        static ExcelReportGenerator()
        {
            _logger = LogManager.GetLogger(typeof(ExcelReportGenerator));
            LicenseLoader.EnsureLicenseIsLoaded();
        }

        public ExcelReportGenerator(int maxColumnWidth, bool ignoreRtfFormat, Color? masterBackColor = null, Color? masterForeColor = null, Color? detailBackColor = null, Color? detailForeColor = null)
        {
            // Zero or a negative value keeps the default of 150.
            if (maxColumnWidth > 0)
            {
                _maxColumnWidth = maxColumnWidth;
            }

            _ignoreRtfFormat = ignoreRtfFormat;

            _masterBackColor = masterBackColor;
            _masterForeColor = masterForeColor;
            _detailBackColor = detailBackColor;
            _detailForeColor = detailForeColor;
        }

        /// <summary>
        /// Must run before any writing step, since every later step reads the fields it sets.
        /// Reusing an instance replaces the workbook, but the style caches stay.
        /// </summary>
        private void SetReportGeneratorProperties(Stream existingWorkbookStream, Dictionary<String, ReportColumnInfo> masterColumns, Dictionary<String, ReportColumnInfo> detailColumns, string defaultFontFamily, double defaultFontSize, string outputExtension, string worksheetName)
        {
            _targetFileTypeLimits = FileTypeLimits.FileTypeInfoFromExtension(outputExtension);
            // Groups from an earlier call would otherwise be applied again to the new sheet.
            _groups.Clear();

            // With a source stream, the existing workbook acts as a template and its content above
            // the start row survives.
            _workBook = existingWorkbookStream != null ? new Workbook(existingWorkbookStream) : new Workbook();
            // If the named sheet is absent, a non-empty name adds a sheet of that name. An empty
            // or null name takes the first sheet and adds one only when the workbook has none.
            _workSheet = _workBook.Worksheets[worksheetName] ??
                         (!string.IsNullOrEmpty(worksheetName)
                         ? _workBook.Worksheets.Add(worksheetName)
                         : _workBook.Worksheets.FirstOrDefault() ?? _workBook.Worksheets.Add(worksheetName));

            var style = _workBook.CreateStyle();
            style.Font.Name = defaultFontFamily;
            // The cast truncates, so a size of 10.5 becomes 10.
            style.Font.Size = (int) defaultFontSize;
            _workBook.DefaultStyle = style;

            // Puts each group's summary row above the group, which matches the layout where a
            // master row sits directly above its detail block.
            _workSheet.Outline.SummaryRowBelow = false;
            _masterColumns = masterColumns;
            _detailColumns = detailColumns;
        }

        public void GenerateQueryInstance(String targetFilePath, Stream sourceStream, Dictionary<String, ReportColumnInfo> masterColumns, Dictionary<String, ReportColumnInfo> detailColumns, IEnumerable<ReportRowData> rows, string defaultFontFamily, double defaultFontSize, int startRowIndex, string worksheetName, bool createColumnHeadings)
        {
            // The extension selects the file type limits; a path with no extension is treated as
            // xlsx.
            string outputExtension = Path.GetExtension(targetFilePath);
            if (string.IsNullOrEmpty(outputExtension))
                outputExtension = ".xlsx";

            SetReportGeneratorProperties(sourceStream, masterColumns, detailColumns, defaultFontFamily, defaultFontSize, outputExtension, worksheetName);

            // Clears earlier report output from the start row down, together with its pictures,
            // groups and fills, so a reused template is not mixed with stale rows.
            DeleteDataFromRowAndAllRowsBelow(startRowIndex);
            // Hyperlink aliases are always on here, because this path never writes CSV.
            CreateExcelContentForQueryInstance(rows, startRowIndex, createColumnHeadings, true);

            _workBook.Save(targetFilePath);
        }

        public void Export(Dictionary<String, ReportColumnInfo> masterColumns, Dictionary<String, ReportColumnInfo> detailColumns, IEnumerable<ReportRowData> rows, Stream targetFileStream, string defaultFontFamily, double defaultFontSize)
        {
            Export(masterColumns, detailColumns, rows, targetFileStream, defaultFontFamily, defaultFontSize, ".xlsx", null);
        }

        public void Export(Dictionary<String, ReportColumnInfo> masterColumns, Dictionary<String, ReportColumnInfo> detailColumns, IEnumerable<ReportRowData> rows, Stream targetFileStream, string defaultFontFamily, double defaultFontSize, string outputExtension, string separator)
        {
            // An empty worksheet name on a new workbook selects its first sheet.
            SetReportGeneratorProperties(null, masterColumns, detailColumns, defaultFontFamily, defaultFontSize, outputExtension, string.Empty);
            // For CSV, Weblink columns take the plain hyperlink branch instead of the "Weblink"
            // alias branch; the comparison ignores case, so ".CSV" also counts.
            CreateExcelContentForQueryInstance(rows, 0, true, outputExtension.ToLower() != ".csv");

            if (outputExtension.ToLower() == ".csv")
            {
                new ExcelCellsService().ConvertToCsv(_workBook, targetFileStream, separator) ;
            }
            else
            {
                _workBook.Save(targetFileStream, SaveFormat.Xlsx);
            }
        }

        /// <summary>
        /// Lays out a heading row at startRowIndex when asked, then each master row. A row with
        /// detail data is followed by its own detail heading and detail rows. Sizing and grouping
        /// run once, after all rows are written.
        /// </summary>
        private void CreateExcelContentForQueryInstance(IEnumerable<ReportRowData> rows, int startRowIndex, bool createColumnHeadings, bool exportWeblinksAsLinkWithAlias)
        {
            // A start past the last row writes nothing at all, not even headings, and skips sizing
            // and grouping.
            if (startRowIndex > _maxRowIndex)
                return;

            int rowIndex = startRowIndex;
            // Also fixes the column Index values and the date system, so it must run before the
            // first ExportToCell.
            CreateMasterColumns(ref rowIndex, createColumnHeadings);

            // The row limit is checked per row; once it is passed, the remaining rows are dropped
            // silently.
            foreach (ReportRowData rowData in rows)
            {
                if (rowIndex > _maxRowIndex)
                    break;

                // The order of the data keys does not matter, because each value lands at its
                // column's Index. Keys with no matching visible column are ignored.
                foreach (var key in rowData.Data.Keys)
                {
                    ReportColumnInfo ci;
                    if (_masterColumns.TryGetValue(key, out ci) && !ci.IsHidden)
                    {
                        ExportToCell(rowData.Data[key], rowData.RowWeight, rowIndex, ci, exportWeblinksAsLinkWithAlias);
                    }
                }
                rowIndex++;

                // A null or empty DetailData adds no detail heading and no group.
                if (rowData.DetailData != null && rowData.DetailData.Count > 0)
                {
                    // Captured before the detail heading is written, so the group covers the
                    // heading and the detail rows. For example, a master row at 1 followed by a
                    // heading at 2 and three details at 3 to 5 gives the group 2 to 5 at level 1.
                    int detailCreationRow = rowIndex;
                    // Reassigns the detail indexes for every master row and writes a fresh heading
                    // row each time createColumnHeadings is set.
                    CreateDetailColumns(ref rowIndex, createColumnHeadings);
                    foreach (var detailDataDictionary in rowData.DetailData)
                    {
                        if (rowIndex > _maxRowIndex)
                            break;

                        foreach (var key in detailDataDictionary.Keys)
                        {
                            ReportColumnInfo ci;
                            if (_detailColumns.TryGetValue(key, out ci) && !ci.IsHidden)
                            {
                                ExportToCell(detailDataDictionary[key], rowData.RowWeight, rowIndex, ci,
                                    exportWeblinksAsLinkWithAlias);
                            }
                        }
                        rowIndex++;
                    }
                    // Detail rows use the master row's RowWeight. Without headings, the group
                    // covers only the detail rows.
                    _groups.Add(new GroupInfo(detailCreationRow, rowIndex - 1, 1));
                }
            }

            // Sizing runs before grouping, so rows that end up hidden are still measured.
            AutoSizeColumns();
            // The true argument collapses every group, so the sheet opens showing only the
            // ungrouped rows.
            CreateGroupsFromGroupInfos(true);
        }

        public void ExportHierarchical(Dictionary<String, ReportColumnInfo> masterColumns,
            List<HierarchicalReportRowData> rows,
            Stream targetFileStream, string defaultFontFamily, double defaultFontSize)
        {
            ExportHierarchical(masterColumns, rows, targetFileStream, defaultFontFamily, defaultFontSize, ".xlsx", null);
        }

        public void ExportHierarchical(Dictionary<String, ReportColumnInfo> masterColumns,
            List<HierarchicalReportRowData> rows,
            Stream targetFileStream, string defaultFontFamily, double defaultFontSize, string outputExtension, string separator)
        {
            // No detail columns exist in this layout, so child rows reuse the master columns.
            SetReportGeneratorProperties(null, masterColumns, null, defaultFontFamily, defaultFontSize, outputExtension, string.Empty);
            CreateExcelContentForHierarchicalQuery(rows, 0, true, outputExtension.ToLower() != ".csv");

            if (outputExtension.ToLower() == ".csv")
            {
                new ExcelCellsService().ConvertToCsv(_workBook, targetFileStream, separator);
            }
            else
            {
                _workBook.Save(targetFileStream, SaveFormat.Xlsx);
            }
        }

        public void GenerateHierarchicalQuery(String targetFilePath, Stream sourceStream, Dictionary<String, ReportColumnInfo> masterColumns, List<HierarchicalReportRowData> rows, string defaultFontFamily, double defaultFontSize, int startRowIndex, string worksheetName, bool createColumnHeadings)
        {
            string outputExtension = Path.GetExtension(targetFilePath);
            if (string.IsNullOrEmpty(outputExtension))
                outputExtension = ".xlsx";

            // The sourceStream acts as a template, as in GenerateQueryInstance, and the extension
            // of targetFilePath picks the limits.
            SetReportGeneratorProperties(sourceStream, masterColumns, null, defaultFontFamily, defaultFontSize, outputExtension, worksheetName);

            // Clears old output from the start row down before the tree is written.
            DeleteDataFromRowAndAllRowsBelow(startRowIndex);
            CreateExcelContentForHierarchicalQuery(rows, startRowIndex, createColumnHeadings, true);

            _workBook.Save(targetFilePath);
        }

        private void CreateExcelContentForHierarchicalQuery(List<HierarchicalReportRowData> rows, int startRowIndex, bool createColumnHeadings, bool exportWeblinksAsLinkWithAlias)
        {
            int rowIndex = startRowIndex;
            // Writes the single heading row; child rows get no headings of their own.
            CreateMasterColumns(ref rowIndex, createColumnHeadings);
            // Starts at level 0, so the top-level rows form no group and only child lists are
            // grouped.
            CreateRowsAndChildRows(rows, exportWeblinksAsLinkWithAlias, ref rowIndex);

            AutoSizeColumns();
            CreateGroupsFromGroupInfos(true);
        }

        /// <summary>
        /// Writes each row and then, depth first, its children, so every subtree sits directly
        /// under its parent. For example, a row A with children B and D, where B has a child C,
        /// fills rows 1 to 4 as A, B, C, D. That records the groups (3,3,2) and (2,4,1).
        /// </summary>
        private void CreateRowsAndChildRows(List<HierarchicalReportRowData> rows, bool exportWeblinksAsLinkWithAlias, ref int rowIndex, int groupLevel = 0)
        {
            // An empty child list returns before any group is recorded, so leaf rows add no empty
            // groups.
            if (rows.Count == 0)
                return;

            if (rowIndex > _maxRowIndex)
                return;

            // The group start is the first row of this list; its end is the last row written by
            // any descendant.
            int startIndex = rowIndex;

            foreach (HierarchicalReportRowData rowData in rows)
            {
                if (rowIndex > _maxRowIndex)
                    break;

                foreach (var key in rowData.Data.Keys)
                {
                    ReportColumnInfo ci;
                    if (_masterColumns.TryGetValue(key, out ci) && !ci.IsHidden)
                    {
                        ExportToCell(rowData.Data[key], rowData.RowWeight, rowIndex, ci, exportWeblinksAsLinkWithAlias);
                    }
                }

                // The fill is applied after the values are written and only sets shading, so
                // number formats and fonts survive.
                if (rowData.BackgroundColor != null)
                {
                    // The cast keeps the key type matching the cache dictionary.
                    Style style = GetOrCreateCellColorStyle((long)rowData.BackgroundColor);
                    ColorAllCellsInRow(rowIndex, style, _masterColumns.Values.ToList());
                }

                // Children start on the row after their parent.
                rowIndex++;

                CreateRowsAndChildRows(rowData.ChildRows, exportWeblinksAsLinkWithAlias, ref rowIndex, groupLevel + 1);
            }

            // Recorded after the recursion returns, so inner groups are added before their
            // enclosing group.
            if (groupLevel != 0)
            {
                _groups.Add(new GroupInfo(startIndex, rowIndex - 1, groupLevel));
            }
        }

        /// <summary>
        /// One cached style per color value. The long is cut to an int for Color.FromArgb, so
        /// 4294901760 (0xFFFF0000) becomes -65536, which reads as opaque red.
        /// </summary>
        private Style GetOrCreateCellColorStyle(long color)
        {
            Style colorStyle;
            _colorStyles.TryGetValue(color, out colorStyle);
            if (colorStyle != null)
                return colorStyle;

            colorStyle = _workBook.CreateStyle();
            colorStyle.Pattern = BackgroundType.Solid;
            // Pattern Solid with ForegroundColor sets the cell fill.
            colorStyle.ForegroundColor = Color.FromArgb((int)color);
            _colorStyles.Add(color, colorStyle);

            return colorStyle;
        }

        /// <summary>
        /// Fills every column from A to the last visible one, including empty cells, so the whole
        /// row reads as one band.
        /// </summary>
        private void ColorAllCellsInRow(int rowIndex, Style cellStyle, List<ReportColumnInfo> columnInfos)
        {
            string row = CellsHelper.RowIndexToName(rowIndex);
            // The range runs from column A to the highest Index, the last visible column; hidden
            // columns have Index -1. This relies on AssignColumnInfoIndexes having run.
            string lastColumn = CellsHelper.ColumnIndexToName(columnInfos.Max(ci => ci.Index));
            // Builds an A1-style reference such as "A5:D5" from the zero-based indexes.
            var range = _workSheet.Cells.CreateRange("A" + row + ":" + lastColumn + row);
            // Only the shading is copied, so fonts, alignment and number formats in the range
            // stay.
            StyleFlag flag = new StyleFlag { CellShading = true };
            range.ApplyStyle(cellStyle, flag);
        }

        /// <summary>
        /// Applies every recorded range once, deepest level first, so nested ranges end up inside
        /// the outer ones.
        /// </summary>
        private void CreateGroupsFromGroupInfos(bool hideAllGroups = false)
        {
            foreach (GroupInfo g in _groups.OrderByDescending(g => g.GroupLevel))
            {
                // The flag hides the rows of each group as it is created.
                _workSheet.Cells.GroupRows(g.StartIndex, g.EndIndex, hideAllGroups);
            }
        }

        /// <summary>
        /// Sets only the number format, so earlier font weight and alignment on the cell stay.
        /// </summary>
        private void SetDefaultCellStyle(Cell cell, ReportCellStyleFormat cellStyleFormat)
        {
            // A General format on a cell that is already General needs no change, and no style is
            // created for it.
            if (cellStyleFormat == ReportCellStyleFormat.General && cell.NumberCategoryType == NumberCategoryType.General)
                return;

            Style style;
            // The first use of a format creates its style, and later cells reuse it.
            if (!_defaultCellStyles.TryGetValue(cellStyleFormat, out style))
            {
                style = _workSheet.Workbook.CreateStyle();
                style.Number = AsposeCellStyleFormat.GetStyleNumber(cellStyleFormat);
                _defaultCellStyles.Add(cellStyleFormat, style);
            }

            // The flag limits SetStyle to the number format; without it, the whole cached style
            // would replace the cell style.
            StyleFlag styleFlag = new StyleFlag { NumberFormat = true };
            cell.SetStyle(style, styleFlag);
        }

        /// <summary>
        /// Fails before anything is written when the master column count breaks the file type
        /// limit. Otherwise it numbers the columns, picks the date system and writes the optional
        /// heading row.
        /// </summary>
        private void CreateMasterColumns(ref int rowIndex, bool createColumnHeadings)
        {
            // A MaxColumnCount of zero or less means no limit. The count includes hidden columns.
            if (_targetFileTypeLimits.MaxColumnCount > 0 && _masterColumns.Count > _targetFileTypeLimits.MaxColumnCount)
                throw new Exception(string.Format("It is not possible to display more than {0} columns (master) in the table. Current columns: {1}", _targetFileTypeLimits.MaxColumnCount, _masterColumns.Count));

            // Master columns start at column A, index 0.
            AssignColumnInfoIndexes(_masterColumns, 0);
            if (_masterColumns.Values.Concat(_detailColumns?.Values ?? Enumerable.Empty<ReportColumnInfo>()).Any(ci => ci.Datatype == ReportCellDataType.Timespan))
            {
                // Negative durations come from the "=-Time(...)" formulas written for Timespan
                // columns. The Excel 1900 date system cannot show negative times, so a master or
                // detail Timespan column switches the whole workbook to the 1904 date system
                // before any row is written.
                _workBook.Settings.Date1904 = true;
            }

            // Without headings, the first data row is the start row itself.
            if (createColumnHeadings)
            {
                CreateColumns(rowIndex, _masterColumns, _masterBackColor, _masterForeColor);
                rowIndex++;
            }
        }

        /// <summary>
        /// Detail headings sit one column to the right of the master columns; this runs once per
        /// master row that has details.
        /// </summary>
        private void CreateDetailColumns(ref int rowIndex, bool createColumnHeadings)
        {
            // One column is added to the count because column 0 stays free for detail rows.
            if (_targetFileTypeLimits.MaxColumnCount > 0 && _detailColumns.Count + 1 > _targetFileTypeLimits.MaxColumnCount)
                throw new Exception(string.Format("It is not possible to display more than {0} columns (detail) in the table. Current columns (+1): {1}", _targetFileTypeLimits.MaxColumnCount, _detailColumns.Count));

            // Indexes start at 1, so every visible detail column is shifted right by one.
            AssignColumnInfoIndexes(_detailColumns, 1);
            if (createColumnHeadings)
            {
                CreateColumns(rowIndex, _detailColumns, _detailBackColor, _detailForeColor);
                // Puts an empty value in column 0 of the detail heading row, which no detail
                // column uses.
                _workSheet.Cells[rowIndex, 0].Value = string.Empty;
                rowIndex++;
            }
        }

        /// <summary>
        /// Writes a bold heading cell for each visible column at its Index. Fill and font color are
        /// added only when given.
        /// </summary>
        private void CreateColumns(int rowIndex, Dictionary<String, ReportColumnInfo> columns, Color? backColor, Color? foreColor)
        {
            // A fresh heading style is created on each call rather than cached.
            Style columnStyle = _workSheet.Workbook.CreateStyle();
            columnStyle.Font.IsBold = true;
            StyleFlag flag = new StyleFlag { FontBold = true };
            // Each optional color also switches on its StyleFlag bit; without the bit, SetStyle
            // would ignore that part of the style.
            if (backColor != null)
            {
                columnStyle.ForegroundColor = (Color)backColor;
                columnStyle.Pattern = BackgroundType.Solid;
                flag.CellShading = true;
            }
            if (foreColor != null)
            {
                columnStyle.Font.Color = (Color)foreColor;
                flag.FontColor = true;
            }

            // Headings follow the dictionary's enumeration order, the same order
            // AssignColumnInfoIndexes used.
            foreach (ReportColumnInfo ci in columns.Values)
            {
                if (!ci.IsHidden)
                {
                    // Indexes only grow in enumeration order, so once one is past the limit no
                    // later visible heading fits.
                    if (ci.Index > _maxColumnIndex)
                        break;

                    var cell = _workSheet.Cells[rowIndex, ci.Index];
                    cell.SetStyle(columnStyle, flag);
                    // A name starting with a sign character is escaped so it is not read as a
                    // formula.
                    cell.PutValue(EscapeFormula(ci.DisplayName));
                }
            }
        }

        /// <summary>
        /// Gives visible columns consecutive indexes from columnStartIndex in enumeration order,
        /// and hidden ones -1. For example, a start of 1 with a visible, a hidden and a visible
        /// column gives 1, -1 and 2.
        /// </summary>
        private void AssignColumnInfoIndexes(Dictionary<String, ReportColumnInfo> columns, int columnStartIndex)
        {
            // Starts one below the first index because it is incremented before use.
            int currentColumnIndex = columnStartIndex - 1;
            foreach (ReportColumnInfo ci in columns.Values)
            {
                if (ci.IsHidden)
                {
                    ci.Index = -1; //overflow column index for hidden columns
                }
                else
                {
                    currentColumnIndex++;

                    if (currentColumnIndex > _maxColumnIndex)
                        ci.Index = -1; //overflow column index for columns beyond the sheet limit
                    else
                        ci.Index = currentColumnIndex;
                }
            }
        }

        /// <summary>
        /// Prefixes an apostrophe to text that IsFormula flags, so "=A1" is written as "'=A1".
        /// </summary>
        private String EscapeFormula(String value)
        {
            if (IsFormula(value))
                value = "\'" + value;
            return value;
        }

        /// <summary>
        /// True only when the first character is an apostrophe, "=", "-" or "+". An empty string
        /// gives -1 from IndexOfAny and returns false.
        /// </summary>
        private bool IsFormula(String value)
        {
            // A sign character later in the text, as in "a-b", returns a nonzero index and does
            // not count.
            int formulaSignIndex = value.IndexOfAny(new[] { '\'', '=', '-', '+' });
            return (value.Length > 0 && formulaSignIndex == 0);
        }

        /// <summary>
        /// Fits widths to content, adds a margin and caps them, then fits row heights. It runs
        /// after all values, so the final content decides the sizes.
        /// </summary>
        private void AutoSizeColumns()
        {
            _workSheet.AutoFitColumns();

            // Only columns up to the last data column are adjusted.
            for (int i = _workSheet.Cells.MinColumn; i <= _workSheet.Cells.MaxDataColumn; i++)
            {
                var column = _workSheet.Cells.Columns[i];
                // For example, with a cap of 150, an auto-fitted width of 40 becomes 41 and a
                // width of 160 becomes 150.
                column.Width += 1;
                if (column.Width > _maxColumnWidth)
                    column.Width = _maxColumnWidth;
            }

            // Row heights are fitted after the widths are final, so wrapped text gets the height
            // its capped width needs.
            _workSheet.AutoFitRows();
            // Runs after both fits and sets the final scale of the icon pictures.
            ResetIconScales();
        }

        /// <summary>
        /// Sets width and height scale back to DefaultIconScale on every picture shown as an icon.
        /// Pictures without that flag keep their scale.
        /// </summary>
        private void ResetIconScales()
        {
            foreach (Picture pic in _workSheet.Pictures)
            {
                if (pic.DisplayAsIcon)
                {
                    pic.WidthScale = DefaultIconScale;
                    pic.HeightScale = DefaultIconScale;
                }
            }
        }

        /// <summary>
        /// Writes one value into the cell at the column's Index of the given row. The row weight
        /// font is applied first, then the type-specific format, and at the end the top alignment.
        /// </summary>
        private void ExportToCell(object cellValue, ReportRowWeight weight, int row, ReportColumnInfo columnInfo, bool exportWeblinksAsLinkWithAlias)
        {
            // A null value or column leaves the cell unwritten and unstyled.
            if (cellValue == null || columnInfo == null)
                return;

            var cell = _workSheet.Cells[row, columnInfo.Index];

            // Weight is applied before the type-specific styles, which read the cell style back
            // and change only their own parts, so bold, underline or italic stays.
            SetCellWeight(cell, weight);

            // Types with no case write no value but still get the weight and the top alignment.
            switch (columnInfo.Datatype)
            {
                // Numbers are written as they come; only the column's number format is added.
                case ReportCellDataType.Decimal:
                case ReportCellDataType.Integer:
                case ReportCellDataType.Currency:
                    {
                        SetDefaultCellStyle(cell, columnInfo.CellStyleFormat);
                        cell.PutValue(cellValue);
                        break;
                    }
                // Values that are not DateTime are skipped, and the cell keeps only its weight and
                // alignment.
                case ReportCellDataType.Datetime:
                    {
                        if (cellValue != null && cellValue.GetType() == typeof(DateTime))
                        {
                            DateTime dt = (DateTime)cellValue;
                            // A value at midnight is shown as a plain date; a value with a time
                            // uses the column's format.
                            if (dt.TimeOfDay == TimeSpan.Zero)
                            {
                                SetDefaultCellStyle(cell, ReportCellStyleFormat.Date);
                            }
                            else
                            {
                                SetDefaultCellStyle(cell, columnInfo.CellStyleFormat);
                            }
                            cell.PutValue(dt);
                        }
                        break;
                    }
                // Decodes the bytes only to read the image size; the original bytes are what go
                // into the sheet.
                case ReportCellDataType.IconSmall:
                case ReportCellDataType.IconMedium:
                    {
                        if (cellValue != null && cellValue.GetType() == typeof(byte[]))
                        {
                            try
                            {
                                // A byte array that is not an image makes ConvertFrom throw. The
                                // catch returns, which also skips the top alignment at the end.
                                ImageConverter converter = new ImageConverter();
                                using Image image = (Image)converter.ConvertFrom(cellValue);

                                if (image != null)
                                {
                                    // A new stream holds the raw bytes for the picture collection.
                                    var bytes = cellValue as byte[];
                                    var stream = new MemoryStream();
                                    stream.Write(bytes, 0, bytes.Length);

                                    int pictureIndex;

                                    if (columnInfo.Datatype == ReportCellDataType.IconMedium)
                                    {
                                        // Each dimension of at least 100 pixels passes 100 and a
                                        // smaller one passes -1. For example, a 64 by 200 image
                                        // gives a width of -1 and a height of 100.
                                        int height = image.Height < 100 ? -1 : 100;
                                        int width = image.Width < 100 ? -1 : 100;
                                        // The last two arguments are the width and the height
                                        // passed to the picture collection, as the small-icon
                                        // branch also does.
                                        pictureIndex = _workSheet.Pictures.Add(row, columnInfo.Index, stream, width, height);
                                        _workSheet.Pictures[pictureIndex].DisplayAsIcon = columnInfo.Datatype == ReportCellDataType.IconMedium;
                                    }
                                    else
                                    {
                                        // Small icons always get DefaultIconScale in both
                                        // dimensions, whatever the image size.
                                        pictureIndex = _workSheet.Pictures.Add(row, columnInfo.Index, stream, DefaultIconScale, DefaultIconScale);
                                        _workSheet.Pictures[pictureIndex].DisplayAsIcon = columnInfo.Datatype == ReportCellDataType.IconSmall;
                                    }
                                    // The pictures float freely and do not resize themselves, so
                                    // later column and row fitting does not move or stretch them.
                                    _workSheet.Pictures[pictureIndex].Placement = PlacementType.FreeFloating;
                                    _workSheet.Pictures[pictureIndex].IsAutoSize = false;
                                }
                            }
                            catch
                            {
                                return;
                            }
                        }
                        break;
                    }

                // The value is written as it comes, with no number format and no escaping.
                case ReportCellDataType.Enum:
                    {
                        if (cellValue != null)
                        {
                            cell.PutValue(cellValue);
                        }
                        break;
                    }

                // A ReportStateData contributes its StateText, a string is used as it is, and
                // anything else goes through Convert.ToString.
                case ReportCellDataType.String:
                case ReportCellDataType.Name:
                case ReportCellDataType.ActiveState:
                case ReportCellDataType.Symbol:
                    {
                        if (cellValue != null)
                        {
                            string stringValue;
                            switch (cellValue)
                            {
                                case ReportStateData data:
                                    stringValue = data.StateText;
                                    break;
                                case string s:
                                    stringValue = s;
                                    break;
                                default:
                                    stringValue = Convert.ToString(cellValue);
                                    break;
                            }

                            // A null text, such as a missing StateText, returns before any style
                            // is set and so also skips the top alignment.
                            if (stringValue == null)
                                return;

                            // Applied before the alignment changes below, which read the cell
                            // style back and keep this number format.
                            SetDefaultCellStyle(cell, columnInfo.CellStyleFormat);

                            // Symbol text is centered, ActiveState text is right aligned, and all
                            // other text wraps so long values grow the row height in AutoFitRows.
                            if (columnInfo.Datatype == ReportCellDataType.Symbol)
                            {
                                Style alignmentStyle = cell.GetStyle();
                                alignmentStyle.HorizontalAlignment = TextAlignmentType.Center;
                                cell.SetStyle(alignmentStyle);
                            }
                            else if (columnInfo.Datatype == ReportCellDataType.ActiveState)
                            {
                                Style alignmentStyle = cell.GetStyle();
                                alignmentStyle.HorizontalAlignment = TextAlignmentType.Right;
                                cell.SetStyle(alignmentStyle);
                            }
                            else
                            {
                                Style wrapStyle = cell.GetStyle();
                                wrapStyle.IsTextWrapped = true;
                                cell.SetStyle(wrapStyle);
                            }

                            // Only text that starts with an RTF header goes to HandleRtfText; any
                            // other text is written as it is.
                            if (stringValue.StartsWith(@"{\rtf"))
                            {
                                HandleRtfText(cell, stringValue);
                            }
                            else
                            {
                                // Text longer than the cell limit is cut to exactly the limit and
                                // a warning gives the cell position.
                                if (stringValue.Length > FileTypeLimits.ExcelCellMaxCharCount)
                                {
                                    stringValue = stringValue.Remove(FileTypeLimits.ExcelCellMaxCharCount);
                                    _logger.WarnFormat("Value in cell (Col:{0} Row:{1}) was truncated.", cell.Column, cell.Row);
                                }
                                cell.PutValue(EscapeFormula(stringValue));
                            }
                        }
                        break;
                    }
                // Values that are not ReportStateData are ignored.
                case ReportCellDataType.StateString:
                    {
                        ReportStateData data = cellValue as ReportStateData;
                        if (data != null)
                        {
                            int pictureIndex;
                            // The plain state text is written first, so it stays if adding the
                            // icon fails.
                            cell.PutValue(data.StateText);
                            try
                            {
                                // A null StateIcon throws here, and the catch returns with the
                                // plain text in place.
                                var stream = new MemoryStream();
                                stream.Write(data.StateIcon, 0, data.StateIcon.Length);

                                pictureIndex = _workSheet.Pictures.Add(row, columnInfo.Index, stream, DefaultIconScale, DefaultIconScale);
                                _workSheet.Pictures[pictureIndex].DisplayAsIcon = true;
                                _workSheet.Pictures[pictureIndex].Placement = PlacementType.FreeFloating;
                                _workSheet.Pictures[pictureIndex].IsAutoSize = false;
                                _workSheet.Pictures[pictureIndex].TextVerticalAlignment = TextAlignmentType.Center;

                                // Once the icon is placed, the text is written again with five
                                // leading spaces.
                                cell.PutValue("     " + data.StateText);
                            }
                            catch
                            {
                                return;
                            }
                        }
                        break;
                    }

                // Anything that is not a string is converted to text; a null or empty result
                // writes nothing and skips the top alignment.
                case ReportCellDataType.Url:
                case ReportCellDataType.Weblink:
                    {
                        string stringValue;
                        switch (cellValue)
                        {
                            case string s:
                                stringValue = s;
                                break;
                            default:
                                stringValue = Convert.ToString(cellValue);
                                break;
                        }

                        if (string.IsNullOrEmpty(stringValue))
                            return;

                        // With aliases on, a Weblink cell shows the text "Weblink" and links to
                        // the value. Url columns, and every cell when aliases are off, use the
                        // four-argument call.
                        if (exportWeblinksAsLinkWithAlias && columnInfo.Datatype.Equals(ReportCellDataType.Weblink))
                        {
                            _workSheet.Hyperlinks.Add(cell.Name, cell.Name, stringValue, "Weblink", string.Empty);
                        }
                        else
                        {
                            // The range is one row by one column, so only this cell links to the
                            // value.
                            _workSheet.Hyperlinks.Add(cell.Name, 1, 1, stringValue);
                        }
                        break;
                    }
                // A TimeSpan or a DateTime's time of day is written as "hh:mm" text. An Int64 is
                // treated as minutes and becomes a TIME formula, and a string is written as it is.
                case ReportCellDataType.Timespan:
                    {
                        if (cellValue != null)
                        {
                            Style formatStyle = cell.GetStyle();
                            // The elapsed-hours format is applied to the whole column after the
                            // value has been written, so whole days count into the hours.
                            formatStyle.Custom = "[h]:mm";

                            // Read separately from formatStyle, so the column format below is not
                            // part of this cell-level change.
                            Style alignmentStyle = cell.GetStyle();
                            alignmentStyle.HorizontalAlignment = TextAlignmentType.Right;
                            cell.SetStyle(alignmentStyle);

                            SetDefaultCellStyle(cell, columnInfo.CellStyleFormat);
                            // For example, 3 hours 7 minutes gives "03:07", and 1 day 2 hours 5
                            // minutes gives "26:05".
                            if (cellValue.GetType() == typeof(TimeSpan))
                            {
                                cell.PutValue(FormatTimeSpan((TimeSpan)cellValue));
                            }
                            else if (cellValue.GetType() == typeof(DateTime))
                            {
                                var dt = (DateTime)cellValue;
                                cell.PutValue(FormatTimeSpan(dt.TimeOfDay));
                            }
                            else if (cellValue.GetType() == typeof(Int64))
                            {
                                // See FormatFormula; this is the only branch here that can yield a
                                // negative duration.
                                cell.Formula = FormatFormula((Int64)cellValue);
                            }
                            else if (cellValue.GetType() == typeof(string))
                            {
                                cell.PutValue(cellValue as string);
                            }

                            // Applies the custom format change to the style object before it is
                            // used.
                            formatStyle.Update();
                            // Calculates every formula in the workbook each time a Timespan cell
                            // is written, so the new formula has a value.
                            _workBook.CalculateFormula();
                            // Sets only the number format, for the whole column, so every cell in
                            // it shows elapsed hours.
                            _workSheet.Cells.ApplyColumnStyle(columnInfo.Index, formatStyle, new StyleFlag { NumberFormat = true });
                        }
                        break;
                    }
                // Other value types are skipped. Right alignment is set before the number formats
                // so it stays in the cell style.
                case ReportCellDataType.Date:
                    {
                        if (cellValue != null && cellValue.GetType() == typeof(DateTime))
                        {
                            Style formatStyle = _workBook.CreateStyle();
                            formatStyle.Custom = "dddd, dd.MM.yyyy";

                            Style alignmentStyle = cell.GetStyle();
                            alignmentStyle.HorizontalAlignment = TextAlignmentType.Right;
                            cell.SetStyle(alignmentStyle);

                            // The same midnight rule as the Datetime case chooses between the date
                            // format and the column's format.
                            if (((DateTime)cellValue).TimeOfDay == TimeSpan.Zero)
                            {
                                SetDefaultCellStyle(cell, ReportCellStyleFormat.Date);
                            }
                            else
                            {
                                SetDefaultCellStyle(cell, columnInfo.CellStyleFormat);
                            }

                            cell.PutValue((DateTime)cellValue);

                            // The custom weekday and date format is set last, as the number format
                            // alone, so alignment and row weight stay.
                            cell.SetStyle(formatStyle, new StyleFlag { NumberFormat = true });
                        }
                        break;
                    }
                // Report names are centered text and grouping ids are written as numbers; other
                // types write nothing.
                case ReportCellDataType.ReportReference:
                    {
                        if (cellValue != null)
                        {
                            if (cellValue is string reportName)
                            {
                                Style alignmentStyle = cell.GetStyle();
                                alignmentStyle.HorizontalAlignment = TextAlignmentType.Center;
                                cell.SetStyle(alignmentStyle);

                                cell.PutValue(reportName);
                            }
                            else if (cellValue is long groupingId)
                            {
                                // The long is converted to double before it is written.
                                cell.PutValue((double) groupingId);
                            }
                        }
                        break;
                    }
            }

            // Every path that reaches the end, including the types with no case, leaves the cell
            // aligned to the top.
            var cellStyle = cell.GetStyle();
            cellStyle.VerticalAlignment = TextAlignmentType.Top;
            cell.SetStyle(cellStyle);
        }

        private String FormatFormula(long cellValue)
        {
            // TIME wraps at 24 hours, so whole days are added outside it. A value of 90 gives
            // "=Time(0,90,0)+0", which is 1:30, and 1500 gives "=Time(0,60,0)+1", which is 25:00.
            // A value of -90 gives "=-Time(0,90,0)-0". A value of zero takes the second branch and
            // gives "=-Time(0,0,0)-0".
            if (cellValue > 0)
                return String.Format("=Time(0,{0},0)+{1}", cellValue % 1440, cellValue / 1440);
            // Both parts use the absolute value, so the minutes wrap within a day and the whole
            // days are subtracted after the negated TIME.
            return String.Format("=-Time(0,{0},0)-{1}", Math.Abs(cellValue) % 1440, Math.Abs(cellValue) / 1440);
        }

        /// <summary>
        /// Whole hours past a day are kept in the hour part instead of wrapping, so the text can
        /// pass 23 hours.
        /// </summary>
        private static string FormatTimeSpan(TimeSpan timeSpan)
        {
            // Below a day, Hours is the whole hour count; for example, 90 minutes gives "01:30".
            if (timeSpan.TotalHours < 24)
            {
                return String.Format("{0:00}:{1:00}", timeSpan.Hours, timeSpan.Minutes);
            }

            // TotalHours is truncated toward zero, so 25.9 hours shows as "25".
            return $"{(int)timeSpan.TotalHours:00}:{timeSpan.Minutes:00}";
        }

        /// <summary>
        /// Heavy rows are bold, Medium rows underlined and Light rows italic. Any other weight
        /// still rewrites the cell's current style unchanged.
        /// </summary>
        private void SetCellWeight(Cell cell, ReportRowWeight weight)
        {
            Style newStyle = cell.GetStyle();
            switch (weight)
            {
                case ReportRowWeight.Heavy:
                    newStyle.Font.IsBold = true;
                    break;
                case ReportRowWeight.Medium:
                    newStyle.Font.Underline = FontUnderlineType.Single;
                    break;
                case ReportRowWeight.Light:
                    newStyle.Font.IsItalic = true;
                    break;
            }
            // The style read from the cell is written back whole, so the weight adds to the cell's
            // existing style.
            cell.SetStyle(newStyle);
        }

        /// <summary>
        /// Turns RTF into cell text through a Windows Forms RichTextBox. Unless RTF formatting is
        /// ignored, it then copies runs of equal character formatting into the cell as font runs.
        /// </summary>
        private void HandleRtfText(Cell cell, string str)
        {
            using RichTextBox rtb = new RichTextBox();
            // The box parses the RTF, so Text gives the plain text and the selection properties
            // give the formatting of each character.
            rtb.Rtf = str;

            // The same character limit as plain strings applies to the parsed text.
            if (rtb.Text.Length > FileTypeLimits.ExcelCellMaxCharCount)
            {
                rtb.Text = rtb.Text.Remove(FileTypeLimits.ExcelCellMaxCharCount);
                _logger.WarnFormat("RTF value in cell (Col:{0} Row:{1}) was truncated.", cell.Column, cell.Row);
            }

            // Trailing line break characters are trimmed before writing, and the text is escaped
            // like any other cell text.
            cell.PutValue(EscapeFormula(rtb.Text.TrimEnd(Environment.NewLine.ToCharArray())));

            // When formatting is ignored, the cell keeps only the plain text written above.
            if (!_ignoreRtfFormat)
            {
                try
                {
                    // Defining default formattings
                    Color defaultColor = rtb.SelectionColor;
                    // The first character's formatting starts the first run, since the selection
                    // begins at position 0.
                    bool defaultBold = rtb.SelectionFont.Bold;
                    bool defaultItalic = rtb.SelectionFont.Italic;
                    bool defaultUnderline = rtb.SelectionFont.Underline;
                    bool defaultStrikeout = rtb.SelectionFont.Strikeout;
                    float defaultSize = rtb.SelectionFont.Size;
                    string defaultFontName = rtb.SelectionFont.OriginalFontName;
                    int defaultCharOffset = rtb.SelectionCharOffset;

                    // Start of the run that has not been written yet.
                    int currentSectionStartIndex = 0;

                    // Selects one character at a time and compares it with the current run. For
                    // example, "abCD" with only "CD" bold writes characters 0 to 1 plainly at i=2,
                    // then characters 2 to 3 bold at i=3.
                    for (int i = 0; i < rtb.TextLength; i++)
                    {
                        // Setting the start and the length selects exactly character i, so the
                        // selection properties report that character alone.
                        rtb.SelectionStart = i;
                        rtb.SelectionLength = 1;

                        //Setting default formattings
                        bool isDefaultFormat = true;
                        // Any of the eight compared properties that differs ends the current run.
                        if (rtb.SelectionColor != defaultColor)
                            isDefaultFormat = false;
                        if (rtb.SelectionFont.Bold != defaultBold)
                            isDefaultFormat = false;
                        if (rtb.SelectionFont.Italic != defaultItalic)
                            isDefaultFormat = false;
                        if (rtb.SelectionFont.Underline != defaultUnderline)
                            isDefaultFormat = false;
                        if (rtb.SelectionFont.Strikeout != defaultStrikeout)
                            isDefaultFormat = false;
                        if (rtb.SelectionFont.Size != defaultSize)
                            isDefaultFormat = false;
                        if (rtb.SelectionFont.OriginalFontName != defaultFontName)
                            isDefaultFormat = false;
                        if (rtb.SelectionCharOffset != defaultCharOffset)
                            isDefaultFormat = false;

                        // A run is written when the formatting changes, or on the last character
                        // even if nothing changed.
                        if (!isDefaultFormat || i >= rtb.TextLength - 1)
                        {
                            // A run closed by a format change ends before character i. Otherwise
                            // the final run includes i. For example, a change at i=3 with a run
                            // start of 0 formats characters 0 to 2.
                            FontSetting section = rtb.TextLength - 1 > i || !isDefaultFormat ? cell.Characters(currentSectionStartIndex, i - currentSectionStartIndex) : cell.Characters(currentSectionStartIndex, (i - currentSectionStartIndex) + 1);
                            // The run gets the formatting it was collected under, not the
                            // formatting of character i.
                            section.Font.Color = defaultColor;
                            section.Font.IsBold = defaultBold;
                            section.Font.IsItalic = defaultItalic;
                            section.Font.Underline = defaultUnderline ? FontUnderlineType.Single : FontUnderlineType.None;
                            section.Font.IsStrikeout = defaultStrikeout;
                            section.Font.Size = (int) defaultSize;
                            section.Font.Name = defaultFontName;
                            // A negative character offset becomes subscript and a positive one
                            // superscript.
                            section.Font.IsSubscript = defaultCharOffset < 0;
                            section.Font.IsSuperscript = defaultCharOffset > 0;

                            //Setting the new values as default
                            defaultColor = rtb.SelectionColor;
                            // The formatting of character i starts the next run.
                            defaultBold = rtb.SelectionFont.Bold;
                            defaultItalic = rtb.SelectionFont.Italic;
                            defaultUnderline = rtb.SelectionFont.Underline;
                            defaultStrikeout = rtb.SelectionFont.Strikeout;
                            defaultSize = rtb.SelectionFont.Size;
                            defaultFontName = rtb.SelectionFont.OriginalFontName;
                            defaultCharOffset = rtb.SelectionCharOffset;
                            // The next run starts at the character that changed.
                            currentSectionStartIndex = i;
                            // A change at the last character leaves it as a run of its own, which
                            // the next pass over the same character writes with its new formatting.
                            if (!isDefaultFormat && i == rtb.TextLength - 1)
                                i--;
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure only logs its message; the plain text written earlier stays in the
                    // cell, with any runs set before the failure.
                    _logger.Error(e.Message);
                }
            }
        }

        /// <summary>
        /// Clears content from rowIndex to the last used row without shifting rows. The pictures,
        /// groups, fills, bold and font colors of that area go too, so the rows above keep their
        /// content.
        /// </summary>
        private void DeleteDataFromRowAndAllRowsBelow(int rowIndex)
        {
            //delete pictures in deleted rows
            var collection = _workSheet.Pictures;
            // Walks backward so RemoveAt does not shift pictures that are still to be checked.
            for (int i = collection.Count - 1; i >= 0; i--)
            {
                // Any picture that reaches into the cleared area is removed, even one that starts
                // above it.
                if (collection[i].LowerRightRow >= rowIndex)
                    collection.RemoveAt(i);
            }

            // When rowIndex is past the last used row, nothing is left to clear besides the
            // pictures.
            if (rowIndex > _workSheet.Cells.MaxRow)
                return;

            // Removes the outline grouping of the old rows so the new groups start from level
            // zero.
            _workSheet.Cells.UngroupRows(rowIndex, _workSheet.Cells.MaxRow, true);
            // ShiftType.None leaves the rows in place and only empties the cells.
            _workSheet.Cells.DeleteRange(rowIndex, 0, _workSheet.Cells.MaxRow, _workSheet.Cells.MaxColumn, ShiftType.None);

            // Converts the zero-based index to the sheet's one-based row name, so index 4 gives
            // "5".
            string startNumber = CellsHelper.RowIndexToName(rowIndex);

            //reset color to white in newly uninitialized area; the deletion can leave MaxRow above
            //rowIndex, and the range must not reach up into the rows kept above it
            string rowName = CellsHelper.RowIndexToName(Math.Max(rowIndex, _workSheet.Cells.MaxRow));
            // Covers every used column so stale fills outside the report columns are also cleared.
            string colName = CellsHelper.ColumnIndexToName(_workSheet.Cells.MaxColumn);

            Range range = _workSheet.Cells.CreateRange("A" + startNumber + ":" + colName + rowName); // Range for Style

            // A new style is created on each call.
            Style style = _workBook.CreateStyle(); // Creates Style

            // Pattern None removes the fill; black and not bold reset any heading or weight look
            // in the cleared rows.
            style.BackgroundColor = Color.White; // Sets background color
            style.Pattern = BackgroundType.None;// Sets pattern
            style.Font.Color = Color.Black;

            //set text to not bold
            style.Font.IsBold = false;

            // Only shading, bold and font color are applied, so number formats and alignment in
            // the range stay.
            StyleFlag flag = new StyleFlag();
            flag.CellShading = true;
            flag.FontBold = true;
            flag.FontColor = true;

            // Applies the reset across the whole cleared range in one call.
            range.ApplyStyle(style, flag);
        }

        /// <summary>
        /// Rebuilds group ranges from the outline levels already on the sheet. It starts at
        /// rowIndex with the given level and recurses when a deeper level appears. It stops when
        /// the level drops below groupLevel or the data rows run out.
        /// </summary>
        private void ReadGroupsAndSubGroupsInfo(List<GroupInfo> groupInfos, int groupLevel, ref int rowIndex)
        {
            // Start of the range this call reports, with rowIndex left one past its end.
            int startIndex = rowIndex;
            // Starts equal to groupLevel, so the first row always counts at this level and is
            // never read first.
            int reportGroupLevel = groupLevel;
            // For example, levels 1, 2, 1, 0 on rows 5 to 8, read from row 5 at level 1, give the
            // groups (6,6,2) and then (5,7,1).
            while (groupLevel <= reportGroupLevel)
            {
                // A deeper row hands the whole nested run to a recursive call, which moves
                // rowIndex past it.
                if (reportGroupLevel > groupLevel)
                {
                    ReadGroupsAndSubGroupsInfo(groupInfos, groupLevel + 1, ref rowIndex);
                }
                else
                {
                    rowIndex++;
                }

                // Past the last data row no outline level is read, and the range closes at the
                // last row counted.
                if (rowIndex > _workSheet.Cells.MaxDataRow)
                    break;

                // The level of the next row decides whether to continue, recurse or stop.
                reportGroupLevel = _workSheet.Cells.GetGroupedRowOutlineLevel(rowIndex);
            }

            // Level 0 is the ungrouped base and is never recorded as a group.
            if (groupLevel != 0)
                groupInfos.Add(new GroupInfo(startIndex, rowIndex - 1, groupLevel));
        }
    }
}
