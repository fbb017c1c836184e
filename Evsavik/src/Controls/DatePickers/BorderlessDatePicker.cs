/*
 * Wraps the Xamarin.Forms date picker so a bound nullable date follows the picked Date, and passes
 * date updates and clears on to a CreateNewActionView on the main thread. A Date change, or losing
 * focus while today's date is shown, copies Date into NullableDate, and a non-null NullableDate is
 * written back into Date. The display format is captured once a binding context arrives and is
 * restored whenever a value is present. Every method catches its own exceptions and logs them
 * through LoggingManager instead of letting them reach the caller.
 */
using Evsavik.Helpers;
using System;
using Xamarin.Forms;

namespace Evsavik.Controls.DatePickers
{
    public class BorderlessDatePicker : DatePicker
    {
        /// <summary>
        /// Saved in OnBindingContextChanged and null until a non-null binding context is set; while
        /// it is null, UpdateDate does nothing.
        /// </summary>
        public string _originalFormat;
        /// <summary>
        /// Never assigned, so MiniDate defaults to default(DateTime).
        /// </summary>
        private static DateTime _dafault;

        public static readonly BindableProperty MiniDateProperty =
        BindableProperty.Create(propertyName: "MiniDate", returnType: typeof(DateTime), declaringType: typeof(DateDepartedControl),
            defaultValue: _dafault, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// OneWay by default: the bound source pushes a value in, while AssignValue and CleanDate
        /// set it from inside the control.
        /// </summary>
        public static readonly BindableProperty NullableDateProperty =
        BindableProperty.Create(propertyName: "NullableDate", returnType: typeof(DateTime?), declaringType: typeof(DateDepartedControl),
            defaultValue: default(DateTime?), defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty PlaceHolderProperty = Device.RuntimePlatform == "Android" ?
                                                                        BindableProperty.Create(propertyName: "PlaceHolder", returnType: typeof(string), declaringType: typeof(DateDepartedControl),
                                                                          defaultValue: "Selec't' Da't'e", defaultBindingMode: BindingMode.TwoWay)
                                                                        : BindableProperty.Create(propertyName: "PlaceHolder", returnType: typeof(string), declaringType: typeof(DateDepartedControl),
                                                                          defaultValue: "Selec't' Da't'e", defaultBindingMode: BindingMode.TwoWay);

        public BorderlessDatePicker()
        {
            try
            {
                // "d" is the culture's short date pattern, and OnBindingContextChanged later saves
                // it as the original format unless Format is changed first.
                Format = "d";
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Of the view references below, this class calls only CreateNewActionView; each one stays
        /// null until a caller assigns it.
        /// </summary>
        public Views.HomeVisit.CreateNewActionView CreateNewActionView { get; set; }

        public Views.Audit.RequiredActionView RequiredActionView { get; set; }

        public Views.IncidentBoard.IncidentDetailsView IncidentDetailsView { get; set; }

        public NewResidentControl NewResidentControl { get; set; }
        public NewEmployeeControl NewEmployeeControl { get; set; }

        public DateTime MiniDate
        {
            get { return (DateTime)GetValue(MiniDateProperty); }
            set { SetValue(MiniDateProperty, value); }
        }

        public DateTime? NullableDate
        {
            get { return (DateTime?)GetValue(NullableDateProperty); }
            // Setting a non-null value also restores the saved format straight away.
            set { SetValue(NullableDateProperty, value); UpdateDate(); }
        }
        public string PlaceHolder
        {
            get { return (string)GetValue(PlaceHolderProperty); }
            set { SetValue(PlaceHolderProperty, value); }

        }
        public void AssignValue()
        {
            try
            {
                // Writing NullableDate raises OnPropertyChanged for it, which writes the same
                // value back into Date.
                NullableDate = Date;
                UpdateDate();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public void CleanDate()
        {
            try
            {
                NullableDate = default(DateTime?);
                UpdateDate();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The work is queued on the main thread and runs after this call returns, so the try/catch
        /// has to sit inside the lambda rather than around the BeginInvokeOnMainThread call.
        /// </summary>
        public void DateUpdatedHandler()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    CreateNewActionView?.UpdateDueDate();
                }

                catch (Exception ex)
                {
                    LoggingManager.Error(ex);
                }
            });
        }

        public void ClearDate()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    CreateNewActionView?.ClearDate();
                }

                catch (Exception ex)
                {
                    LoggingManager.Error(ex);
                }
            });
        }

        protected override void OnBindingContextChanged()
        {
            try
            {
                base.OnBindingContextChanged();
                // The format is captured before UpdateDate runs, so the value UpdateDate restores
                // is the format in place when the context arrived.
                if (BindingContext is not null)
                {
                    _originalFormat = this.Format;
                    UpdateDate();
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            try
            {
                base.OnPropertyChanged(propertyName);

                // Any Date change syncs NullableDate. The focus branch covers a picker that closes
                // still showing today's date, where Date may not change at all. Example: the
                // picker opens on today, the user confirms it, IsFocused turns false, and both
                // sides format to the same short date, so AssignValue runs.
                if (propertyName == DateProperty.PropertyName || (propertyName == IsFocusedProperty.PropertyName && !IsFocused && Date.ToString("d") == DateTime.Now.ToString("d")))
                {
                    AssignValue();
                }

                if (propertyName == NullableDateProperty.PropertyName)
                {
                    if (NullableDate.HasValue)
                    {
                        Date = NullableDate.Value;
                        // The comparison is on formatted text, so only the parts that
                        // _originalFormat shows count; with "d", any time on today's date matches.
                        if (Date.ToString(_originalFormat) == DateTime.Now.ToString(_originalFormat))
                        {
                            UpdateDate();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void UpdateDate()
        {
            try
            {
                // This only restores the saved format; a null NullableDate leaves Format as it is.
                if (NullableDate.HasValue && (_originalFormat is not null))
                {
                    this.Format = _originalFormat;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
