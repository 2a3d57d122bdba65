using System.Collections.Generic;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.DocumentComposer.Report
{
    /// <summary>
    /// A master row of a report, with its detail rows.
    /// </summary>
    public class ReportRowData
    {
        /// <summary>
        /// Gets or sets the values by column key.
        /// </summary>
        public Dictionary<string, object> Data { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Gets or sets the row's emphasis.
        /// </summary>
        public ReportRowWeight RowWeight { get; set; }

        /// <summary>
        /// Gets or sets the detail rows, each holding its values by detail column key.
        /// </summary>
        public List<Dictionary<string, object>> DetailData { get; set; }
    }
}
