/*
 * Draws a checkbox as an embedded image inside a horizontal stack that a tap gesture toggles. The
 * resource entry "ImageName" records which image is showing, and the tap handler reads it to
 * choose the new state, swaps the image and sets Checked. Changes to the bindable Checked
 * property, from code or a two-way binding, run ValueChanged, which swaps the image and the
 * resource entry the same way, so both paths keep the entry and the image in step.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Evsavik.Controls
{
    public class CheckBox : ContentView
    {
        readonly Image _image;

        public CheckBox()
        {
            _image = new Image();
            Resources = new ResourceDictionary
            {
                {"ImageName", "Evsavik.Images.unchecked.png"}
            };
            _image.Source = ImageSource.FromResource(Resources["ImageName"].ToString());
            var stackLayoutcbImage = new StackLayout { Orientation = StackOrientation.Horizontal };
            stackLayoutcbImage.Children.Add(_image);
            var contentT = stackLayoutcbImage;
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnScreenTapped;
            contentT.GestureRecognizers.Add(tapGestureRecognizer);
            Content = contentT;
            // Starting from the default false, this fires ValueChanged, which replaces the
            // unchecked image set above, so a new box shows as checked.
            Checked = true;
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for Checked.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly BindableProperty CheckedProperty =
            BindableProperty.Create(
                nameof(Checked),
                typeof(bool),
                typeof(CheckBox),
                false,
                defaultBindingMode: BindingMode.TwoWay,
                validateValue: null,
                propertyChanged: ValueChanged);

        public bool Checked
        {
            get {
                try
                {
                    return (bool)GetValue(CheckedProperty);
                }
                catch(Exception)
                {
                    // If reading the value throws, the box reports itself as checked.
                    return true;
                }
            }
            set
            {
                try
                {
                    SetValue(CheckedProperty, value);
                }
                catch (Exception e)
                {
                    // A failing set is logged and not rethrown, so the previous value stays.
                    Evsavik.Helpers.LoggingManager.Error(e);
                }
            }
        }

        private static void ValueChanged(BindableObject bindable, object oldvalueIn, object newvalueIn)
        {
            // A null old or new value counts as false.
            bool oldvalue = ((bool?)oldvalueIn).GetValueOrDefault();
            bool newvalue = ((bool?)newvalueIn).GetValueOrDefault();
            if (!(bindable is CheckBox control))
            {
                return;
            }

            if (oldvalue == newvalue) { return; }

            if (newvalue)
            {
                control.Resources["ImageName"] = "Evsavik.Images.checked.png";
                control._image.Source = ImageSource.FromResource("Evsavik.Images.checked.png");
                control._image.Opacity = 1;
                // Checked already holds true at this point, so the equality guard above stops this
                // from running the swap again.
                control.Checked = true;
                return;
            }

            control.Resources["ImageName"] = "Evsavik.Images.unchecked.png";
            control._image.Source = ImageSource.FromResource("Evsavik.Images.unchecked.png");
            control.Checked = false;
        }

        void OnScreenTapped(object sender, EventArgs args)
        {
            // The direction comes from the resource entry, not from Checked, so the two must stay
            // matched.
            if (Resources["ImageName"].ToString() == "Evsavik.Images.unchecked.png")
            {
                Resources["ImageName"] = "Evsavik.Images.checked.png";
                _image.Source = ImageSource.FromResource("Evsavik.Images.checked.png");
                // Opacity is reset to 1 only on checking; unchecking leaves it unchanged.
                _image.Opacity = 1;
                Checked = true;
                return;
            }

            Resources["ImageName"] = "Evsavik.Images.unchecked.png";
            _image.Source = ImageSource.FromResource("Evsavik.Images.unchecked.png");
            Checked = false;
        }
    }
}
