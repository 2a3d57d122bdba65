// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using System;

namespace Aspose.Cells
{
    /// <summary>
    /// The package's licence. No licence can be verified here, so every licence is refused.
    /// </summary>
    public class License
    {
        private static bool _testRunLicensed;

        /// <summary>
        /// Sets the licence by its file name; always refused here.
        /// </summary>
        /// <param name="licenseName">The licence file name.</param>
        /// <exception cref="InvalidOperationException">The licence cannot be verified.</exception>
        public void SetLicense(string licenseName)
        {
            if (_testRunLicensed)
                return;

            throw new InvalidOperationException(string.Format("The licence \"{0}\" cannot be verified: this stand-in of the spreadsheet package accepts no licence.", licenseName));
        }

        /// <summary>
        /// Lets the test assembly alone run behind the licence check.
        /// </summary>
        internal static void MarkTestRunLicensed()
        {
            _testRunLicensed = true;
        }
    }
}
