// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Aspose.Cells
{
    /// <summary>
    /// The hyperlinks of a worksheet.
    /// </summary>
    public class HyperlinkCollection
    {
        private readonly Worksheet _worksheet;

        internal HyperlinkCollection(Worksheet worksheet)
        {
            _worksheet = worksheet;
        }

        /// <summary>
        /// Links the upper-left cell to the address; an empty cell shows the text to display.
        /// </summary>
        /// <returns>The index of the new hyperlink.</returns>
        public int Add(string startCellName, string endCellName, string address, string textToDisplay, string screenTip)
        {
            return Add(startCellName, address, textToDisplay);
        }

        /// <summary>
        /// Links the cell to the address; an empty cell shows the address.
        /// </summary>
        /// <returns>The index of the new hyperlink.</returns>
        public int Add(string cellName, int totalRows, int totalColumns, string address)
        {
            return Add(cellName, address, address);
        }

        private int Add(string cellName, string address, string text)
        {
            var reference = new CellReference(cellName);
            var cell = _worksheet.Cells[reference.Row, reference.Col];
            var hyperlink = _worksheet.Workbook.Npoi.GetCreationHelper().CreateHyperlink(HyperlinkType.Url);
            hyperlink.Address = address;
            cell.NpoiCell.Hyperlink = hyperlink;
            if (cell.Value == null)
                cell.PutValue(text ?? address);
            return _worksheet.Sheet.GetHyperlinkList().Count - 1;
        }
    }
}
