// Stand-in for the spreadsheet package (not to be had here): its own small CSV reader and writer.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Aspose.Cells
{
    /// <summary>
    /// Reads and writes CSV text: fields holding the separator, quotes or line breaks are quoted,
    /// and a quote inside a quoted field is doubled.
    /// </summary>
    internal static class CsvFile
    {
        /// <summary>
        /// Reads UTF-8 text, with or without a byte-order mark, into rows of fields.
        /// </summary>
        internal static List<List<string>> Read(Stream stream, char separator)
        {
            string text = new StreamReader(stream, Encoding.UTF8, true).ReadToEnd();
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        field.Append(text[++i]);
                    else
                        quoted = false;
                }
                else if (c == '"')
                    quoted = true;
                else if (c == separator)
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else
                    field.Append(c);
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Writes rows of fields, one line each.
        /// </summary>
        internal static void Write(Stream stream, IEnumerable<IEnumerable<string>> rows, string separator, Encoding encoding)
        {
            using (var writer = new StreamWriter(stream, encoding, 4096, true))
            {
                foreach (var row in rows)
                {
                    writer.Write(string.Join(separator, row.Select(field => Quote(field, separator))));
                    writer.Write("\r\n");
                }
            }
        }

        private static string Quote(string field, string separator)
        {
            if (field.Contains(separator) || field.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0)
                return "\"" + field.Replace("\"", "\"\"") + "\"";
            return field;
        }
    }
}
