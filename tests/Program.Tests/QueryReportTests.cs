/*
 * Checks that the report generator writes query and hierarchical query results into a template
 * sheet or a new workbook, starting at a given row. Each test builds a template in memory with
 * Template, has the generator write a file into a temporary folder, then reads that file back with
 * Read. It then checks the cell texts, outline levels, pictures and styles. AssertOldRowsCleared
 * holds the shared checks that rows above the start row keep their content and format, while
 * template rows below the new output are emptied. xUnit builds a new instance for each test, so
 * each test gets its own folder, and Dispose deletes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex.ExcelReport;
using Ixtevo.Objectif.Components.DocumentComposerComponent.DocumentComposer.Report;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;
using static Program.Tests.ExcelReportGeneratorTests;
using static Program.Tests.TestFiles;

namespace Program.Tests
{
    public class QueryReportTests : LicensedTest, IDisposable
    {
        /// <summary>
        /// The folder gets a new GUID name under the temp path when the instance is built, so tests
        /// running in parallel do not share output files.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public void Dispose()
        {
            // Passing true also removes the report files written inside; a non-recursive delete
            // throws on a non-empty folder.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A template whose sheet "Report" holds a bold, shaded title row, then from row 2 old,
        /// grouped report rows with a picture.
        /// </summary>
        private static MemoryStream Template(bool xls)
        {
            // The cast gives both branches of the conditional the common type IWorkbook. The
            // "Other" sheet comes first, so the generator has to find "Report" by name rather than
            // by position.
            IWorkbook workbook = xls ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            workbook.CreateSheet("Other");
            var sheet = workbook.CreateSheet("Report");
            var style = workbook.CreateCellStyle();
            style.FillForegroundColor = IndexedColors.Yellow.Index;
            style.FillPattern = FillPattern.SolidForeground;
            var font = workbook.CreateFont();
            font.IsBold = true;
            style.SetFont(font);
            // Rows 0 to 7 each get one cell in column row % 3, so row 0 uses column 0, row 1
            // column 1, row 2 column 2 and row 3 column 0 again. All of them share the bold,
            // yellow-filled style.
            for (int row = 0; row < 8; row++)
            {
                var cell = sheet.CreateRow(row).CreateCell(row % 3);
                cell.SetCellValue("old " + row);
                cell.CellStyle = style;
            }
            // Gives rows 4 to 6 outline level 1, which the tests expect to fall back to 0 where no
            // new output lands.
            sheet.GroupRow(4, 6);
            var png = new MemoryStream();
            new Bitmap(4, 4).Save(png, ImageFormat.Png);
            int picture = workbook.AddPicture(png.ToArray(), PictureType.PNG);
            var drawing = sheet.CreateDrawingPatriarch();
            // Anchors one picture at row 0, above the start row 2, and one at row 5, inside the
            // rows the output replaces.
            foreach (int row in new[] { 0, 5 })
            {
                var anchor = workbook.GetCreationHelper().CreateClientAnchor();
                anchor.Row1 = anchor.Row2 = row;
                anchor.Col1 = anchor.Col2 = 3;
                drawing.CreatePicture(anchor, picture);
            }
            return Written(workbook);
        }

        /// <summary>
        /// Callers start output at row 2, so rows 0 and 1 must keep their text, bold font and solid
        /// fill. Every row from lastNewRow + 1 through 7 must hold only blank, unfilled cells at
        /// outline level 0.
        /// </summary>
        private static void AssertOldRowsCleared(ISheet sheet, int lastNewRow)
        {
            Assert.Equal("old 0", sheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.True(sheet.GetRow(0).GetCell(0).CellStyle.GetFont(sheet.Workbook).IsBold);
            Assert.Equal(FillPattern.SolidForeground, sheet.GetRow(1).GetCell(1).CellStyle.FillPattern);
            for (int row = lastNewRow + 1; row < 8; row++)
            {
                Assert.All(sheet.GetRow(row).Cells, cell => Assert.Equal(CellType.Blank, cell.CellType));
                Assert.All(sheet.GetRow(row).Cells, cell => Assert.Equal(FillPattern.NoFill, cell.CellStyle.FillPattern));
                Assert.Equal(0, sheet.GetRow(row).OutlineLevel);
            }
            // The old cell at row 2, column 2, the first output row, must still exist but must
            // have lost the bold template font.
            Assert.False(sheet.GetRow(2).GetCell(2).CellStyle.GetFont(sheet.Workbook).IsBold);
        }

        [Fact]
        public void QueryInstanceReplacesTheRowsFromTheStartRow()
        {
            string path = Path.Combine(_folder, "report.xlsx");

            // Fills the xlsx template with two master columns and one detail column; the
            // assertions read the output from row 2 of sheet "Report".
            new ExcelReportGenerator(0, false).GenerateQueryInstance(path, Template(false), Columns(("No", ReportCellDataType.String), ("Sum", ReportCellDataType.Decimal)), Columns(("Article", ReportCellDataType.String)), Invoices(), "Arial", 10, 2, "Report", true);

            var workbook = (XSSFWorkbook)Read(File.ReadAllBytes(path));
            var sheet = workbook.GetSheet("Report");
            // string.Concat joins each row's cells into one string, so rows 2 to 7 are compared as
            // whole rows.
            Assert.Equal(new[] { "NoSum", "I-112.5", "Article", "Hammer", "Wood", "I-23" }, Enumerable.Range(2, 6).Select(row => string.Concat(sheet.GetRow(row).Cells)));
            // Rows 3 to 7 alternate between master rows at level 0 and the grouped detail rows
            // between them at level 1.
            Assert.Equal(new[] { 0, 1, 1, 1, 0 }, Enumerable.Range(3, 5).Select(row => sheet.GetRow(row).OutlineLevel));
            var pictures = ((XSSFDrawing)sheet.DrawingPatriarch).GetShapes().OfType<XSSFPicture>();
            // Only the picture anchored at row 0 survives; the one at row 5 lay inside the
            // replaced rows.
            Assert.Equal(new[] { 0 }, pictures.Select(picture => picture.ClientAnchor.Row1));
            // With lastNewRow 7 the cleared-row loop runs zero times, so only the checks on rows 0
            // to 2 apply here.
            AssertOldRowsCleared(sheet, 7);
        }

        [Fact]
        public void HierarchicalQueryIntoABinaryTemplateKeepsItsFormat()
        {
            string path = Path.Combine(_folder, "report.xls");
            var parent = new HierarchicalReportRowData { Data = Data(("Name", "parent")) };
            parent.ChildRows.Add(new HierarchicalReportRowData { Data = Data(("Name", "child")) });

            new ExcelReportGenerator(0, false).GenerateHierarchicalQuery(path, Template(true), Columns(("Name", ReportCellDataType.String)), new List<HierarchicalReportRowData> { parent }, "Arial", 10, 2, "Report", false);

            var sheet = Read(File.ReadAllBytes(path)).GetSheet("Report");
            // The sheet read back is still HSSF, so the binary template's format carries through
            // to the output.
            Assert.IsType<HSSFSheet>(sheet);
            Assert.Equal(new[] { "parent", "child" }, new[] { 2, 3 }.Select(row => sheet.GetRow(row).GetCell(0).StringCellValue));
            // The child row sits one outline level below its parent.
            Assert.Equal(new[] { 0, 1 }, new[] { 2, 3 }.Select(row => sheet.GetRow(row).OutlineLevel));
            Assert.Single(((HSSFPatriarch)sheet.DrawingPatriarch).Children);
            // Output ends at row 3, so rows 4 to 7, including the formerly grouped rows 4 to 6,
            // must come back blank and ungrouped.
            AssertOldRowsCleared(sheet, 3);
        }

        [Fact]
        public void NewWorkbookIsSavedInTheFormatOfTheExtension()
        {
            string xls = Path.Combine(_folder, "new.xls");
            string plain = Path.Combine(_folder, "new");

            // With no template, the first call writes sheet "Query" from row 1 into a .xls file,
            // and the second writes from row 0 into a file without an extension.
            new ExcelReportGenerator(0, false).GenerateQueryInstance(xls, null, Columns(("No", ReportCellDataType.String), ("Link", ReportCellDataType.Url)), Columns(("Article", ReportCellDataType.String)), Invoices(), "Arial", 10, 1, "Query", true);
            new ExcelReportGenerator(0, false).GenerateQueryInstance(plain, null, Columns(("No", ReportCellDataType.String)), Columns(("Article", ReportCellDataType.String)), Invoices(), "Arial", 10, 0, null, false);

            var workbook = Read(File.ReadAllBytes(xls));
            var sheet = workbook.GetSheet("Query");
            Assert.IsType<HSSFWorkbook>(workbook);
            // Where a row has no cell in column 0, its text is read from column 1 instead.
            Assert.Equal(new[] { "No", "I-1", "", "Hammer" }, Enumerable.Range(1, 4).Select(row => sheet.GetRow(row).GetCell(0)?.StringCellValue ?? sheet.GetRow(row).GetCell(1).StringCellValue));
            Assert.Equal(new[] { 0, 0, 1, 1, 1, 0 }, Enumerable.Range(1, 6).Select(row => sheet.GetRow(row).OutlineLevel));
            Assert.True(sheet.GetRow(3).ZeroHeight);
            // Output began at row 1, so row 0 of the first sheet was never created.
            Assert.True(workbook.GetSheetAt(0).GetRow(0) == null);
            Assert.Equal("I-1", Read(File.ReadAllBytes(plain)).GetSheetAt(0).GetRow(0).GetCell(0).StringCellValue);
        }

        [Fact]
        public void ColumnsBeyondTheFormatAreRefused()
        {
            // Gives 300 columns, above the 256-column limit of the .xls format.
            var many = Enumerable.Range(0, 300).ToDictionary(index => "c" + index, index => new ReportColumnInfo());
            var few = Columns(("No", ReportCellDataType.String));
            var generator = new ExcelReportGenerator(0, false);

            var master = Assert.Throws<Exception>(() => generator.GenerateQueryInstance(Path.Combine(_folder, "a.xls"), null, many, few, Invoices(), "Arial", 10, 0, null, true));
            // One master row carries a single empty detail dictionary, so the 300 detail columns
            // are checked while the master side stays small.
            var detail = Assert.Throws<Exception>(() => generator.GenerateQueryInstance(Path.Combine(_folder, "b.xls"), null, few, many, new[] { new ReportRowData { DetailData = new List<Dictionary<string, object>> { Data() } } }, "Arial", 10, 0, null, true));

            Assert.Equal("It is not possible to display more than 256 columns (master) in the table. Current columns: 300", master.Message);
            Assert.StartsWith("It is not possible to display more than 256 columns (detail)", detail.Message);
        }
    }
}
