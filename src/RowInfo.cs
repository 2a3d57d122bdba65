using System.Collections.Generic;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex
{
    /// <summary>
    /// Class which holds row information, but not the column headings.
    /// </summary>

    public class RowInfo
    {
        /// <summary>
        /// Gets the index of the row.
        /// The first row in the excel sheet should always be the heading row.
        /// </summary>
        /// <value>
        /// The index of the row.
        /// </value>
        public int RowIdx { get; private set; }

        /// <summary>
        /// Gets the existing values.
        /// </summary>
        /// <value>
        /// The existing values.
        /// </value>
        public Dictionary<int, string> ExistingValues { get; private set; }

        /// <summary>
        /// Group level row
        /// </summary>
        public List<RowInfo> DetailRows { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RowInfo"/> class.
        /// </summary>
        /// <param name="rowIdx">Index of the row.</param>
        public RowInfo(int rowIdx)
        {
            RowIdx = rowIdx;
            ExistingValues = new Dictionary<int, string>();
            DetailRows = new List<RowInfo>();
        }



    }

}
