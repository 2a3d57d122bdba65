using System.Collections.Generic;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex
{
    /// <summary>
    /// Class which holds column information.
    /// </summary>
    public class ColumnInfo
    {
        /// <summary>
        /// Gets the header name.
        /// </summary>
        /// <value>
        /// The header name.
        /// </value>
        public string HeaderName { get; private set; }
        /// <summary>
        /// Gets the column index.
        /// </summary>
        /// <value>
        /// The column index.
        /// </value>
        public int ColumnIdx { get; private set; }

        /// <summary>
        /// Gets the existing representable values of that column.
        /// </summary>
        /// <value>
        /// The representable values.
        /// </value>
        public HashSet<string> ExistingRepresentableValues { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnInfo"/> class.
        /// </summary>
        /// <param name="headerName">Name of the header.</param>
        /// <param name="columnIdx">Index of the column.</param>
        public ColumnInfo(string headerName, int columnIdx)
        {
            // Holds up to 20 distinct trimmed sample values; readers clear the set once a 21st
            // distinct value appears, so an empty set means either no values or too many.
            HeaderName = headerName;
            ColumnIdx = columnIdx;
            ExistingRepresentableValues = new HashSet<string>();
        }
    }

}
