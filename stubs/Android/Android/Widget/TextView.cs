// Stands in for Android.Widget.TextView (Mono.Android).
using Android.Content;
using Android.Content.Res;
using Android.Text;
using Android.Text.Method;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        public float TextSize { get; set; }

        public ColorStateList HintTextColors { get; private set; }

        public InputTypes InputType { get; set; }

        public IMovementMethod MovementMethod { get; set; }

        public BufferType TextBufferType { get; private set; }

        public void SetText(Java.Lang.ICharSequence text, BufferType type)
        {
            // A null text gives null here, where Android shows and returns an empty string; spans
            // are dropped.
            Text = text?.ToString();
            TextBufferType = type;
        }

        public void SetHintTextColor(ColorStateList colors)
        {
            HintTextColors = colors;
        }

        public void SetRawInputType(InputTypes type)
        {
            InputType = type;
        }

        public sealed class BufferType : Java.Lang.Object
        {
            BufferType(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static BufferType Normal { get; } = new BufferType("NORMAL");
            public static BufferType Spannable { get; } = new BufferType("SPANNABLE");
            public static BufferType Editable { get; } = new BufferType("EDITABLE");
        }
    }
}
