// One line of the screen stand-in: what it shows and the control behind it, so that what a person reads
// is what a typed command acts on.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Launcher
{
    public enum ScreenItemKind
    {
        Text,
        Title,
        Toolbar,
        Tab,
        Label,
        Button,
        Tappable,
        Entry,
        Editor,
        Search,
        Switch,
        CheckBox,
        Picker,
        Date,
        Time,
        Row,
        Choice
    }

    public sealed class ScreenItem
    {
        public ScreenItemKind Kind { get; set; }

        public int Indent { get; set; }

        /// <summary>
        /// How deep the control sits; a tap goes to the innermost control that shows the text.
        /// </summary>
        public int Depth { get; set; }

        /// <summary>
        /// The texts the control shows (a tap matches any of them).
        /// </summary>
        public List<string> Texts { get; } = new List<string>();

        /// <summary>
        /// The names a field answers to: placeholder, title, x:Name, the label just before it.
        /// </summary>
        public List<string> Names { get; } = new List<string>();

        public string Value { get; set; }

        public bool Enabled { get; set; } = true;

        public object Element { get; set; }

        /// <summary>
        /// A list row: its list (ListView or CollectionView), group, index and cell.
        /// </summary>
        public View List { get; set; }

        public int Group { get; set; } = -1;

        public int Index { get; set; } = -1;

        public object Item { get; set; }

        public Cell Cell { get; set; }

        /// <summary>
        /// A choice of an open alert: the dialog button (negative numbers) or item index.
        /// </summary>
        public int Which { get; set; }

        /// <summary>
        /// Fixed text shown for the line; when null, the line is made from the kind, names and texts.
        /// </summary>
        public string Line { get; set; }
    }
}
