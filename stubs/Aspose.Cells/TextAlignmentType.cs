// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
namespace Aspose.Cells
{
    /// <summary>
    /// Horizontal and vertical alignment of a cell's content.
    /// </summary>
    public enum TextAlignmentType
    {
        General,
        Left,
        Center,
        Right,
        Top,
        Bottom
    }
}
