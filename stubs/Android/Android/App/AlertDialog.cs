// Stands in for Android.App.AlertDialog (Mono.Android). A shown dialog is listed in Showing and announced
// by Shown, so the host can print it; Click presses one of its buttons or items as a tap would.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.App
{
    public class AlertDialog : Java.Lang.Object
    {
        static readonly List<AlertDialog> _showing = new List<AlertDialog>();
        readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
        EventHandler<DialogClickEventArgs> _itemsHandler;

        public static event Action<AlertDialog> Shown;

        public static IReadOnlyList<AlertDialog> Showing => _showing.ToList();

        public event EventHandler CancelEvent;

        public string Title { get; private set; }

        public string Message { get; private set; }

        public IReadOnlyList<string> Items { get; private set; } = new string[0];

        public View View { get; private set; }

        public bool IsShowing => _showing.Contains(this);

        public string GetButtonText(DialogButtonType which)
        {
            return _buttons.TryGetValue((int)which, out var button) ? button.Text : null;
        }

        public void Show()
        {
            // Showing a dialog that is already shown adds it to the list again, so one Dismiss
            // leaves IsShowing true; Android's show does not stack a dialog.
            _showing.Add(this);
            Shown?.Invoke(this);
        }

        public void Dismiss()
        {
            _showing.Remove(this);
        }

        public void Cancel()
        {
            Dismiss();
            CancelEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Presses a button (DialogButtonType) or, for a list dialog, the item at that index.
        /// </summary>
        public void Click(int which)
        {
            Dismiss();
            if (which < 0)
            {
                if (_buttons.TryGetValue(which, out var button))
                {
                    button.Handler?.Invoke(this, new DialogClickEventArgs(which));
                }
            }
            else
            {
                _itemsHandler?.Invoke(this, new DialogClickEventArgs(which));
            }
        }

        public class Builder
        {
            readonly AlertDialog _dialog = new AlertDialog();

            /// <summary>
            /// The context is ignored here; Android's builder takes its theme from it.
            /// </summary>
            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                _dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _dialog.Message = message;
                return this;
            }

            public Builder SetView(View view)
            {
                _dialog.View = view;
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Items = items;
                _dialog._itemsHandler = handler;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog._buttons[(int)DialogButtonType.Positive] = (text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog._buttons[(int)DialogButtonType.Negative] = (text, handler);
                return this;
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog._buttons[(int)DialogButtonType.Neutral] = (text, handler);
                return this;
            }

            public AlertDialog Create()
            {
                // Each call returns the same dialog here; Android's create makes a new dialog each
                // time.
                return _dialog;
            }
        }
    }
}
