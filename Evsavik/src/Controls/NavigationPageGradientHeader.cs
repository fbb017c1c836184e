/*
 * A navigation page that carries two extra colours, LeftColor and RightColor. This code only
 * stores them and draws nothing with them.
 */
using Xamarin.Forms;

namespace Evsavik.Controls
{
    public class NavigationPageGradientHeader : NavigationPage
    {
        /// <summary>
        /// Both colours default to Color.Accent and live in the bindable-property store, so styles
        /// and bindings can set them. The CLR properties below only forward to GetValue and
        /// SetValue.
        /// </summary>
        public static readonly BindableProperty RightColorProperty =
            BindableProperty.Create(nameof(RightColor), typeof(Color), typeof(NavigationPageGradientHeader),
                Color.Accent);

        public static readonly BindableProperty LeftColorProperty = BindableProperty.Create(
            nameof(LeftColor), typeof(Color), typeof(NavigationPageGradientHeader),
            Color.Accent);

        public NavigationPageGradientHeader(Page root) : base(root)
        {
        }

        public Color RightColor
        {
            get => (Color)GetValue(RightColorProperty);
            set => SetValue(RightColorProperty, value);
        }

        public Color LeftColor
        {
            get => (Color)GetValue(LeftColorProperty);
            set => SetValue(LeftColorProperty, value);
        }
    }
}
