// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
// The file work is handed on to NPOI; CSV is read and written by CsvFile.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Cells.Drawing;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Aspose.Cells
{
    /// <summary>
    /// A workbook in memory, read from and saved to .xlsx, .xls or CSV.
    /// </summary>
    public class Workbook : IDisposable
    {
        /// <summary>
        /// Creates a new .xlsx workbook with one worksheet.
        /// </summary>
        public Workbook() : this(WithSheet(new XSSFWorkbook()))
        {
        }

        /// <summary>
        /// Opens an .xlsx or .xls workbook, telling the format by the content.
        /// </summary>
        /// <param name="stream">The workbook stream.</param>
        public Workbook(Stream stream) : this(WorkbookFactory.Create(stream))
        {
        }

        /// <summary>
        /// Reads a CSV file into the one worksheet of a new workbook; an empty field makes no cell.
        /// </summary>
        /// <param name="stream">The CSV stream.</param>
        /// <param name="loadOptions">The options holding the separator.</param>
        public Workbook(Stream stream, TxtLoadOptions loadOptions) : this()
        {
            var rows = CsvFile.Read(stream, loadOptions.Separator);
            var cells = Worksheets[0].Cells;
            for (int row = 0; row < rows.Count; row++)
            {
                for (int column = 0; column < rows[row].Count; column++)
                {
                    if (rows[row][column].Length > 0)
                        cells[row, column].PutValue(rows[row][column]);
                }
            }
        }

        internal Workbook(IWorkbook workbook)
        {
            Npoi = workbook;
            Styles = new NpoiStyles(workbook);
            Settings = new WorkbookSettings(workbook);
            Formatter = new DataFormatter(Settings.CultureInfo) { UseCachedValuesForFormulaCells = true };
            Worksheets = new WorksheetCollection(this);
        }

        internal IWorkbook Npoi { get; }

        internal NpoiStyles Styles { get; }

        /// <summary>
        /// Formats cell values as their number formats display them.
        /// </summary>
        internal DataFormatter Formatter { get; }

        /// <summary>
        /// Gets the worksheets.
        /// </summary>
        public WorksheetCollection Worksheets { get; }

        /// <summary>
        /// Gets the workbook settings.
        /// </summary>
        public WorkbookSettings Settings { get; }

        /// <summary>
        /// Gets or sets the default style; its font name and size become the workbook's default font.
        /// </summary>
        public Style DefaultStyle
        {
            get
            {
                return Styles.Read(Npoi.GetCellStyleAt(0));
            }
            set
            {
                var font = Npoi.GetFontAt(0);
                if (value.Font.Name != null)
                    font.FontName = value.Font.Name;
                if (value.Font.Size > 0)
                    font.FontHeightInPoints = value.Font.Size;
                Styles.Clear();
            }
        }

        /// <summary>
        /// Creates a style that holds only the parts set on it.
        /// </summary>
        public Style CreateStyle()
        {
            return new Style();
        }

        /// <summary>
        /// Calculates every formula of the workbook and keeps the results in the cells.
        /// </summary>
        public void CalculateFormula()
        {
            Npoi.GetCreationHelper().CreateFormulaEvaluator().EvaluateAll();
        }

        /// <summary>
        /// Saves the first worksheet as CSV, values as displayed.
        /// </summary>
        public void Save(Stream stream, TxtSaveOptions saveOptions)
        {
            var cells = Worksheets[0].Cells;
            var rows = Enumerable.Range(0, cells.MaxDataRow + 1).Select(row => Enumerable.Range(0, cells.MaxDataColumn + 1)
                .Select(column => cells.GetCell(row, column)?.StringValue ?? string.Empty));
            string separator = saveOptions.SeparatorString ?? ",";
            CsvFile.Write(stream, rows, separator, saveOptions.Encoding ?? Encoding.UTF8);
        }

        /// <summary>
        /// Saves the workbook to a stream as .xlsx.
        /// </summary>
        public void Save(Stream stream, SaveFormat saveFormat)
        {
            (Npoi is HSSFWorkbook ? ConvertTo(false) : Npoi).Write(stream, true);
        }

        /// <summary>
        /// Saves the workbook to a file in the format its extension names: .xls as the binary
        /// format, anything else as OOXML (.xlsm macro-enabled).
        /// </summary>
        public void Save(string fileName)
        {
            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            bool binary = extension == ".xls";
            IWorkbook target = binary == (Npoi is HSSFWorkbook) ? Npoi : ConvertTo(binary);
            if (extension == ".xlsm")
                ((XSSFWorkbook)target).WorkbookType = XSSFWorkbookType.XLSM;
            using (var file = File.Create(fileName))
            {
                target.Write(file, false);
            }
        }

        /// <summary>
        /// Releases the workbook.
        /// </summary>
        public void Dispose()
        {
            Npoi.Close();
        }

        private static IWorkbook WithSheet(IWorkbook workbook)
        {
            workbook.CreateSheet("Sheet1");
            return workbook;
        }

        /// <summary>
        /// Copies the workbook into the other file format: values, formulas, styles, outline levels,
        /// hidden rows, column widths, hyperlinks and pictures; rich text keeps its text only.
        /// </summary>
        private IWorkbook ConvertTo(bool binary)
        {
            var target = new Workbook(binary ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook());
            target.DefaultStyle = DefaultStyle;
            target.Settings.Date1904 = Settings.Date1904;
            foreach (var source in Worksheets)
            {
                var worksheet = target.Worksheets.Add(source.Name);
                worksheet.Outline.SummaryRowBelow = source.Outline.SummaryRowBelow;
                foreach (Row row in source.Cells.Rows)
                {
                    IRow sourceRow = source.Sheet.GetRow(row.Index);
                    IRow targetRow = worksheet.Sheet.CreateRow(row.Index);
                    for (int level = 0; level < row.GroupLevel; level++)
                        worksheet.Cells.GroupRows(row.Index, row.Index, false);
                    targetRow.ZeroHeight = sourceRow.ZeroHeight;
                    if (sourceRow.Height != source.Sheet.DefaultRowHeight)
                        targetRow.Height = sourceRow.Height;
                    foreach (Cell cell in row)
                    {
                        var copy = worksheet.Cells[cell.Row, cell.Column];
                        copy.SetStyle(cell.GetStyle());
                        if (cell.Formula != null)
                            copy.Formula = cell.Formula;
                        else
                            copy.PutValue(cell.Value);
                        if (cell.NpoiCell.Hyperlink != null)
                            worksheet.Hyperlinks.Add(cell.Name, 1, 1, cell.NpoiCell.Hyperlink.Address);
                    }
                }
                for (int column = 0; column <= source.Cells.MaxColumn; column++)
                    worksheet.Cells.Columns[column].Width = source.Cells.Columns[column].Width;
                foreach (Picture picture in source.Pictures)
                {
                    var anchor = picture.NpoiPicture.ClientAnchor;
                    worksheet.Pictures.Add(anchor.Row1, anchor.Col1, new MemoryStream(picture.NpoiPicture.PictureData.Data), picture.WidthScale, picture.HeightScale);
                }
            }
            return target.Npoi;
        }
    }
}
