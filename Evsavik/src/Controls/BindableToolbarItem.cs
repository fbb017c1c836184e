using System.Collections.Generic;
using Xamarin.Forms;

namespace Evsavik.Controls
{
    /// <summary>
    /// Toolbar item whose IsVisible adds it to or removes it from its page's ToolbarItems, since
    /// ToolbarItem itself has no visibility switch.
    /// </summary>
    public class BindableToolbarItem : ToolbarItem
    {
        /// <summary>
        /// The is visible property. This is a bindable property.
        /// </summary>
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(
            "IsVisible",
            typeof(bool),
            typeof(BindableToolbarItem),
            true,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnIsVisibleChanged);

        /// <summary>
        /// Gets or sets the is visible.
        /// </summary>
        /// <value>The is visible.</value>
        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        /// <summary>
        /// Raises the is visible changed event.
        /// </summary>
        /// <param name="bindable">Bindable.</param>
        /// <param name="oldvalue">Oldvalue.</param>
        /// <param name="newvalue">Newvalue.</param>
        static void OnIsVisibleChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = bindable as BindableToolbarItem;

            // Before the item has a parent there is no toolbar to change, so the new value is
            // stored but not applied.
            if (control?.Parent == null)
            {
                return;
            }

            // The parent must be a ContentPage, or this cast throws.
            var toolbarItems = ((ContentPage)control.Parent).ToolbarItems;

            // The Contains checks stop the item from being added twice or removed when absent.
            if ((bool)newvalue && !toolbarItems.Contains(control))
            {
                // Changes to the toolbar collection are posted to the main thread, so they happen
                // after this callback returns.
                Device.BeginInvokeOnMainThread(() =>
                {
                    toolbarItems.Add(control);
                });
            }
            else if (!(bool)newvalue && toolbarItems.Contains(control))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    toolbarItems.Remove(control);
                });
            }
        }
    }
}
