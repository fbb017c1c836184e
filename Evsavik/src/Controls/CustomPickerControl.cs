/*
 * A Picker whose two-way SelectedCustomItem string is copied into SelectedItem when a SelectedItem
 * change leaves the picker with no selected index and no item.
 */
using Evsavik.Helpers;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Evsavik.Controls
{
    public class CustomPickerControl : Picker
    {
        public static readonly BindableProperty SelectedCustomItemProperty = BindableProperty.Create("SelectedCustomItem", typeof(string), typeof(CustomPicker), null, BindingMode.TwoWay);
        public string SelectedCustomItem
        {
            get => (string)GetValue(SelectedCustomItemProperty);
            set => SetValue(SelectedCustomItemProperty, value);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            try
            {
                base.OnPropertyChanged(propertyName);

                if (propertyName == SelectedItemProperty.PropertyName && SelectedIndex == -1 && SelectedItem == null)
                    SelectedItem = SelectedCustomItem;
            }
            catch (Exception ex)
            {
                // Any exception raised while handling the property change, including one from the
                // fallback assignment, is logged instead of reaching the code that set the
                // property.
                LoggingManager.Error(ex);
            }
        }
    }
}
