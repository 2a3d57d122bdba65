using System;
using Aspose.Cells;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex.ExcelReport
{
    /// <summary>
    /// Describes a Excel spreadsheet file type.
    /// </summary>
    internal class FileTypeLimits
    {
        /// <summary>
        /// The requester needs to use this to find the limitation.
        /// </summary>
        public const int ExcelCellMaxCharCount = 32767;

        /// <summary>
        /// Maximum # of rows.
        /// </summary>
        public int MaxRowCount { get; private set; }

        /// <summary>
        /// Maximum # of columns.
        /// </summary>
        public int MaxColumnCount { get; private set; }

        /// <summary>
        /// Returns the file type limits for the given file extension
        /// </summary>
        /// <returns>File type limits</returns>
        public static FileTypeLimits FileTypeInfoFromExtension(string extension)
        {
            // A missing extension is treated like an unknown one rather than throwing, so callers
            // always get a usable limits object.
            if (extension == null)
            {
                return UndefinedFileTypeLimits();
            }

            // Comparison ignores case, so "xlsx" and "XLSX" match alike; a leading dot is ignored,
            // so ".xlsx" matches as well.
            switch (extension.TrimStart('.').ToUpperInvariant())
            {
                case "XLS":
                    return Excel2003FileTypeLimits();

                case "XLSX" :
                case "XLSM" :
                case "XLSB" :
                    return Excel2007And10FileTypeLimits();

                default:
                    return UndefinedFileTypeLimits();
            }
        }

        /// <summary>
        /// Returns the supported file type limits for the Excel 2003 and XP file format.
        /// </summary>
        public static FileTypeLimits Excel2003FileTypeLimits()
        {
            // 256 columns by 65536 rows, the grid size of the binary .xls format.
            return new FileTypeLimits {MaxColumnCount = 256, MaxRowCount = 65536};
        }

        /// <summary>
        /// Returns the supported file type limits for the Excel 2007, 2010 and 2013 file formats.
        /// </summary>
        public static FileTypeLimits Excel2007And10FileTypeLimits()
        {
            // 16384 columns by 1048576 rows, shared by the xlsx, xlsm and xlsb formats.
            return new FileTypeLimits {MaxColumnCount = 16384, MaxRowCount = 1048576};
        }

        /// <summary>
        /// Returns the undefined file type limits - INT_MAX for Row/Cell potision.
        /// </summary>
        public static FileTypeLimits UndefinedFileTypeLimits()
        {
            // int.MaxValue means no limit, so a caller's row or column check against these values
            // never fails.
            return new FileTypeLimits {MaxColumnCount = int.MaxValue, MaxRowCount = int.MaxValue };
        }
    }
}
