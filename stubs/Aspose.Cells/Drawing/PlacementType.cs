// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
namespace Aspose.Cells.Drawing
{
    /// <summary>
    /// How a picture is anchored to the cells below it.
    /// </summary>
    public enum PlacementType
    {
        MoveAndSize,
        FreeFloating
    }
}
