/*
 * A Picker with a two-way bindable string, SelectedCustomItem, used as a fallback selection:
 * whenever the selected item changes and the picker is left with nothing selected, that string is
 * pushed into SelectedItem.
 */
using Evsavik.Helpers;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Evsavik.Controls
{
    public class CustomPicker : Picker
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

                // This runs only when a SelectedItem change leaves no index and no item, so an
                // existing choice is never overwritten.
                if (propertyName == SelectedItemProperty.PropertyName && SelectedIndex == -1 && SelectedItem == null)
                    SelectedItem = SelectedCustomItem;
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
