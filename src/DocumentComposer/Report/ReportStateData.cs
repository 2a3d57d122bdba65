namespace Ixtevo.Objectif.Components.DocumentComposerComponent.DocumentComposer.Report
{
    /// <summary>
    /// A state shown as text with an icon.
    /// </summary>
    public class ReportStateData
    {
        /// <summary>
        /// Gets or sets the state's text.
        /// </summary>
        public string StateText { get; set; }

        /// <summary>
        /// Gets or sets the state's icon as image bytes.
        /// </summary>
        public byte[] StateIcon { get; set; }
    }
}
