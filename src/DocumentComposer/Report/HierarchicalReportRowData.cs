using System.Collections.Generic;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.DocumentComposer.Report
{
    /// <summary>
    /// A row of a nested report, with its child rows.
    /// </summary>
    public class HierarchicalReportRowData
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
        /// Gets or sets the row's background colour as a packed ARGB value, or null for none.
        /// </summary>
        public long? BackgroundColor { get; set; }

        /// <summary>
        /// Gets the child rows, written directly below the row.
        /// </summary>
        public List<HierarchicalReportRowData> ChildRows { get; } = new List<HierarchicalReportRowData>();
    }
}
