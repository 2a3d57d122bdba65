using Aspose.Cells;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex
{
    /// <summary>
    /// Base for reading the first worksheet of a spreadsheet or CSV stream; subclasses decide how
    /// headers and rows are found. _loadOptions stays null for spreadsheets and holds CSV parsing
    /// options otherwise.
    /// </summary>
    public abstract class CellsService
    {
        static CellsService()
        {
            // Runs once per AppDomain before any service is created, so every workbook opened
            // through a subclass is loaded with the license already set.
            LicenseLoader.EnsureLicenseIsLoaded();
        }

        /// <summary>
        /// Creates a cell service based on provided file extension.
        /// </summary>
        /// <param name="extension">The file extension.</param>
        /// <param name="seperator">The CSV separator for <see cref="CsvCellsService"/>; or null / empty for ";".</param>
        /// <returns>A new cells service; for .csv files the <see cref="CsvCellsService"/>, otherwhise the <see cref="ExcelCellsService"/>.</returns>
        public static CellsService GetCellsServiceFromExtension(string extension, string seperator = null)
        {
            // Only the first character of the separator is used, so a multi-character separator
            // such as ";;" behaves as ";".
            if (string.IsNullOrEmpty(seperator))
                seperator = CsvCellsService.DEFAULT_SEPERATOR.ToString();

            // Any extension other than ".csv" (case-insensitive) falls back to the spreadsheet
            // reader, including null-free unknown extensions; a null extension throws here.
            if (extension.ToLowerInvariant() == ".csv")
                return new CsvCellsService(seperator.ToCharArray().First());

            return new ExcelCellsService();
        }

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
        public abstract IEnumerable<ColumnInfo> GetColumnInfosFromExcel(Stream fileStream);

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
        public abstract IEnumerable<RowInfo> GetRowInfosFromExcel(Stream fileStream);

        /// <summary>
        /// Gets the number of data rows of the csv file.
        /// </summary>
        /// <param name="fileStream">The file stream.</param>
        /// <returns>
        /// The number of data rows.
        /// </returns>
        public virtual long CountRows(Stream fileStream)
        {
            // The stream is consumed by the workbook, so a caller reusing the same stream for
            // another call must rewind it first.
            using (var workbook = _loadOptions == null ? new Workbook(fileStream) : new Workbook(fileStream, _loadOptions))
            {
                if (workbook.Worksheets == null || workbook.Worksheets.Count == 0)
                    return 0;

                // MaxDataRow is zero-based, so with row 0 as header this equals the number of data
                // rows; an empty sheet gives -1, counted as 0.
                return System.Math.Max(workbook.Worksheets[0].Cells.MaxDataRow, 0);
            }
        }

        /// <summary>
        /// Gets the culture information.
        /// </summary>
        /// <param name="fileStream">The file stream.</param>
        /// <returns>The culture information.</returns>
        public virtual System.Globalization.CultureInfo GetCultureInfo(Stream fileStream)
        {
            using (var workbook = _loadOptions == null ? new Workbook(fileStream) : new Workbook(fileStream, _loadOptions))
            {
                // Returns the culture Aspose assigns to the loaded workbook, which for CSV follows
                // the load options rather than file content.
                return workbook.Settings.CultureInfo;
            }
        }

        protected TxtLoadOptions _loadOptions;
    }
}
