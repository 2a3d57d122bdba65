namespace Ixtevo.Objectif.Components.DocumentComposerComponent.DocumentComposer.Report
{
    /// <summary>
    /// The emphasis of a report row: Heavy is bold, Medium underlined, Light italic.
    /// </summary>
    public enum ReportRowWeight
    {
        Normal,
        Heavy,
        Medium,
        Light
    }
}
