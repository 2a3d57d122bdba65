// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
namespace Aspose.Cells
{
    /// <summary>
    /// The font of a run of a cell's text.
    /// </summary>
    public class FontSetting
    {
        internal FontSetting(int startIndex, int length)
        {
            StartIndex = startIndex;
            Length = length;
        }

        internal int StartIndex { get; }

        internal int Length { get; }

        /// <summary>Gets the run's font.</summary>
        public Font Font { get; } = new Font();
    }
}
