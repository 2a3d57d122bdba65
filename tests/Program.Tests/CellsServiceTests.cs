/*
 * Checks the CSV and spreadsheet readers behind CellsService. The tests cover which reader an
 * extension picks, how header names and sample values are derived, how rows are indexed and
 * filtered, and how empty input fails. Spreadsheet input comes from the shared Sheet helper, which
 * takes a flag choosing .xls over .xlsx and tuples whose first item is the row's group level, as
 * the level test shows. The last tests cover culture reporting, sheet names and converting a
 * workbook's first sheet to CSV.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Aspose.Cells;
using Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex;
using Xunit;
using static Program.Tests.TestFiles;

namespace Program.Tests
{
    public class CellsServiceTests : LicensedTest
    {
        /// <summary>
        /// Both readers throw this exact message key for input without cells, and the tests compare
        /// it verbatim.
        /// </summary>
        private const string NoCells = "_MESSAGE_|DocumentComposer_Exceptions_ExcelWorkbookWithoutCells";

        [Fact]
        public void CsvServiceReadsHeadersAndSampleValues()
        {
            var service = CellsService.GetCellsServiceFromExtension(".csv");

            // The repeated "Anna" and the padded " 30 " merge into earlier samples. Sample values
            // are therefore trimmed and kept once each, in first-seen order.
            var columns = service.GetColumnInfosFromExcel(Csv("Name;Age\nAnna;30\nBen;41\nAnna; 30 \n")).ToList();

            Assert.Equal(new[] { "Name", "Age" }, columns.Select(column => column.HeaderName));
            Assert.Equal(new[] { "Anna", "Ben" }, columns[0].ExistingRepresentableValues);
            Assert.Equal(new[] { "30", "41" }, columns[1].ExistingRepresentableValues);
        }

        [Fact]
        public void ReaderIsPickedByExtensionWithTheFirstSeparatorCharacter()
        {
            Assert.IsType<CsvCellsService>(CellsService.GetCellsServiceFromExtension(".CSV"));
            Assert.IsType<ExcelCellsService>(CellsService.GetCellsServiceFromExtension(".xlsx"));

            // With the separator string ",;" only its first character, a comma, splits fields. The
            // extension match also ignores case, as ".CSV" shows.
            var columns = CellsService.GetCellsServiceFromExtension(".csv", ",;").GetColumnInfosFromExcel(Csv("A,B\n1,2\n")).ToList();
            Assert.Equal(new[] { "A", "B" }, columns.Select(column => column.HeaderName));
            // A null extension is not guarded and surfaces as a NullReferenceException.
            Assert.Throws<NullReferenceException>(() => CellsService.GetCellsServiceFromExtension(null));
        }

        [Fact]
        public void CsvColumnsAreNamedClearedAndDropped()
        {
            // Builds twenty-one rows, x;1 to x;21, each with an always-empty third field and a
            // fourth field "v" beyond the two headers.
            var many = string.Concat(Enumerable.Range(1, 21).Select(value => "x;" + value + ";;v\n"));

            var columns = new CsvCellsService(';').GetColumnInfosFromExcel(Csv("Kind;Number\n" + many)).ToList();

            // Column 2 is empty in every row and is dropped. Column 3 has no header text, so it is
            // named by its header cell address, D1. Column 1 holds 21 distinct values and ends
            // with no samples, while column 0, a single repeated value, keeps it.
            Assert.Equal(new[] { 0, 1, 3 }, columns.Select(column => column.ColumnIdx));
            Assert.Equal(new[] { "Kind", "Number", "D1" }, columns.Select(column => column.HeaderName));
            Assert.Equal(new[] { "x" }, columns[0].ExistingRepresentableValues);
            Assert.Empty(columns[1].ExistingRepresentableValues);
        }

        [Fact]
        public void EmptyFilesThrowTheMessageKey()
        {
            // Empty CSV text and a workbook without filled cells fail the same way, both for
            // columns and for rows.
            Assert.Equal(NoCells, Assert.Throws<InvalidOperationException>(() => new CsvCellsService(';').GetColumnInfosFromExcel(Csv(""))).Message);
            Assert.Equal(NoCells, Assert.Throws<InvalidOperationException>(() => new CsvCellsService(';').GetRowInfosFromExcel(Csv(""))).Message);
            Assert.Equal(NoCells, Assert.Throws<InvalidOperationException>(() => new ExcelCellsService().GetColumnInfosFromExcel(Sheet(false))).Message);
            Assert.Equal(NoCells, Assert.Throws<InvalidOperationException>(() => new ExcelCellsService().GetRowInfosFromExcel(Sheet(false))).Message);
        }

        [Fact]
        public void CsvRowsSkipEmptyLinesAndKeepQuotedFields()
        {
            // The bytes start with a UTF-8 byte order mark, which must not end up in the first
            // header. The second record has a quoted field holding the separator, doubled quotes
            // and a line break.
            var csv = new byte[] { 0xEF, 0xBB, 0xBF }.Concat(Encoding.UTF8.GetBytes("A;B;C\r\n1;\"x;\"\"y\"\"\r\nz\";3\r\n\r\n;;4\r\n")).ToArray();

            var rows = new CsvCellsService(';').GetRowInfosFromExcel(new MemoryStream(csv)).ToList();

            Assert.Equal(new[] { 1, 3 }, rows.Select(row => row.RowIdx));
            // The field is unquoted and each doubled quote becomes one, while the embedded line
            // break stays.
            Assert.Equal("x;\"y\"\r\nz", rows[0].ExistingValues[1]);
            // ExistingValues holds only non-empty fields, keyed by column index.
            Assert.Equal(new[] { 2 }, rows[1].ExistingValues.Keys);
        }

        [Fact]
        public void SpreadsheetColumnsComeFromTheHeaderLevel()
        {
            foreach (bool xls in new[] { false, true })
            {
                // The first row is empty, so the header comes from the next level-0 row. Rows at
                // levels 1 and 2 add nothing to the samples.
                var file = Sheet(xls, (0, null), (0, new object[] { "Id", null, "Name" }), (0, new object[] { 1.0, "b", " Ann " }),
                    (1, new object[] { "Article", "Qty" }), (2, new object[] { "Hammer", 3.0 }), (0, new object[] { 2.0, " ", "Ben" }));

                var columns = new ExcelCellsService().GetColumnInfosFromExcel(file).ToList();

                // The missing second header is named by its cell address: column B of sheet row 2.
                Assert.Equal(new[] { "Id", "B2", "Name" }, columns.Select(column => column.HeaderName));
                // The values 1.0 and 2.0 give "1" and "2". The whitespace-only cell in column B
                // gives no sample, and " Ann " is trimmed.
                Assert.Equal(new[] { "1", "2" }, columns[0].ExistingRepresentableValues);
                Assert.Equal(new[] { "b" }, columns[1].ExistingRepresentableValues);
                Assert.Equal(new[] { "Ann", "Ben" }, columns[2].ExistingRepresentableValues);
            }
        }

        [Fact]
        public void SpreadsheetColumnsAtAGroupLevelDepth()
        {
            var rows = new (int, object[])[] { (0, new object[] { "Invoice" }), (1, new object[] { "Article", "Qty" }), (2, new object[] { "Hammer", 3.0 }), (2, new object[] { "Wood", 5.0 }) };

            // With level 1, the header comes from the level-1 row. The level-2 Hammer and Wood
            // rows add no samples to Article.
            var columns = new ExcelCellsService().GetColumnInfosFromExcel(Sheet(false, rows), 1).ToList();

            Assert.Equal(new[] { "Article", "Qty" }, columns.Select(column => column.HeaderName));
            Assert.Empty(columns[0].ExistingRepresentableValues);
            // No row sits at level 3, which gives an empty list rather than the no-cells
            // exception.
            Assert.Empty(new ExcelCellsService().GetColumnInfosFromExcel(Sheet(false, rows), 3));
        }

        [Fact]
        public void RowsAreCounted()
        {
            // The header line is not counted, so three data lines give 3, for CSV as for .xls.
            Assert.Equal(3, new CsvCellsService(';').CountRows(Csv("A\n1\n2\n3\n")));
            Assert.Equal(3, new ExcelCellsService().CountRows(Sheet(true, (0, new object[] { "A" }), (0, new object[] { 1.0 }), (0, new object[] { 2.0 }), (0, new object[] { 3.0 }))));
        }

        [Fact]
        public void CultureIsTheOneTheWorkbookWasLoadedUnder()
        {
            // The thread culture is saved and restored in finally, so the changes below do not
            // outlast this test.
            var before = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // GetCultureInfo returns the thread culture in force when the input is read: de-DE
                // for the workbook and fr-FR for the CSV.
                Assert.Equal("de-DE", new ExcelCellsService().GetCultureInfo(Sheet(false, (0, new object[] { "A" }))).Name);
                Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
                Assert.Equal("fr-FR", new CsvCellsService(';').GetCultureInfo(Csv("A\n")).Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }
        }

        [Fact]
        public void SheetNamesAreListedInOrder()
        {
            Assert.Equal(new[] { "Data", "Second" }, new ExcelCellsService().GetExcelSheetNames(Sheet(true, (0, new object[] { "A" }))));
        }

        [Fact]
        public void FirstSheetIsConvertedToCsvAsDisplayed()
        {
            var workbook = new NPOI.XSSF.UserModel.XSSFWorkbook();
            var row = workbook.CreateSheet("Data").CreateRow(0);
            var style = workbook.CreateCellStyle();
            style.DataFormat = 4;
            row.CreateCell(0).SetCellValue(1234.5);
            row.GetCell(0).CellStyle = style;
            row.CreateCell(1).SetCellValue("two\r\nlines; \"quoted\"");
            var csv = new MemoryStream();

            new ExcelCellsService().ConvertToCsv(Written(workbook), csv);

            // The expected output is a byte order mark, then the number as its format displays it,
            // 1,234.50, then the text. The text has its line break removed and is quoted, because
            // it holds the separator and quotes, with each quote doubled. The default separator is
            // a semicolon and the line ends with CRLF.
            Assert.Equal("\uFEFF1,234.50;\"twolines; \"\"quoted\"\"\"\r\n", Encoding.UTF8.GetString(csv.ToArray()));
        }

        [Fact]
        public void RichTextCellsGetTheTextFormatAndTheSeparatorIsUsed()
        {
            // Builds the workbook through the stub Aspose.Cells classes, with a wrapped style and
            // a bold first character, and passes the separator explicitly to ConvertToCsv.
            var workbook = new Workbook();
            var cell = workbook.Worksheets[0].Cells[0, 0];
            cell.PutValue("ab");
            cell.SetStyle(new Style { IsTextWrapped = true });
            cell.Characters(0, 1).Font.IsBold = true;
            workbook.Worksheets[0].Cells[0, 1].PutValue(2.0);
            var csv = new MemoryStream();

            new ExcelCellsService().ConvertToCsv(workbook, csv, ";");

            // Converting sets the rich-text cell's number category to Text, and 2.0 is written as
            // 2.
            Assert.Equal(NumberCategoryType.Text, cell.NumberCategoryType);
            Assert.Equal("\uFEFFab;2\r\n", Encoding.UTF8.GetString(csv.ToArray()));
        }
    }
}
