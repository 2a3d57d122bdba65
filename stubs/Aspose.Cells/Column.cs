// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using System;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
    /// <summary>
    /// A column of a worksheet.
    /// </summary>
    public class Column
    {
        private readonly ISheet _sheet;
        private readonly int _index;

        internal Column(ISheet sheet, int index)
        {
            _sheet = sheet;
            _index = index;
        }

        /// <summary>Gets or sets the width in characters, at most the 255 a worksheet column holds.</summary>
        public double Width
        {
            get { return _sheet.GetColumnWidth(_index) / 256.0; }
            set { _sheet.SetColumnWidth(_index, Math.Min(value, 255) * 256); }
        }
    }
}
