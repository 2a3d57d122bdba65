// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
namespace Aspose.Cells
{
    /// <summary>
    /// The format of a text file to load.
    /// </summary>
    public enum LoadFormat
    {
        CSV
    }
}
