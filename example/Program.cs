/*
 * Reads one spreadsheet or CSV file through the reader chosen by its extension, prints the headers
 * and the row count, and exports the rows to a report .xlsx file beside the input. The file is
 * opened three separate times, once each for columns, rows and the count, so no read depends on
 * where an earlier call left the stream position. The report keys columns and row values by the
 * same column-index text, and that shared key is what places each value under its header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex;
using Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex.ExcelReport;
using Ixtevo.Objectif.Components.DocumentComposerComponent.DocumentComposer.Report;

namespace Example
{
    /// <summary>
    /// Reads a .csv, .xlsx or .xls file named on the command line, prints its column headers and
    /// row count, and writes its rows as a report to an .xlsx file beside it.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exit codes are 2 for wrong usage, 1 when a type initializer fails, and 0 on success.
            // Any other exception is not caught and ends the program.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: Example.exe <file.csv|file.xlsx|file.xls>");
                return 2;
            }

            string path = args[0];
            try
            {
                var service = CellsService.GetCellsServiceFromExtension(Path.GetExtension(path));
                List<ColumnInfo> columns;
                List<RowInfo> rows;
                long rowCount;
                using (var stream = File.OpenRead(path))
                    columns = service.GetColumnInfosFromExcel(stream).ToList();
                using (var stream = File.OpenRead(path))
                    rows = service.GetRowInfosFromExcel(stream).ToList();
                using (var stream = File.OpenRead(path))
                    rowCount = service.CountRows(stream);

                Console.WriteLine("Columns: " + string.Join(", ", columns.Select(column => column.HeaderName)));
                Console.WriteLine("Rows: " + rowCount);

                // Every column is exported as text and keyed by its index as a string, so index 3
                // gives the key "3". This matches the keys built for the row values on the next
                // line.
                var reportColumns = columns.ToDictionary(column => column.ColumnIdx.ToString(), column => new ReportColumnInfo { DisplayName = column.HeaderName, Datatype = ReportCellDataType.String });
                var reportRows = rows.Select(row => new ReportRowData { Data = row.ExistingValues.ToDictionary(value => value.Key.ToString(), value => (object)value.Value) }).ToList();
                // ChangeExtension replaces only the last extension, so data.csv becomes
                // data.report.xlsx.
                string reportPath = Path.ChangeExtension(path, ".report.xlsx");
                using (var stream = File.Create(reportPath))
                    new ExcelReportGenerator(0, false).Export(reportColumns, new Dictionary<string, ReportColumnInfo>(), reportRows, stream, "Arial", 10);
                Console.WriteLine("Report: " + reportPath);
                return 0;
            }
            catch (TypeInitializationException e)
            {
                // A type initializer failure is reported as the licence check stopping. The reason
                // is the inner exception's message; when there is no inner exception, the reason
                // is empty.
                Console.Error.WriteLine("Stopped at the licence check: " + e.InnerException?.Message);
                return 1;
            }
        }
    }
}
