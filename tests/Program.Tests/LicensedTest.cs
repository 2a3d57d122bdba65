using Aspose.Cells;

namespace Program.Tests
{
    /// <summary>
    /// Base of every test class: lets the test run begin behind the spreadsheet package's licence
    /// check before the first class of the library is touched.
    /// </summary>
    public abstract class LicensedTest
    {
        protected LicensedTest()
        {
            License.MarkTestRunLicensed();
        }
    }
}
