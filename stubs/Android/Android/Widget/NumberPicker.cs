// Stands in for Android.Widget.NumberPicker (Mono.Android): a wheel over MinValue..MaxValue showing
// DisplayedValues; Value is clamped to the range as Android does.
using System;
using Android.Content;

namespace Android.Widget
{
    public class NumberPicker : LinearLayout
    {
        int _value;

        public NumberPicker(Context context) : base(context)
        {
        }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public bool WrapSelectorWheel { get; set; }

        public string[] DisplayedValues { get; private set; }

        public int Value
        {
            get { return _value; }
            set { _value = Math.Max(MinValue, Math.Min(MaxValue, value)); }
        }

        public void SetDisplayedValues(string[] displayedValues)
        {
            DisplayedValues = displayedValues;
        }
    }
}
