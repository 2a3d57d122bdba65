// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Aspose.Cells
{
    /// <summary>
    /// The worksheets of a workbook, in sheet order.
    /// </summary>
    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly Workbook _workbook;
        private readonly List<Worksheet> _worksheets;

        internal WorksheetCollection(Workbook workbook)
        {
            _workbook = workbook;
            _worksheets = Enumerable.Range(0, workbook.Npoi.NumberOfSheets).Select(index => new Worksheet(workbook, workbook.Npoi.GetSheetAt(index))).ToList();
        }

        /// <summary>
        /// Gets the number of worksheets.
        /// </summary>
        public int Count => _worksheets.Count;

        /// <summary>
        /// Gets a worksheet by its position.
        /// </summary>
        public Worksheet this[int index] => _worksheets[index];

        /// <summary>
        /// Gets a worksheet by its name, or null when there is none of that name.
        /// </summary>
        public Worksheet this[string sheetName] => _worksheets.FirstOrDefault(worksheet => string.Equals(worksheet.Name, sheetName, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Adds a worksheet of the given name at the end.
        /// </summary>
        public Worksheet Add(string sheetName)
        {
            var worksheet = new Worksheet(_workbook, _workbook.Npoi.CreateSheet(sheetName));
            _worksheets.Add(worksheet);
            return worksheet;
        }

        /// <inheritdoc />
        public IEnumerator<Worksheet> GetEnumerator()
        {
            return _worksheets.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
