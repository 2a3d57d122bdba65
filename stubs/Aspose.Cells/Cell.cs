// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Aspose.Cells
{
    /// <summary>
    /// A cell of a worksheet.
    /// </summary>
    public class Cell
    {
        private readonly Worksheet _worksheet;

        internal Cell(Worksheet worksheet, ICell cell)
        {
            _worksheet = worksheet;
            NpoiCell = cell;
        }

        internal ICell NpoiCell { get; }

        /// <summary>Gets the zero-based row index.</summary>
        public int Row => NpoiCell.RowIndex;

        /// <summary>Gets the zero-based column index.</summary>
        public int Column => NpoiCell.ColumnIndex;

        /// <summary>Gets the cell's address, such as "B3".</summary>
        public string Name => new CellReference(Row, Column).FormatAsString();

        /// <summary>
        /// Gets the stored value (string, double, DateTime for a date-formatted number, bool) or
        /// null; setting it puts the value.
        /// </summary>
        public object Value
        {
            get
            {
                var type = NpoiCell.CellType == CellType.Formula ? NpoiCell.CachedFormulaResultType : NpoiCell.CellType;
                switch (type)
                {
                    case CellType.String:
                        return NpoiCell.StringCellValue;
                    case CellType.Boolean:
                        return NpoiCell.BooleanCellValue;
                    case CellType.Numeric:
                        return DateUtil.IsCellDateFormatted(NpoiCell) ? (object)NpoiCell.DateCellValue.Value : NpoiCell.NumericCellValue;
                    default:
                        return null;
                }
            }
            set
            {
                PutValue(value);
            }
        }

        /// <summary>Gets the value as the cell's number format displays it.</summary>
        public string StringValue => _worksheet.Workbook.Formatter.FormatCellValue(NpoiCell);

        /// <summary>Gets or sets the formula, such as "=Time(0,90,0)", or null.</summary>
        public string Formula
        {
            get
            {
                return NpoiCell.CellType == CellType.Formula ? "=" + NpoiCell.CellFormula : null;
            }
            set
            {
                NpoiCell.SetCellFormula(value.TrimStart('='));
                _worksheet.Cells.Changed();
            }
        }

        /// <summary>Gets whether the cell has a style of its own.</summary>
        public bool IsStyleSet => NpoiCell.CellStyle.Index != (NpoiCell.Sheet.Workbook is HSSFWorkbook ? 15 : 0);

        /// <summary>Gets the kind of the cell's number format.</summary>
        public NumberCategoryType NumberCategoryType
        {
            get
            {
                string format = NpoiCell.CellStyle.GetDataFormatString();
                if (format == "General")
                    return NumberCategoryType.General;
                if (format == "@")
                    return NumberCategoryType.Text;
                return DateUtil.IsADateFormat(NpoiCell.CellStyle.DataFormat, format) ? NumberCategoryType.Date : NumberCategoryType.Number;
            }
        }

        /// <summary>
        /// Puts a value: text, a number, a date, a boolean, or null for none; an enum value as its name.
        /// </summary>
        public void PutValue(object value)
        {
            _worksheet.RichTextRuns.Remove(NpoiCell);
            NpoiCell.SetBlank();
            var typeCode = value == null || value is Enum ? TypeCode.String : Type.GetTypeCode(value.GetType());
            if (value is DateTime)
                NpoiCell.SetCellValue((DateTime)value);
            else if (value is bool)
                NpoiCell.SetCellValue((bool)value);
            else if (typeCode >= TypeCode.SByte && typeCode <= TypeCode.Decimal)
                NpoiCell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            else if (value != null)
                NpoiCell.SetCellValue(value.ToString());
            _worksheet.Cells.Changed();
        }

        /// <summary>Gets whether the text has runs of its own formatting.</summary>
        public bool IsRichText()
        {
            return NpoiCell.CellType == CellType.String && NpoiCell.RichStringCellValue.NumFormattingRuns > 0;
        }

        /// <summary>Gets every part of the cell's current style.</summary>
        public Style GetStyle()
        {
            return _worksheet.Workbook.Styles.Read(NpoiCell.CellStyle);
        }

        /// <summary>Applies the parts set on the style.</summary>
        public void SetStyle(Style style)
        {
            var merged = GetStyle();
            merged.Apply(style);
            NpoiCell.CellStyle = _worksheet.Workbook.Styles.Get(merged);
        }

        /// <summary>Applies the parts of the style that the flag names.</summary>
        public void SetStyle(Style style, StyleFlag flag)
        {
            var merged = GetStyle();
            merged.Apply(style, flag);
            NpoiCell.CellStyle = _worksheet.Workbook.Styles.Get(merged);
        }

        /// <summary>
        /// Gets the font of a run of the cell's text; what is set on it formats that run.
        /// </summary>
        public FontSetting Characters(int startIndex, int length)
        {
            var run = new FontSetting(startIndex, length);
            _worksheet.Workbook.Styles.ReadFont(NpoiCell.CellStyle.GetFont(NpoiCell.Sheet.Workbook), run.Font);
            List<FontSetting> runs;
            if (!_worksheet.RichTextRuns.TryGetValue(NpoiCell, out runs))
                _worksheet.RichTextRuns[NpoiCell] = runs = new List<FontSetting>();
            runs.Add(run);
            run.Font.Changed = () => ApplyRuns(runs);
            return run;
        }

        private void ApplyRuns(List<FontSetting> runs)
        {
            string text = NpoiCell.StringCellValue;
            var richText = NpoiCell.Sheet.Workbook.GetCreationHelper().CreateRichTextString(text);
            foreach (var run in runs.Where(run => run.Length > 0 && run.StartIndex + run.Length <= text.Length))
                richText.ApplyFont(run.StartIndex, run.StartIndex + run.Length, _worksheet.Workbook.Styles.GetFont(run.Font));
            NpoiCell.SetCellValue(richText);
        }
    }
}
