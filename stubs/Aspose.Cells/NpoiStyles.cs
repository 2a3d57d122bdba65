// Stand-in for the spreadsheet package (not to be had here): turns its styles into NPOI cell
// styles and fonts and back, sharing one NPOI style per distinct style.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NpoiFontUnderline = NPOI.SS.UserModel.FontUnderlineType;

namespace Aspose.Cells
{
    /// <summary>
    /// Converts styles and fonts between this package and an NPOI workbook.
    /// </summary>
    internal class NpoiStyles
    {
        private readonly IWorkbook _workbook;
        private readonly Dictionary<string, ICellStyle> _cellStyles = new Dictionary<string, ICellStyle>();
        private readonly Dictionary<string, IFont> _fonts = new Dictionary<string, IFont>();

        internal NpoiStyles(IWorkbook workbook)
        {
            _workbook = workbook;
        }

        /// <summary>
        /// Forgets the shared styles, after the workbook's default font changed.
        /// </summary>
        internal void Clear()
        {
            _cellStyles.Clear();
            _fonts.Clear();
        }

        internal Style Read(ICellStyle cellStyle)
        {
            var style = new Style();
            if (BuiltinFormats.GetBuiltinFormat(cellStyle.DataFormat) != null)
                style.Number = cellStyle.DataFormat;
            else
                style.Custom = cellStyle.GetDataFormatString();
            // Fill patterns other than solid read as BackgroundType.None in this stub.
            // Aspose.Cells keeps them as its own pattern values, such as its gray shades.
            style.Pattern = cellStyle.FillPattern == FillPattern.SolidForeground ? BackgroundType.Solid : BackgroundType.None;
            var xssfStyle = cellStyle as XSSFCellStyle;
            style.ForegroundColor = xssfStyle != null ? ToColor(xssfStyle.FillForegroundXSSFColor) : ToColor(cellStyle.FillForegroundColor);
            style.BackgroundColor = xssfStyle != null ? ToColor(xssfStyle.FillBackgroundXSSFColor) : ToColor(cellStyle.FillBackgroundColor);
            // Horizontal alignments other than left, center and right read as General, and
            // vertical ones other than top and center read as Bottom. Aspose.Cells reports values
            // such as Justify or Distributed as they are.
            style.HorizontalAlignment = cellStyle.Alignment == HorizontalAlignment.Left ? TextAlignmentType.Left
                : cellStyle.Alignment == HorizontalAlignment.Center ? TextAlignmentType.Center
                : cellStyle.Alignment == HorizontalAlignment.Right ? TextAlignmentType.Right
                : TextAlignmentType.General;
            style.VerticalAlignment = cellStyle.VerticalAlignment == VerticalAlignment.Top ? TextAlignmentType.Top
                : cellStyle.VerticalAlignment == VerticalAlignment.Center ? TextAlignmentType.Center
                : TextAlignmentType.Bottom;
            style.IsTextWrapped = cellStyle.WrapText;
            ReadFont(cellStyle.GetFont(_workbook), style.Font);
            return style;
        }

        internal void ReadFont(IFont npoiFont, Font font)
        {
            font.Name = npoiFont.FontName;
            font.Size = (int)npoiFont.FontHeightInPoints;
            font.IsBold = npoiFont.IsBold;
            font.IsItalic = npoiFont.IsItalic;
            // Every underline other than none reads as Single in this stub, whereas Aspose.Cells
            // tells double and accounting underlines apart.
            font.Underline = npoiFont.Underline == NpoiFontUnderline.None ? FontUnderlineType.None : FontUnderlineType.Single;
            font.IsStrikeout = npoiFont.IsStrikeout;
            font.IsSubscript = npoiFont.TypeOffset == FontSuperScript.Sub;
            font.IsSuperscript = npoiFont.TypeOffset == FontSuperScript.Super;
            var xssfFont = npoiFont as XSSFFont;
            font.Color = xssfFont != null ? ToColor(xssfFont.GetXSSFColor()) : ToColor(npoiFont.Color);
        }

