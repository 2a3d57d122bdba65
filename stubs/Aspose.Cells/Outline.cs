// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
    /// <summary>
    /// The outline settings of a worksheet.
    /// </summary>
    public class Outline
    {
        private readonly ISheet _sheet;

        internal Outline(ISheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>
        /// Gets or sets whether a group's summary row lies below it rather than above it.
        /// </summary>
        public bool SummaryRowBelow
        {
            get { return _sheet.RowSumsBelow; }
            set { _sheet.RowSumsBelow = value; }
        }
    }
}
