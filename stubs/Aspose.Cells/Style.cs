// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using System.Collections.Generic;
using System.Drawing;

namespace Aspose.Cells
{
    /// <summary>
    /// A cell style. A style from <see cref="Cell.GetStyle"/> holds every part of the cell's style;
    /// one from <see cref="Workbook.CreateStyle"/> holds only the parts that are set on it, and
    /// <see cref="Cell.SetStyle(Style)"/> applies just those.
    /// </summary>
    public class Style
    {
        /// <summary>
        /// The properties that were set, by name.
        /// </summary>
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        /// <summary>Gets the font.</summary>
        public Font Font { get; } = new Font();

        /// <summary>Gets or sets the built-in number format id.</summary>
        public int Number { get { return Get<int>(nameof(Number)); } set { Values[nameof(Number)] = value; } }

        /// <summary>Gets or sets the custom number format, which wins over <see cref="Number"/>.</summary>
        public string Custom { get { return Get<string>(nameof(Custom)); } set { Values[nameof(Custom)] = value; } }

        /// <summary>Gets or sets the fill pattern.</summary>
        public BackgroundType Pattern { get { return Get<BackgroundType>(nameof(Pattern)); } set { Values[nameof(Pattern)] = value; } }

        /// <summary>Gets or sets the colour of a solid fill.</summary>
        public Color ForegroundColor { get { return Get<Color>(nameof(ForegroundColor)); } set { Values[nameof(ForegroundColor)] = value; } }

        /// <summary>Gets or sets the background colour of the fill pattern.</summary>
        public Color BackgroundColor { get { return Get<Color>(nameof(BackgroundColor)); } set { Values[nameof(BackgroundColor)] = value; } }

        /// <summary>Gets or sets the horizontal alignment.</summary>
        public TextAlignmentType HorizontalAlignment { get { return Get<TextAlignmentType>(nameof(HorizontalAlignment)); } set { Values[nameof(HorizontalAlignment)] = value; } }

        /// <summary>Gets or sets the vertical alignment.</summary>
        public TextAlignmentType VerticalAlignment { get { return Get<TextAlignmentType>(nameof(VerticalAlignment)); } set { Values[nameof(VerticalAlignment)] = value; } }

        /// <summary>Gets or sets whether the text wraps.</summary>
        public bool IsTextWrapped { get { return Get<bool>(nameof(IsTextWrapped)); } set { Values[nameof(IsTextWrapped)] = value; } }

        /// <summary>
        /// Kept for callers: a style takes effect when it is set on a cell, so there is nothing to update.
        /// </summary>
        public void Update()
        {
        }

        /// <summary>
        /// Copies the parts that are set on the source style.
        /// </summary>
        internal void Apply(Style source)
        {
            foreach (var pair in source.Values)
                Values[pair.Key] = pair.Value;
            foreach (var pair in source.Font.Values)
                Font.Values[pair.Key] = pair.Value;
        }

        /// <summary>
        /// Copies the parts of the source style that the flag names.
        /// </summary>
        internal void Apply(Style source, StyleFlag flag)
        {
            if (flag.NumberFormat)
            {
                Number = source.Number;
                Custom = source.Custom;
            }
            if (flag.CellShading)
            {
                Pattern = source.Pattern;
                ForegroundColor = source.ForegroundColor;
                BackgroundColor = source.BackgroundColor;
            }
            if (flag.FontBold)
                Font.IsBold = source.Font.IsBold;
            if (flag.FontColor)
                Font.Color = source.Font.Color;
        }

        private T Get<T>(string name)
        {
            object value;
            return Values.TryGetValue(name, out value) ? (T)value : default(T);
        }
    }
}
