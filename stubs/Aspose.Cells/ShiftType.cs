// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
namespace Aspose.Cells
{
    /// <summary>
    /// How cells move when a range is deleted.
    /// </summary>
    public enum ShiftType
    {
        None
    }
}
