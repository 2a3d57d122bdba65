// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using System.Text;

namespace Aspose.Cells
{
    /// <summary>
    /// Options for saving the first worksheet as CSV.
    /// </summary>
    public class TxtSaveOptions
    {
        /// <summary>
        /// Gets or sets the text encoding; UTF-8 when null.
        /// </summary>
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Gets or sets the field separator; "," when null.
        /// </summary>
        public string SeparatorString { get; set; }
    }
}
