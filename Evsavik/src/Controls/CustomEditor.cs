using Xamarin.Forms;

namespace Evsavik.Controls
{
    /// <summary>
    /// Custom Editor.
    /// </summary>
    public class CustomEditor : Entry
    {
        /// <summary>
        /// The bindable property is registered under this name, and nameof keeps it equal to the
        /// property name that bindings use.
        /// </summary>
        public const string ReturnKeyPropertyName = nameof(ReturnKeyType);

        /// <summary>
        /// Custom Editor Constructor.
        /// </summary>
        public CustomEditor()
        {

        }

        /// <summary>
        /// Defaults to Done and binds two-way, so a bound view-model value is updated when the
        /// control changes it.
        /// </summary>
        public ReturnKeyTypes ReturnKeyType
        {
            // GetValue returns object, and the property is registered with type ReturnKeyTypes, so
            // this cast matches it.
            get => (ReturnKeyTypes)GetValue(ReturnKeyTypeProperty);
            set => SetValue(ReturnKeyTypeProperty, value);
        }

        /// <summary>
        /// ReturnKeyTypeProperty.
        /// </summary>
        public static readonly BindableProperty ReturnKeyTypeProperty = BindableProperty.Create(ReturnKeyPropertyName, typeof(ReturnKeyTypes), typeof(CustomEditor), ReturnKeyTypes.Done, BindingMode.TwoWay);

        /// <summary>
        /// Select the return key to be shown.
        /// </summary>
        public enum ReturnKeyTypes
        {
            /// <summary>
            /// The default ReturnKeyTypes.
            /// </summary>
            Default,
            /// <summary>
            /// The go ReturnKeyTypes.
            /// </summary>
            Go,
            /// <summary>
            /// The google ReturnKeyTypes.
            /// </summary>
            Google,
            /// <summary>
            /// The join ReturnKeyTypes.
            /// </summary>
            Join,
            /// <summary>
            /// The next ReturnKeyTypes.
            /// </summary>
            Next,
            /// <summary>
            /// The route ReturnKeyTypes.
            /// </summary>
            Route,
            /// <summary>
            /// The search ReturnKeyTypes.
            /// </summary>
            Search,
            /// <summary>
            /// The send ReturnKeyTypes.
            /// </summary>
            Send,
            /// <summary>
            /// The yahoo ReturnKeyTypes.
            /// </summary>
            Yahoo,
            /// <summary>
            /// The done ReturnKeyTypes.
            /// </summary>
            Done,
            /// <summary>
            /// The emergency call ReturnKeyTypes.
            /// </summary>
            EmergencyCall,
            /// <summary>
            /// The continue ReturnKeyTypes.
            /// </summary>
            Continue
        }
    }
}
