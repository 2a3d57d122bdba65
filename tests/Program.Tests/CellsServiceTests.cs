using System.IO;
using System.Linq;
using System.Text;
using Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex;
using Xunit;

namespace Program.Tests
{
    public class CellsServiceTests : LicensedTest
    {
        private static MemoryStream Csv(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        [Fact]
        public void CsvServiceReadsHeadersAndSampleValues()
        {
            var service = CellsService.GetCellsServiceFromExtension(".csv");

            var columns = service.GetColumnInfosFromExcel(Csv("Name;Age\nAnna;30\nBen;41\nAnna; 30 \n")).ToList();

            Assert.Equal(new[] { "Name", "Age" }, columns.Select(column => column.HeaderName));
            Assert.Equal(new[] { "Anna", "Ben" }, columns[0].ExistingRepresentableValues);
            Assert.Equal(new[] { "30", "41" }, columns[1].ExistingRepresentableValues);
        }
    }
}
