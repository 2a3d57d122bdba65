namespace Ixtevo.Objectif.Components.DocumentComposerComponent.DocumentComposer.Report
{
    /// <summary>
    /// The data type of a report column, which decides how its cells are written.
    /// </summary>
    public enum ReportCellDataType
    {
        String,
        Name,
        ActiveState,
        Symbol,
        StateString,
        Decimal,
        Integer,
        Currency,
        Datetime,
        Date,
        Timespan,
        Enum,
        IconSmall,
        IconMedium,
        Url,
        Weblink,
        ReportReference
    }
}
