namespace Ixtevo.Objectif.Components.DocumentComposerComponent.DocumentComposer.Report
{
    /// <summary>
    /// The number format of a report column's cells.
    /// </summary>
    public enum ReportCellStyleFormat
    {
        General,
        Date,
        Time,
        DateTime,
        Number,
        Text
    }
}
