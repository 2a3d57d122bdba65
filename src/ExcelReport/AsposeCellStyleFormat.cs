/*
 * Translates a report cell format into the integer style number held in the constants below;
 * GetStyleNumber is a plain switch with no state, so it can be called from anywhere in any order.
 */
using Ixtevo.Objectif.Components.DocumentComposerComponent.DocumentComposer.Report;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex.ExcelReport
{
    internal class AsposeCellStyleFormat
    {
        public const int General = 0;
        public const int Date = 14;
        public const int Time = 21;
        public const int DateTime = 22;
        public const int Currency = 4;  // Used for numbers
        public const int Text = 49;

        internal static int GetStyleNumber(ReportCellStyleFormat format)
        {
            switch (format)
            {
                case ReportCellStyleFormat.General:
                    return General;
                case ReportCellStyleFormat.Date:
                    return Date;
                case ReportCellStyleFormat.Time:
                    return Time;
                case ReportCellStyleFormat.DateTime:
                    return DateTime;
                // Number maps to the constant named Currency, and any value without its own case,
                // including an undefined cast value, falls back to General (0).
                case ReportCellStyleFormat.Number:
                    return Currency;
                case ReportCellStyleFormat.Text:
                    return Text;
                default:
                    return General;
            }
        }
    }
}
