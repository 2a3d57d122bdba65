namespace Ixtevo.Objectif.Components.DocumentComposerComponent.DocumentComposer.Report
{
    /// <summary>
    /// Describes a column of a report.
    /// </summary>
    public class ReportColumnInfo
    {
        /// <summary>
        /// Gets or sets the zero-based worksheet column, set by the report generator; -1 for a
        /// hidden column.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets whether the column is left out of the worksheet.
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// Gets or sets the data type of the column's cells.
        /// </summary>
        public ReportCellDataType Datatype { get; set; }

        /// <summary>
        /// Gets or sets the number format of the column's cells.
        /// </summary>
        public ReportCellStyleFormat CellStyleFormat { get; set; }

        /// <summary>
        /// Gets or sets the column heading.
        /// </summary>
        public string DisplayName { get; set; }
    }
}
