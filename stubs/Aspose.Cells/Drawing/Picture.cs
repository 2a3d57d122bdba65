// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using NPOI.SS.UserModel;

namespace Aspose.Cells.Drawing
{
    /// <summary>
    /// A picture on a worksheet, anchored at its upper-left cell.
    /// </summary>
    public class Picture
    {
        private int _widthScale = 100;
        private int _heightScale = 100;

        internal Picture(IPicture picture)
        {
            NpoiPicture = picture;
        }

        internal IPicture NpoiPicture { get; }

        /// <summary>Gets or sets the width in percent of the natural width; 0 or less keeps it.</summary>
        public int WidthScale
        {
            get { return _widthScale; }
            set { _widthScale = value; Resize(); }
        }

        /// <summary>Gets or sets the height in percent of the natural height; 0 or less keeps it.</summary>
        public int HeightScale
        {
            get { return _heightScale; }
            set { _heightScale = value; Resize(); }
        }

        /// <summary>Gets the row of the picture's lower edge.</summary>
        public int LowerRightRow => NpoiPicture.ClientAnchor.Row2;

        /// <summary>Gets or sets whether the picture is shown as an icon.</summary>
        public bool DisplayAsIcon { get; set; }

        /// <summary>Gets or sets whether the picture sizes itself to its content.</summary>
        public bool IsAutoSize { get; set; }

        /// <summary>Gets or sets the vertical alignment of the picture's text.</summary>
        public TextAlignmentType TextVerticalAlignment { get; set; }

        /// <summary>Gets or sets whether the picture moves and sizes with its cells.</summary>
        public PlacementType Placement
        {
            get { return NpoiPicture.ClientAnchor.AnchorType == AnchorType.DontMoveAndResize ? PlacementType.FreeFloating : PlacementType.MoveAndSize; }
            set { NpoiPicture.ClientAnchor.AnchorType = value == PlacementType.FreeFloating ? AnchorType.DontMoveAndResize : AnchorType.MoveAndResize; }
        }

        private void Resize()
        {
            NpoiPicture.Resize(_widthScale > 0 ? _widthScale / 100.0 : 1, _heightScale > 0 ? _heightScale / 100.0 : 1);
        }
    }
}
