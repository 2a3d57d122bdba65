// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
namespace Aspose.Cells
{
    /// <summary>
    /// The fill pattern of a cell.
    /// </summary>
    public enum BackgroundType
    {
        None,
        Solid
    }
}