        /// <summary>
        /// Gets the NPOI cell style of a style that holds every part, creating it once.
        /// </summary>
        internal ICellStyle Get(Style style)
        {
            string key = Key(style.Values) + "|" + Key(style.Font.Values);
            ICellStyle cellStyle;
            if (_cellStyles.TryGetValue(key, out cellStyle))
                return cellStyle;

            cellStyle = _workbook.CreateCellStyle();
            cellStyle.DataFormat = style.Custom != null ? _workbook.CreateDataFormat().GetFormat(style.Custom) : (short)style.Number;
            if (style.Pattern == BackgroundType.Solid)
                cellStyle.FillPattern = FillPattern.SolidForeground;
            var xssfStyle = cellStyle as XSSFCellStyle;
            if (!style.ForegroundColor.IsEmpty)
            {
                if (xssfStyle != null)
                    xssfStyle.FillForegroundXSSFColor = ToXssfColor(style.ForegroundColor);
                else
                    cellStyle.FillForegroundColor = ToPaletteIndex(style.ForegroundColor);
            }
            if (!style.BackgroundColor.IsEmpty)
            {
                if (xssfStyle != null)
                    xssfStyle.FillBackgroundXSSFColor = ToXssfColor(style.BackgroundColor);
                else
                    cellStyle.FillBackgroundColor = ToPaletteIndex(style.BackgroundColor);
            }
            cellStyle.Alignment = style.HorizontalAlignment == TextAlignmentType.Left ? HorizontalAlignment.Left
                : style.HorizontalAlignment == TextAlignmentType.Center ? HorizontalAlignment.Center
                : style.HorizontalAlignment == TextAlignmentType.Right ? HorizontalAlignment.Right
                : HorizontalAlignment.General;
            cellStyle.VerticalAlignment = style.VerticalAlignment == TextAlignmentType.Top ? VerticalAlignment.Top
                : style.VerticalAlignment == TextAlignmentType.Center ? VerticalAlignment.Center
                : VerticalAlignment.Bottom;
            cellStyle.WrapText = style.IsTextWrapped;
            cellStyle.SetFont(GetFont(style.Font));
            _cellStyles.Add(key, cellStyle);
            return cellStyle;
        }

        /// <summary>
        /// Gets the NPOI font of a font that holds every part, creating it once.
        /// </summary>
        internal IFont GetFont(Font font)
        {
            string key = Key(font.Values);
            IFont npoiFont;
            if (_fonts.TryGetValue(key, out npoiFont))
                return npoiFont;

            npoiFont = _workbook.CreateFont();
            npoiFont.FontName = font.Name;
            npoiFont.FontHeightInPoints = font.Size;
            npoiFont.IsBold = font.IsBold;
            npoiFont.IsItalic = font.IsItalic;
            npoiFont.Underline = font.Underline == FontUnderlineType.Single ? NpoiFontUnderline.Single : NpoiFontUnderline.None;
            npoiFont.IsStrikeout = font.IsStrikeout;
            npoiFont.TypeOffset = font.IsSubscript ? FontSuperScript.Sub : font.IsSuperscript ? FontSuperScript.Super : FontSuperScript.None;
            if (!font.Color.IsEmpty)
            {
                if (npoiFont is XSSFFont xssfFont)
                    xssfFont.SetColor(ToXssfColor(font.Color));
                else
                    npoiFont.Color = ToPaletteIndex(font.Color);
            }
            _fonts.Add(key, npoiFont);
            return npoiFont;
        }

        private static string Key(Dictionary<string, object> values)
        {
            return string.Join("|", values.OrderBy(pair => pair.Key).Select(pair => pair.Key + "=" + (pair.Value is Color ? ((Color)pair.Value).ToArgb() + "/" + ((Color)pair.Value).IsEmpty : pair.Value)));
        }

        private static XSSFColor ToXssfColor(Color color)
        {
            return new XSSFColor(new[] { color.A, color.R, color.G, color.B });
        }

        private short ToPaletteIndex(Color color)
        {
            return ((HSSFWorkbook)_workbook).GetCustomPalette().FindSimilarColor(color.R, color.G, color.B).Indexed;
        }

        private static Color ToColor(XSSFColor color)
        {
            byte[] argb = color == null || color.IsAuto ? null : color.ARGB;
            return argb == null ? Color.Empty : Color.FromArgb(argb[0], argb[1], argb[2], argb[3]);
        }

        private Color ToColor(short paletteIndex)
        {
            if (paletteIndex == HSSFColor.Automatic.Index)
                return Color.Empty;
            var color = ((HSSFWorkbook)_workbook).GetCustomPalette().GetColor(paletteIndex);
            return color == null ? Color.Empty : Color.FromArgb(color.RGB[0], color.RGB[1], color.RGB[2]);
        }
    }
}
