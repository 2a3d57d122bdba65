// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using System.Collections.Generic;
using Aspose.Cells.Drawing;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
    /// <summary>
    /// A worksheet of a workbook.
    /// </summary>
    public class Worksheet
    {
        internal Worksheet(Workbook workbook, ISheet sheet)
        {
            Workbook = workbook;
            Sheet = sheet;
            Cells = new Cells(this);
            Outline = new Outline(sheet);
            Pictures = new PictureCollection(this);
            Hyperlinks = new HyperlinkCollection(this);
        }

        internal ISheet Sheet { get; }

        /// <summary>
        /// The runs of rich text written to each cell, applied again whenever one changes.
        /// </summary>
        internal Dictionary<ICell, List<FontSetting>> RichTextRuns { get; } = new Dictionary<ICell, List<FontSetting>>();

        /// <summary>Gets the workbook that holds the worksheet.</summary>
        public Workbook Workbook { get; }

        /// <summary>Gets the worksheet's name.</summary>
        public string Name => Sheet.SheetName;

        /// <summary>Gets the cells.</summary>
        public Cells Cells { get; }

        /// <summary>Gets the outline settings.</summary>
        public Outline Outline { get; }

        /// <summary>Gets the pictures.</summary>
        public PictureCollection Pictures { get; }

        /// <summary>Gets the hyperlinks.</summary>
        public HyperlinkCollection Hyperlinks { get; }

        /// <summary>
        /// Sets every column holding a cell to the width of its content.
        /// </summary>
        public void AutoFitColumns()
        {
            for (int column = 0; column <= Cells.MaxColumn; column++)
                Sheet.AutoSizeColumn(column);
        }

        /// <summary>
        /// Sets every row to the height of its content.
        /// </summary>
        public void AutoFitRows()
        {
            foreach (Row row in Cells.Rows)
                Sheet.AutoSizeRow(row.Index);
        }
    }
}
