/*
 * Renders BodyMapPicker by opening an AlertDialog with a NumberPicker wheel on tap, instead of the
 * default picker dialog. The chosen index goes back to the Forms element through
 * SetValueFromRenderer. The native text is then set to the matching item, and the element's
 * UpdateSelectedPersonInPicker is called to refresh its own state.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Specialized = System.Collections.Specialized;
using Evsavik.Droid.Renderer;
using Evsavik.Controls;
using Evsavik.Helpers;
using AlertDialog = Android.App.AlertDialog;

[assembly: ExportRenderer(typeof(BodyMapPicker), typeof(BodyMapPickerRendererAndroid))]
namespace Evsavik.Droid.Renderer
{
    public class BodyMapPickerRendererAndroid : PickerRenderer
    {
        /// <summary>
        /// Holds the open dialog; it is set to null again after Ok is pressed.
        /// </summary>
        AlertDialog _dialog;
        /// <summary>
        /// Typed copy of Element, needed to call UpdateSelectedPersonInPicker; it is null when the
        /// element is a plain Picker.
        /// </summary>
        BodyMapPicker element;
        IElementController ElementController => Element;

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null || e.NewElement != null)
            {
                Control.TextSize = Device.Idiom == TargetIdiom.Phone ? 11.50f : 13f;
            }

            // The handler is attached on every OnElementChanged call, not only the first.
            Control.Click += Control_Click;

            element = Element as BodyMapPicker;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            LoggingManager.Info(e.PropertyName);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a fresh wheel on each tap, so it always shows the current Items and
        /// SelectedIndex.
        /// </summary>
        void Control_Click(object sender, EventArgs e)
        {
            var model = Element;
            var picker = new NumberPicker(Context);

            // With no items, the wheel keeps its defaults and the dialog shows an empty picker.
            if (model.Items != null && model.Items.Any())
            {
                // Bounds map wheel positions to item indexes: three items give MinValue 0 and
                // MaxValue 2.
                picker.MaxValue = model.Items.Count - 1;
                picker.MinValue = 0;
                picker.SetDisplayedValues(model.Items.ToArray());
                picker.WrapSelectorWheel = false;
                picker.DescendantFocusability = DescendantFocusability.BlockDescendants;
                picker.Value = model.SelectedIndex;
            }

            var layout = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            layout.AddView(picker);

            // The element reports focus while the dialog is open; the Ok path clears it.
            ElementController.SetValueFromRenderer(VisualElement.IsFocusedProperty, true);

            var builder = new AlertDialog.Builder(Context);
            builder.SetView(layout);
            builder.SetTitle(model.Title ?? "");
            builder.SetNegativeButton("", (s, a) =>
            {
                return;
            });
            builder.SetPositiveButton("Ok", (s, a) =>
            {
                ElementController.SetValueFromRenderer(Picker.SelectedIndexProperty, picker.Value);

                if (Element != null)
                {
                    // Guards the indexer: with items Head, Arm and Leg and the wheel on 1, the
                    // text becomes Arm.
                    if (model.Items.Count > 0 && Element.SelectedIndex >= 0)
                    {
                        Control.Text = model.Items[Element.SelectedIndex];
                    }

                    ElementController.SetValueFromRenderer(VisualElement.IsFocusedProperty, false);

                    if (element != null)
                    {
                        element.UpdateSelectedPersonInPicker();
                    }
                }

                _dialog = null;
            });
            _dialog = builder.Create();
            _dialog.Show();
        }
    }
}
