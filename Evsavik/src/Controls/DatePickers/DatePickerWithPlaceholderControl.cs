/*
 * Date picker with a nullable bound date that shows its PlaceHolder text while no date is set, by
 * putting that text into Format, and restores the captured format once a date exists. A Date
 * change, or losing focus on today's date, copies Date into NullableDate, and a non-null
 * NullableDate is copied back into Date. ClearDate and DateUpdatedHandler use a style id of "1" or
 * "2" to reach the from/start or to/end handlers of an attached ActionsView on the main thread.
 */
using Evsavik.Helpers;
using System;
using Xamarin.Forms;

namespace Evsavik.Controls.DatePickers
{
    public class DatePickerWithPlaceholderControl : DatePicker
    {
        public string _originalFormat;
        private static DateTime _dafault;

        public static readonly BindableProperty MiniDateProperty =
        BindableProperty.Create(propertyName: "MiniDate", returnType: typeof(DateTime), declaringType: typeof(DateDepartedControl),
            defaultValue: _dafault, defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty NullableDateProperty =
        BindableProperty.Create(propertyName: "NullableDate", returnType: typeof(DateTime?), declaringType: typeof(DateDepartedControl),
            defaultValue: default(DateTime?), defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Android and the other platforms get different default placeholders. The quoted
        /// characters are literal text in a .NET date format string, which matters because
        /// UpdateDate uses this value as Format.
        /// </summary>
        public static readonly BindableProperty PlaceHolderProperty = Device.RuntimePlatform == "Android" ?
                                                                        BindableProperty.Create(propertyName: "PlaceHolder", returnType: typeof(string), declaringType: typeof(DateDepartedControl),
                                                                          defaultValue: "Selec't' 'd'a't'e", defaultBindingMode: BindingMode.TwoWay)
                                                                        : BindableProperty.Create(propertyName: "PlaceHolder", returnType: typeof(string), declaringType: typeof(DateDepartedControl),
                                                                          defaultValue: "Selec't' Da't'e", defaultBindingMode: BindingMode.TwoWay);

        public DatePickerWithPlaceholderControl()
        {
            // Short date pattern; OnBindingContextChanged saves it as the format to restore later.
            Format = "d";
        }

        public Views.HomeVisit.ActionsView ActionsView { get; set; }

        public DateTime MiniDate
        {
            get { return (DateTime)GetValue(MiniDateProperty); }
            set { SetValue(MiniDateProperty, value); }
        }

        public DateTime? NullableDate
        {
            get { return (DateTime?)GetValue(NullableDateProperty); }
            // Setting the value switches Format at once, either to the placeholder or to the saved
            // format.
            set { SetValue(NullableDateProperty, value); UpdateDate(); }
        }
        public string PlaceHolder
        {
            get { return (string)GetValue(PlaceHolderProperty); }
            set { SetValue(PlaceHolderProperty, value); }

        }
        public void AssignValue()
        {
            NullableDate = Date;
            UpdateDate();
        }

        public void CleanDate()
        {
            // Clearing makes UpdateDate put the placeholder into Format, while Date itself keeps
            // its last value.
            NullableDate = default(DateTime?);
            UpdateDate();
        }

        public void ClearDate(string styleId)
        {
            // A style id other than "1" or "2" does nothing, both here and in DateUpdatedHandler.
            if (styleId == "1")
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ActionsView?.ClearFromDate();
                });
            }
            else if (styleId == "2")
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ActionsView?.ClearToDate();
                });
            }
        }

        public void DateUpdatedHandler(string styleId)
        {
            if (styleId == "1")
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ActionsView?.UpdateDateStarted();
                });
            }
            else if (styleId == "2")
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ActionsView?.UpdateDateEnded();
                });
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is not null)
            {
                // Captured before UpdateDate, which may overwrite Format with the placeholder;
                // capturing it afterwards would save the placeholder as the original format.
                _originalFormat = this.Format;
                UpdateDate();
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Example: the picker shows today and the user confirms without changing it, so no
            // Date change arrives. Losing focus while Date formats equal to now still calls
            // AssignValue, which sets NullableDate and brings back the date format.
            if (propertyName == DateProperty.PropertyName || (propertyName == IsFocusedProperty.PropertyName && !IsFocused && Date.ToString("d") == DateTime.Now.ToString("d")))
            {
                AssignValue();
            }

            if (propertyName == NullableDateProperty.PropertyName)
            {
                if (NullableDate.HasValue)
                {
                    Date = NullableDate.Value;
                    if (Date.ToString(_originalFormat) == DateTime.Now.ToString(_originalFormat))
                    {
                        UpdateDate();
                    }
                }
            }
        }

        private void UpdateDate()
        {
            if (NullableDate.HasValue)
            {
                if (_originalFormat is not null)
                {
                    this.Format = _originalFormat;
                }
            }
            else
            {
                // Example: after CleanDate, Format becomes the PlaceHolder text, so the picker
                // renders that text instead of a date until a value is assigned.
                this.Format = PlaceHolder;
            }
        }
    }
}
