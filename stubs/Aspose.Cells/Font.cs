// Stand-in for the spreadsheet package (not to be had here): only the members this library calls.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Aspose.Cells
{
    /// <summary>
    /// A font of a style or of a run of rich text. Only the properties that were set are applied.
    /// </summary>
    public class Font
    {
        /// <summary>
        /// The properties that were set, by name.
        /// </summary>
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        /// <summary>
        /// Called after each change, for a font that formats a run of rich text.
        /// </summary>
        internal Action Changed;

        /// <summary>Gets or sets the font name.</summary>
        public string Name { get { return Get<string>(nameof(Name)); } set { Set(nameof(Name), value); } }

        /// <summary>Gets or sets the size in points.</summary>
        public int Size { get { return Get<int>(nameof(Size)); } set { Set(nameof(Size), value); } }

        /// <summary>Gets or sets whether the font is bold.</summary>
        public bool IsBold { get { return Get<bool>(nameof(IsBold)); } set { Set(nameof(IsBold), value); } }

        /// <summary>Gets or sets whether the font is italic.</summary>
        public bool IsItalic { get { return Get<bool>(nameof(IsItalic)); } set { Set(nameof(IsItalic), value); } }

        /// <summary>Gets or sets the underline.</summary>
        public FontUnderlineType Underline { get { return Get<FontUnderlineType>(nameof(Underline)); } set { Set(nameof(Underline), value); } }

        /// <summary>Gets or sets whether the font is struck out.</summary>
        public bool IsStrikeout { get { return Get<bool>(nameof(IsStrikeout)); } set { Set(nameof(IsStrikeout), value); } }

        /// <summary>Gets or sets whether the font is subscript.</summary>
        public bool IsSubscript { get { return Get<bool>(nameof(IsSubscript)); } set { Set(nameof(IsSubscript), value); } }

        /// <summary>Gets or sets whether the font is superscript.</summary>
        public bool IsSuperscript { get { return Get<bool>(nameof(IsSuperscript)); } set { Set(nameof(IsSuperscript), value); } }

        /// <summary>Gets or sets the colour; <see cref="System.Drawing.Color.Empty"/> is automatic.</summary>
        public Color Color { get { return Get<Color>(nameof(Color)); } set { Set(nameof(Color), value); } }

        private T Get<T>(string name)
        {
            object value;
            return Values.TryGetValue(name, out value) ? (T)value : default(T);
        }

        private void Set(string name, object value)
        {
            Values[name] = value;
            Changed?.Invoke();
        }
    }
}
