// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
namespace Aspose.Cells
{
    /// <summary>
    /// Options for loading a CSV file into a workbook.
    /// </summary>
    public class TxtLoadOptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TxtLoadOptions"/> class.
        /// </summary>
        /// <param name="loadFormat">The text format.</param>
        public TxtLoadOptions(LoadFormat loadFormat)
        {
        }

        /// <summary>
        /// Gets or sets the field separator.
        /// </summary>
        public char Separator { get; set; }
    }
}
