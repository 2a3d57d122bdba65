/*
 * Exercises ExcelReportGenerator by exporting small reports into memory streams and reading them
 * back with NPOI. The tests check layout, grouping, formats, pictures, links and CSV output.
 * Columns and Data build column definitions and row values keyed by name. Invoices gives one
 * invoice with two detail rows and one without any, which the grouping tests rely on. Export
 * writes master rows with a fixed Article detail column and Arial 10, then returns the first
 * sheet. One round-trip test feeds an export to ExcelCellsService to show that master and detail
 * rows read back as written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex;
using Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex.ExcelReport;
using Ixtevo.Objectif.Components.DocumentComposerComponent.DocumentComposer.Report;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;
using static Program.Tests.TestFiles;

namespace Program.Tests
{
    public class ExcelReportGeneratorTests : LicensedTest
    {
        internal static Dictionary<string, ReportColumnInfo> Columns(params (string Key, ReportCellDataType Type)[] columns)
        {
            // Each column's display name is its key, so header cells show the key text.
            return columns.ToDictionary(column => column.Key, column => new ReportColumnInfo { DisplayName = column.Key, Datatype = column.Type });
        }

        internal static Dictionary<string, object> Data(params (string Key, object Value)[] values)
        {
            return values.ToDictionary(value => value.Key, value => value.Value);
        }

        internal static List<ReportRowData> Invoices()
        {
            return new List<ReportRowData>
            {
                new ReportRowData { Data = Data(("No", "I-1"), ("Sum", 12.5)), DetailData = new List<Dictionary<string, object>> { Data(("Article", "Hammer")), Data(("Article", "Wood")) } },
                new ReportRowData { Data = Data(("No", "I-2"), ("Sum", 3)) },
            };
        }

        private static ISheet Export(Dictionary<string, ReportColumnInfo> columns, params ReportRowData[] rows)
        {
            var stream = new MemoryStream();
            // Detail columns are always just Article, with generator arguments 0 and false and the
            // font Arial 10.
            new ExcelReportGenerator(0, false).Export(columns, Columns(("Article", ReportCellDataType.String)), rows, stream, "Arial", 10);
            return Read(stream.ToArray()).GetSheetAt(0);
        }

        [Fact]
        public void ExportWritesMasterAndCollapsedDetailRows()
        {
            var stream = new MemoryStream();
            var master = Columns(("No", ReportCellDataType.String), ("Hidden", ReportCellDataType.String), ("Sum", ReportCellDataType.Decimal));
            // Hidden columns get no header and no cells, so the two visible columns land in sheet
            // columns 0 and 1.
            master["Hidden"].IsHidden = true;

            // Navy, White and Gray follow the first two arguments, and the header fill checked
            // below equals Navy.
            var generator = new ExcelReportGenerator(20, false, Color.Navy, Color.White, Color.Gray);
            generator.Export(master, Columns(("Article", ReportCellDataType.String)), Invoices(), stream, "Arial", 10);
            var again = new MemoryStream();
            // The same generator exports again, with four rows that have no details, to show that
            // the first export's grouping is not carried over.
            generator.Export(master, Columns(("Article", ReportCellDataType.String)), Enumerable.Repeat(Invoices()[1], 4), again, "Arial", 10);

            var workbook = (XSSFWorkbook)Read(stream.ToArray());
            var sheet = workbook.GetSheetAt(0);
            var rows = Enumerable.Range(0, 6).Select(sheet.GetRow).ToList();
            // Row 0 is the header, row 1 is invoice I-1, row 2 is the detail header, rows 3 and 4
            // are Hammer and Wood, and row 5 is invoice I-2.
            Assert.Equal(new[] { "No", "Sum" }, rows[0].Cells.Select(cell => cell.StringCellValue));
            Assert.True(rows[0].GetCell(0).CellStyle.GetFont(workbook).IsBold);
            Assert.Equal("FF000080", ((XSSFCellStyle)rows[0].GetCell(0).CellStyle).FillForegroundXSSFColor.ARGBHex);
            Assert.Equal(12.5, rows[1].GetCell(1).NumericCellValue);
            // The detail block starts one column to the right, so column 0 of the detail header
            // holds an empty string.
            Assert.Equal(new[] { "", "Article" }, rows[2].Cells.Select(cell => cell.StringCellValue));
            Assert.Equal("Wood", rows[4].GetCell(1).StringCellValue);
            Assert.Equal("I-2", rows[5].GetCell(0).StringCellValue);
            // Detail rows, their header included, sit at outline level 1 and are hidden by zero
            // height, so the group is written collapsed.
            Assert.Equal(new[] { 0, 0, 1, 1, 1, 0 }, rows.Select(row => row.OutlineLevel));
            Assert.Equal(new[] { false, false, true, true, true, false }, rows.Select(row => row.ZeroHeight));
            // RowSumsBelow being false puts each group's summary row above its details, which is
            // where the master row sits.
            Assert.False(sheet.RowSumsBelow);
            // The font arguments become the workbook's first font, which Excel uses as the
            // default.
            Assert.Equal(("Arial", 10.0), (workbook.GetFontAt(0).FontName, workbook.GetFontAt(0).FontHeightInPoints));
            // Column width is stored in 1/256 of a character. With 20 as the first argument,
            // column 0 stays between 2 and 20 characters wide.
            Assert.InRange(sheet.GetColumnWidth(0) / 256.0, 2, 20);
            var againSheet = Read(again.ToArray()).GetSheetAt(0);
            Assert.Equal(new[] { 0, 0, 0, 0, 0 }, Enumerable.Range(0, 5).Select(row => againSheet.GetRow(row).OutlineLevel));
        }

        [Fact]
        public void ExportedRowsAreReadBackAsMasterAndDetailRows()
        {
            var stream = new MemoryStream();
            new ExcelReportGenerator(0, false).Export(Columns(("No", ReportCellDataType.String), ("Sum", ReportCellDataType.Decimal)), Columns(("Article", ReportCellDataType.String)), Invoices(), stream, "Arial", 10);

            var rows = new ExcelCellsService().GetRowInfosFromExcel(new MemoryStream(stream.ToArray())).ToList();

            // Master rows are found at sheet rows 1 and 5. The detail header and detail rows
            // between them fold into the first row's DetailRows, with their values in column 1.
            Assert.Equal(new[] { 1, 5 }, rows.Select(row => row.RowIdx));
            Assert.Equal("I-1", rows[0].ExistingValues[0]);
            Assert.Equal(new[] { "Hammer", "Wood" }, rows[0].DetailRows.Select(row => row.ExistingValues[1]));
            Assert.Empty(rows[1].DetailRows);
        }

        [Fact]
        public void ExportToCsvKeepsWeblinkAddresses()
        {
            var stream = new MemoryStream();
            var rows = new List<ReportRowData> { new ReportRowData { Data = Data(("No", "I-1"), ("Link", "https://example.org/a")), DetailData = new List<Dictionary<string, object>> { Data(("Article", "Hammer")) } } };

            // The extension and separator arguments switch the output to CSV.
            new ExcelReportGenerator(0, false).Export(Columns(("No", ReportCellDataType.String), ("Link", ReportCellDataType.Weblink)), Columns(("Article", ReportCellDataType.String)), rows, stream, "Arial", 10, ".csv", ";");

            // The CSV keeps the sheet's layout, with detail lines shifted by one empty field and a
            // leading byte order mark. Unlike the sheet, it writes a Weblink value as its address.
            Assert.Equal("\uFEFFNo;Link\r\nI-1;https://example.org/a\r\n;Article\r\n;Hammer\r\n", Encoding.UTF8.GetString(stream.ToArray()));
        }

        [Fact]
        public void ExportHierarchicalNestsGroupsAndShadesRows()
        {
            // Only the child gets a background color, given as an ARGB integer; the grandchild has
            // none.
            var child = new HierarchicalReportRowData { Data = Data(("Name", "child")), BackgroundColor = Color.Yellow.ToArgb() };
            child.ChildRows.Add(new HierarchicalReportRowData { Data = Data(("Name", "grandchild")) });
            var parent = new HierarchicalReportRowData { Data = Data(("Name", "parent")) };
            parent.ChildRows.Add(child);
            var rows = new List<HierarchicalReportRowData> { parent, new HierarchicalReportRowData { Data = Data(("Name", "next")) } };
            var columns = Columns(("Name", ReportCellDataType.String), ("Other", ReportCellDataType.String), ("Internal", ReportCellDataType.String));
            columns["Internal"].IsHidden = true;
            var stream = new MemoryStream();
            var csv = new MemoryStream();

            new ExcelReportGenerator(0, false).ExportHierarchical(columns, rows, stream, "Arial", 10);
            // The same rows are written to CSV with a comma as the separator.
            new ExcelReportGenerator(0, false).ExportHierarchical(columns, rows, csv, "Arial", 10, ".csv", ",");

            var sheet = Read(stream.ToArray()).GetSheetAt(0);
            var written = Enumerable.Range(0, 5).Select(sheet.GetRow).ToList();
            // Nested rows are written depth first under their parent, after the header row.
            Assert.Equal(new[] { "Name", "parent", "child", "grandchild", "next" }, written.Select(row => row.GetCell(0).StringCellValue));
            // Outline level follows depth: 0 for top rows, 1 for the child and 2 for the
            // grandchild. Every nested row is hidden.
            Assert.Equal(new[] { 0, 0, 1, 2, 0 }, written.Select(row => row.OutlineLevel));
            Assert.Equal(new[] { false, false, true, true, false }, written.Select(row => row.ZeroHeight));
            // The background fills every written cell of the child row, even its empty Other cell,
            // with yellow FFFFFF00.
            Assert.Equal("FFFFFF00", ((XSSFCellStyle)written[2].GetCell(1).CellStyle).FillForegroundXSSFColor.ARGBHex);
            // The hidden Internal column gets no cell at all.
            Assert.Null(written[2].GetCell(2));
            // A row's background is not passed on to its children, so the grandchild has no fill.
            Assert.Equal(FillPattern.NoFill, written[3].GetCell(0).CellStyle.FillPattern);
            // The CSV has no outline, so nested rows are listed flat with no indent. The empty
            // Other value becomes an empty field and the hidden column is left out.
            Assert.Equal("\uFEFFName,Other\r\nparent,\r\nchild,\r\ngrandchild,\r\nnext,\r\n", Encoding.UTF8.GetString(csv.ToArray()));
        }

        [Fact]
        public void NumbersAndDatesGetTheirFormats()
        {
            var columns = Columns(("Number", ReportCellDataType.Decimal), ("Count", ReportCellDataType.Integer), ("Day", ReportCellDataType.Datetime), ("Moment", ReportCellDataType.Datetime), ("Weekday", ReportCellDataType.Date));
            // Only Number and Moment get an explicit format; the other columns rely on the
            // defaults for their type.
            columns["Number"].CellStyleFormat = ReportCellStyleFormat.Number;
            columns["Moment"].CellStyleFormat = ReportCellStyleFormat.DateTime;
            var day = new DateTime(2024, 3, 1);

            var row = Export(columns, new ReportRowData { Data = Data(("Number", 1234.5m), ("Count", 7), ("Day", day), ("Moment", day.AddHours(13)), ("Weekday", day.AddHours(1))) }).GetRow(1);

            Assert.Equal(new[] { 1234.5, 7 }, row.Cells.Take(2).Select(cell => cell.NumericCellValue));
            // These are Excel built-in format indexes: 4 for the formatted Decimal, 0 (General)
            // for Integer, 14 (the date format) for a plain Datetime, and 22 (date with time) when
            // DateTime format is asked for.
            Assert.Equal(new short[] { 4, 0, 14, 22 }, row.Cells.Take(4).Select(cell => cell.CellStyle.DataFormat));
            // The stored date keeps its time part, 13 hours after the start of the day.
            Assert.Equal(day.AddHours(13), row.GetCell(3).DateCellValue);
            // A Date column gets a custom format with the weekday name and is right-aligned.
            Assert.Equal("dddd, dd.MM.yyyy", row.GetCell(4).CellStyle.GetDataFormatString());
            Assert.Equal(HorizontalAlignment.Right, row.GetCell(4).CellStyle.Alignment);
        }

        [Fact]
        public void TimeSpansBecomeTextOrEvaluatedFormulas()
        {
            var sheet = Export(Columns(("Span", ReportCellDataType.Timespan)),
                new ReportRowData { Data = Data(("Span", new TimeSpan(1, 2, 5, 0))) },
                new ReportRowData { Data = Data(("Span", 90L)) },
                new ReportRowData { Data = Data(("Span", -30L)) },
                new ReportRowData { Data = Data(("Span", 1500L)) });

            // A TimeSpan is written as text in total hours and minutes, so 1 day, 2 hours and 5
            // minutes gives 26:05.
            Assert.Equal("26:05", sheet.GetRow(1).GetCell(0).StringCellValue);
            // A long is taken as minutes and written as a Time formula. The cached result is in
            // days, so 90 minutes gives 90 / 1440.
            Assert.Equal("Time(0,90,0)+0", sheet.GetRow(2).GetCell(0).CellFormula);
            Assert.Equal(90 / 1440.0, sheet.GetRow(2).GetCell(0).NumericCellValue, 6);
            // Negative minutes give a negative cached value, -30 / 1440.
            Assert.Equal(-30 / 1440.0, sheet.GetRow(3).GetCell(0).NumericCellValue, 6);
            Assert.Equal(1500 / 1440.0, sheet.GetRow(4).GetCell(0).NumericCellValue, 6);
            // Using cached values, the formatter shows 1500 minutes as 25:00, so the format counts
            // hours past 24.
            Assert.Equal("25:00", new DataFormatter { UseCachedValuesForFormulaCells = true }.FormatCellValue(sheet.GetRow(4).GetCell(0)));
            Assert.True(sheet.Workbook.IsDate1904());
        }

        [Fact]
        public void TextIsAlignedEscapedAndCut()
        {
            var columns = Columns(("Text", ReportCellDataType.String), ("Symbol", ReportCellDataType.Symbol), ("Active", ReportCellDataType.ActiveState), ("Long", ReportCellDataType.Name), ("State", ReportCellDataType.String), ("Kind", ReportCellDataType.Enum), ("Ref", ReportCellDataType.ReportReference), ("Group", ReportCellDataType.ReportReference));

            // One row covers each text-like type: a formula-like string, a sign, a state word, a
            // 40000-character name, state data, an enum, and report references given as text and
            // as a number.
            var row = Export(columns, new ReportRowData { Data = Data(("Text", "=SUM(A1)"), ("Symbol", "+"), ("Active", "yes"), ("Long", new string('x', 40000)), ("State", new ReportStateData { StateText = "open" }), ("Kind", DayOfWeek.Monday), ("Ref", "Report"), ("Group", 42L)) }).GetRow(1);

            // Text starting with = or + is written with a leading apostrophe, while the
            // ActiveState text stays as given.
            Assert.Equal(new[] { "'=SUM(A1)", "'+", "yes" }, row.Cells.Take(3).Select(cell => cell.StringCellValue));
            Assert.True(row.GetCell(0).CellStyle.WrapText);
            // Symbol cells are centered and ActiveState cells are right-aligned.
            Assert.Equal(new[] { HorizontalAlignment.Center, HorizontalAlignment.Right }, row.Cells.Skip(1).Take(2).Select(cell => cell.CellStyle.Alignment).ToArray());
            // Text is cut to 32767 characters, the most an Excel cell holds.
            Assert.Equal(32767, row.GetCell(3).StringCellValue.Length);
            // State data writes its StateText, and an enum writes its name.
            Assert.Equal(new[] { "open", "Monday", "Report" }, row.Cells.Skip(4).Take(3).Select(cell => cell.StringCellValue));
            Assert.Equal(HorizontalAlignment.Center, row.GetCell(6).CellStyle.Alignment);
            // A report reference given as a number stays numeric, while a text one is written as
            // centered text.
            Assert.Equal(42, row.GetCell(7).NumericCellValue);
        }

        [Fact]
        public void RtfTextBecomesRichTextRuns()
        {
            const string rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}{\colortbl;\red255\green0\blue0;}\f0\fs20 plain \b bold\b0  \cf1\i red\i0\cf0  end}";
            var columns = Columns(("Rich", ReportCellDataType.String));

            var cell = (XSSFCell)Export(columns, new ReportRowData { Data = Data(("Rich", rtf)) }).GetRow(1).GetCell(0);
            var stream = new MemoryStream();
            // The same RTF goes through a generator whose second argument is true, and its result
            // is checked at the end.
            new ExcelReportGenerator(0, true).Export(columns, columns, new[] { new ReportRowData { Data = Data(("Rich", rtf)) } }, stream, "Arial", 10);

            var text = (XSSFRichTextString)cell.RichStringCellValue;
            // RTF control words and groups are dropped, leaving only the visible text.
            Assert.Equal("plain bold red end", text.String);
            var runs = Enumerable.Range(0, text.NumFormattingRuns).Select(run => (text.GetIndexOfFormattingRun(run), text.GetFontOfFormattingRun(run))).ToList();
            // The run offsets follow the text: "plain " is 6 characters, so bold starts at 6, and
            // "bold " adds 5, so italic red starts at 11.
            Assert.Contains(runs, run => run.Item1 == 6 && run.Item2.IsBold && !run.Item2.IsItalic);
            Assert.Contains(runs, run => run.Item1 == 11 && run.Item2.IsItalic && ((XSSFFont)run.Item2).GetXSSFColor().ARGBHex == "FFFF0000");
            // With true as the second argument, the RTF cell is written with no formatting runs.
            Assert.Equal(0, Read(stream.ToArray()).GetSheetAt(0).GetRow(1).GetCell(0).RichStringCellValue.NumFormattingRuns);
        }

        [Fact]
        public void IconsAndStateIconsArePictures()
        {
            // A blank 16 by 16 PNG serves as every icon.
            var bitmap = new Bitmap(16, 16);
            var png = new MemoryStream();
            bitmap.Save(png, ImageFormat.Png);
            var columns = Columns(("Small", ReportCellDataType.IconSmall), ("Medium", ReportCellDataType.IconMedium), ("State", ReportCellDataType.StateString), ("Broken", ReportCellDataType.IconSmall));

            // The Broken column holds two bytes that form no image.
            var sheet = (XSSFSheet)Export(columns, new ReportRowData { Data = Data(("Small", png.ToArray()), ("Medium", png.ToArray()), ("State", new ReportStateData { StateText = "ok", StateIcon = png.ToArray() }), ("Broken", new byte[] { 1, 2 })) });

            var pictures = ((XSSFDrawing)sheet.GetDrawingPatriarch()).GetShapes().OfType<XSSFPicture>().ToList();
            // Three pictures are anchored at row 1 in columns 0 to 2, one per valid image, and the
            // broken bytes give none.
            Assert.Equal(new[] { 0, 1, 2 }, pictures.Select(picture => picture.ClientAnchor.Col1));
            Assert.All(pictures, picture => Assert.Equal(1, picture.ClientAnchor.Row1));
            // An icon cell itself stays blank, with the picture anchored over it.
            Assert.Equal(CellType.Blank, sheet.GetRow(1).GetCell(0).CellType);
            // State text is written after five leading spaces.
            Assert.Equal("     ok", sheet.GetRow(1).GetCell(2).StringCellValue);
        }

        [Fact]
        public void LinksAreHyperlinksWithOrWithoutAlias()
        {
            var row = Export(Columns(("Web", ReportCellDataType.Weblink), ("Url", ReportCellDataType.Url)), new ReportRowData { Data = Data(("Web", "https://example.org/w"), ("Url", "https://example.org/u")) }).GetRow(1);

            // Weblink cells show the alias "Weblink" while Url cells show the address itself. Both
            // link to the given address.
            Assert.Equal(new[] { "Weblink", "https://example.org/u" }, row.Cells.Select(cell => cell.StringCellValue));
            Assert.Equal(new[] { "https://example.org/w", "https://example.org/u" }, row.Cells.Select(cell => cell.Hyperlink.Address));
        }

        [Fact]
        public void RowWeightsSetTheFontAndCellsAreTopAligned()
        {
            var columns = Columns(("Text", ReportCellDataType.String));
            var rows = new[] { ReportRowWeight.Normal, ReportRowWeight.Heavy, ReportRowWeight.Medium, ReportRowWeight.Light }.Select(weight => new ReportRowData { Data = Data(("Text", "t")), RowWeight = weight }).ToArray();

            var sheet = Export(columns, rows);

            var fonts = Enumerable.Range(1, 4).Select(row => sheet.GetRow(row).GetCell(0).CellStyle.GetFont(sheet.Workbook)).ToList();
            // By row weight, Heavy is bold, Medium is underlined and Light is italic, while Normal
            // has none of these.
            Assert.Equal(new[] { false, true, false, false }, fonts.Select(font => font.IsBold));
            Assert.Equal(new[] { false, false, true, false }, fonts.Select(font => font.Underline == FontUnderlineType.Single));
            Assert.Equal(new[] { false, false, false, true }, fonts.Select(font => font.IsItalic));
            // Sheet row 2 holds the Heavy row, and its cell is top-aligned.
            Assert.Equal(VerticalAlignment.Top, sheet.GetRow(2).GetCell(0).CellStyle.VerticalAlignment);
        }
    }
}
