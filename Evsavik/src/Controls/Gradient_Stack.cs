using Xamarin.Forms;

namespace Evsavik.Controls
{
    /// <summary>
    /// A stack layout whose background runs from StartColor to EndColor; it holds the two colours
    /// as bindable properties for the platform to draw.
    /// </summary>
    public class Gradient_Stack : StackLayout
    {
        public static readonly BindableProperty StartColorProperty =
            BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(Gradient_Stack), Color.Default);

        public static readonly BindableProperty EndColorProperty =
            BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(Gradient_Stack), Color.Default);

        public Color StartColor
        {
            get => (Color)GetValue(StartColorProperty);
            set => SetValue(StartColorProperty, value);
        }

        public Color EndColor
        {
            get => (Color)GetValue(EndColorProperty);
            set => SetValue(EndColorProperty, value);
        }
    }
}
