/*
 * Builds in-memory inputs for the tests: UTF-8 CSV text, and workbooks in .xls or .xlsx form whose
 * rows carry outline levels. Written saves a workbook and rewinds the stream so callers can read
 * it at once. Read opens saved bytes and lets WorkbookFactory detect the format.
 */
using System.IO;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Program.Tests
{
    /// <summary>
    /// Makes the tests' input files.
    /// </summary>
    internal static class TestFiles
    {
        internal static MemoryStream Csv(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Writes a first sheet holding the given rows, each with its outline level; a null row
        /// makes no row and a null value no cell.
        /// </summary>
        internal static MemoryStream Sheet(bool xls, params (int Level, object[] Values)[] rows)
        {
            IWorkbook workbook = xls ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            var sheet = workbook.CreateSheet("Data");
            for (int rowIndex = 0; rowIndex < rows.Length; rowIndex++)
            {
                // A null Values array leaves a gap at that row index, so later rows keep their own
                // index.
                if (rows[rowIndex].Values == null)
                    continue;
                var row = sheet.CreateRow(rowIndex);
                for (int column = 0; column < rows[rowIndex].Values.Length; column++)
                {
                    object value = rows[rowIndex].Values[column];
                    // Doubles become numeric cells; any other non-null value is cast to string, so
                    // passing another type throws.
                    if (value is double number)
                        row.CreateCell(column).SetCellValue(number);
                    else if (value != null)
                        row.CreateCell(column).SetCellValue((string)value);
                }
                // Each GroupRow call on the single row raises its outline level by one, so Level 2
                // makes two calls.
                for (int level = 0; level < rows[rowIndex].Level; level++)
                    sheet.GroupRow(rowIndex, rowIndex);
            }
            // "Second" is added after "Data", so the data sheet stays first.
            workbook.CreateSheet("Second");
            return Written(workbook);
        }

        internal static MemoryStream Written(IWorkbook workbook)
        {
            var stream = new MemoryStream();
            // The true argument keeps the stream open after writing, so its position can still be
            // reset.
            workbook.Write(stream, true);
            stream.Position = 0;
            return stream;
        }

        internal static IWorkbook Read(byte[] bytes)
        {
            // WorkbookFactory tells .xls from .xlsx by the bytes, not by any file name.
            return WorkbookFactory.Create(new MemoryStream(bytes));
        }
    }
}
