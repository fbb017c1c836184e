using Xamarin.Forms;

namespace Evsavik.Controls
{
    /// <summary>
    /// Entry whose keyboard return key can be chosen (Go, Next, Done ...).
    /// </summary>
    public class CustomEntry : Entry
    {
        /// <summary>
        /// The bindable property is registered under this name.
        /// </summary>
        public const string ReturnKeyPropertyName = nameof(ReturnKeyType);

        public CustomEntry()
        {

        }

        /// <summary>
        /// Defaults to Done.
        /// </summary>
        public ReturnKeyTypes ReturnKeyType
        {
            get => (ReturnKeyTypes)GetValue(ReturnKeyTypeProperty);
            set => SetValue(ReturnKeyTypeProperty, value);
        }

        public static readonly BindableProperty ReturnKeyTypeProperty = BindableProperty.Create(ReturnKeyPropertyName, typeof(ReturnKeyTypes), typeof(CustomEntry), ReturnKeyTypes.Done, BindingMode.TwoWay);

        /// <summary>
        /// The return key to be shown.
        /// </summary>
        public enum ReturnKeyTypes
        {
            Default,
            Go,
            Google,
            Join,
            Next,
            Route,
            Search,
            Send,
            Yahoo,
            Done,
            EmergencyCall,
            Continue
        }
    }
}
