// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
namespace Aspose.Cells
{
    /// <summary>
    /// Names the parts of a style that are applied to a cell.
    /// </summary>
    public class StyleFlag
    {
        /// <summary>
        /// Gets or sets whether the number format is applied.
        /// </summary>
        public bool NumberFormat { get; set; }

        /// <summary>
        /// Gets or sets whether the pattern and its colours are applied.
        /// </summary>
        public bool CellShading { get; set; }

        /// <summary>
        /// Gets or sets whether the font's boldness is applied.
        /// </summary>
        public bool FontBold { get; set; }

        /// <summary>
        /// Gets or sets whether the font colour is applied.
        /// </summary>
        public bool FontColor { get; set; }
    }
}
