// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
namespace Aspose.Cells
{
    /// <summary>
    /// The underline of a font.
    /// </summary>
    public enum FontUnderlineType
    {
        None,
        Single
    }
}
