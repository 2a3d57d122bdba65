/*
 * Creates a new License on each call and loads it by file name, replacing the stored one.
 */
using Aspose.Cells;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex
{
    internal static class LicenseLoader
    {
        static License License { get; set; }

        internal static void EnsureLicenseIsLoaded()
        {
            License = new License();
            License.SetLicense("Aspose.Total.lic");
        }
    }
}
