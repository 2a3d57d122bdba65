// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using System.Globalization;
using NPOI.HSSF.Record;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Aspose.Cells
{
    /// <summary>
    /// Settings of a workbook.
    /// </summary>
    public class WorkbookSettings
    {
        private readonly IWorkbook _workbook;

        internal WorkbookSettings(IWorkbook workbook)
        {
            _workbook = workbook;
            CultureInfo = CultureInfo.CurrentCulture;
        }

        /// <summary>
        /// Gets the culture the workbook was loaded under: the thread's culture at load.
        /// </summary>
        public CultureInfo CultureInfo { get; }

        /// <summary>
        /// Gets or sets whether dates count from 1904 rather than from 1900.
        /// </summary>
        public bool Date1904
        {
            get
            {
                return _workbook.IsDate1904();
            }
            set
            {
                var xssfWorkbook = _workbook as XSSFWorkbook;
                if (xssfWorkbook != null)
                {
                    var ctWorkbook = xssfWorkbook.GetCTWorkbook();
                    (ctWorkbook.workbookPr ?? ctWorkbook.AddNewWorkbookPr()).date1904 = value;
                }
                else
                {
                    var record = (DateWindow1904Record)((HSSFWorkbook)_workbook).InternalWorkbook.FindFirstRecordBySid(DateWindow1904Record.sid);
                    record.Windowing = (short)(value ? 1 : 0);
                }
            }
        }
    }
}
