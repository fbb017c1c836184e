/*
 * An Entry that rewrites its own text after every change. It can uppercase the text and cap its
 * length, and both options are bindable properties read on each edit.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Evsavik.Controls
{
    public class EntryControl : Entry
    {
        public EntryControl()
        {
            TextChanged += EditText;
        }

        public static readonly BindableProperty UppercaseProperty
            = BindableProperty.Create<EntryControl, bool>(p => p.Uppercase, false);

        public bool Uppercase
        {
            get { return (bool)GetValue(UppercaseProperty); }
            set { SetValue(UppercaseProperty, value); }
        }
        /// <summary>
        /// The default of zero turns length limiting off.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty
            = BindableProperty.Create<EntryControl, int>(p => p.MaxLength, 0);

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public void EditText(Object sender, TextChangedEventArgs args)
        {
            var entry = sender as Entry;
            string entryText = entry.Text;

            if (string.IsNullOrEmpty(entryText))
            {
                return;
            }

            if (Uppercase)
            {
                entryText = entryText.ToUpper();
            }
            if (MaxLength > 0)
            {
                if (entryText.Length > MaxLength)
                {
                    // Only the final character is dropped, which undoes one keystroke past the
                    // limit. For example, MaxLength 3 turns "ABCD" into "ABC".
                    entryText = entryText.Remove(entryText.Length - 1);
                }
            }

            // A differing value raises TextChanged again, which re-enters this method with the
            // edited text.
            entry.Text = entryText;
        }
    }
}
