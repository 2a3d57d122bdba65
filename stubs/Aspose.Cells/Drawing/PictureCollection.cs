// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Aspose.Cells.Drawing
{
    /// <summary>
    /// The pictures of a worksheet: those it was loaded with, then those added.
    /// </summary>
    public class PictureCollection : IEnumerable<Picture>
    {
        private readonly Worksheet _worksheet;
        private List<Picture> _pictures;

        internal PictureCollection(Worksheet worksheet)
        {
            _worksheet = worksheet;
        }

        /// <summary>Gets the number of pictures.</summary>
        public int Count => Pictures.Count;

        /// <summary>Gets a picture by its index.</summary>
        public Picture this[int index] => Pictures[index];

        private List<Picture> Pictures
        {
            get
            {
                if (_pictures != null)
                    return _pictures;
                var drawing = _worksheet.Sheet.DrawingPatriarch;
                var shapes = drawing is XSSFDrawing ? ((XSSFDrawing)drawing).GetShapes().Cast<object>()
                    : drawing is HSSFPatriarch ? ((HSSFPatriarch)drawing).Children.Cast<object>()
                    : Enumerable.Empty<object>();
                return _pictures = shapes.OfType<IPicture>().Select(picture => new Picture(picture)).ToList();
            }
        }

        /// <summary>
        /// Adds the picture in the stream (read from its start) at a cell, scaled in percent.
        /// </summary>
        /// <returns>The index of the new picture.</returns>
        public int Add(int upperLeftRow, int upperLeftColumn, Stream stream, int widthScale, int heightScale)
        {
            var bytes = new MemoryStream();
            if (stream.CanSeek)
                stream.Position = 0;
            stream.CopyTo(bytes);
            byte[] data = bytes.ToArray();
            bool jpeg = data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8;
            int pictureIndex = _worksheet.Workbook.Npoi.AddPicture(data, jpeg ? PictureType.JPEG : PictureType.PNG);

            var anchor = _worksheet.Workbook.Npoi.GetCreationHelper().CreateClientAnchor();
            anchor.Row1 = upperLeftRow;
            anchor.Col1 = upperLeftColumn;
            var drawing = _worksheet.Sheet.DrawingPatriarch ?? _worksheet.Sheet.CreateDrawingPatriarch();
            Pictures.Add(new Picture(drawing.CreatePicture(anchor, pictureIndex)) { WidthScale = widthScale, HeightScale = heightScale });
            return Pictures.Count - 1;
        }

        /// <summary>
        /// Removes a picture from the worksheet.
        /// </summary>
        public void RemoveAt(int index)
        {
            var picture = Pictures[index].NpoiPicture;
            var xssfPicture = picture as XSSFPicture;
            if (xssfPicture != null)
                ((XSSFDrawing)_worksheet.Sheet.DrawingPatriarch).GetCTDrawing().CellAnchors.Remove(xssfPicture.cellanchor);
            else
                ((HSSFPatriarch)_worksheet.Sheet.DrawingPatriarch).RemoveShape((HSSFPicture)picture);
            Pictures.RemoveAt(index);
        }

        /// <inheritdoc />
        public IEnumerator<Picture> GetEnumerator()
        {
            return Pictures.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
