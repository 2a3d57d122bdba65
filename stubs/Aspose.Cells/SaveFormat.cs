// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
namespace Aspose.Cells
{
    /// <summary>
    /// The format a workbook is saved to a stream in.
    /// </summary>
    public enum SaveFormat
    {
        Xlsx
    }
}
