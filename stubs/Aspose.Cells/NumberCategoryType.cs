// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
namespace Aspose.Cells
{
    /// <summary>
    /// The kind of number format of a cell.
    /// </summary>
    public enum NumberCategoryType
    {
        General,
        Number,
        Date,
        Text
    }
}
