/*
 * Keeps a nullable date beside the picker's Date and switches Format between the format given to
 * the constructor and PlaceHolder. OnPropertyChanged copies Date changes into NullableDate and
 * NullableDate changes back into Date, and UpdateDate then picks the format. The switch only
 * starts once a binding context has set _originalFormat.
 */
using Evsavik.Helpers;
using System;
using Xamarin.Forms;

namespace Evsavik.Controls.DatePickers
{
    /// <summary>
    /// Date picker that shows PlaceHolder while no date is chosen (NullableDate is null) and tells
    /// its page when a date is chosen (OnDateChosen) or cleared (OnDateCleared).
    /// </summary>
    public abstract class NullableDatePickerBase : DatePicker
    {
        /// <summary>
        /// The format to restore when a date is present. It stays null until the first non-null
        /// binding context, and while it is null UpdateDate leaves Format alone.
        /// </summary>
        public string _originalFormat;

        public static readonly BindableProperty NullableDateProperty =
        BindableProperty.Create(propertyName: "NullableDate", returnType: typeof(DateTime?), declaringType: typeof(NullableDatePickerBase),
            defaultValue: default(DateTime?), defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// This value is put into Format, so it is read as a custom date format string: letters
        /// that are format specifiers must be quoted to print as text.
        /// </summary>
        public static readonly BindableProperty PlaceHolderProperty =
        BindableProperty.Create(propertyName: "PlaceHolder", returnType: typeof(string), declaringType: typeof(NullableDatePickerBase),
            defaultValue: "Selec't' 'd'a't'e", defaultBindingMode: BindingMode.TwoWay);

        protected NullableDatePickerBase(string format)
        {
            try
            {
                Format = format;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public DateTime? NullableDate
        {
            get { return (DateTime?)GetValue(NullableDateProperty); }
            set { SetValue(NullableDateProperty, value); UpdateDate(); }
        }

        public string PlaceHolder
        {
            get { return (string)GetValue(PlaceHolderProperty); }
            set { SetValue(PlaceHolderProperty, value); }
        }

        /// <summary>
        /// Tells the page that a date was chosen (runs on the main thread).
        /// </summary>
        protected abstract void OnDateChosen();

        /// <summary>
        /// Tells the page that the date was cleared (runs on the main thread).
        /// </summary>
        protected abstract void OnDateCleared();

        public void AssignValue()
        {
            try
            {
                // Copying Date into NullableDate also switches Format back from PlaceHolder.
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
                // Only NullableDate is cleared; Date keeps its old value but stops being shown,
                // because Format becomes PlaceHolder.
                NullableDate = default(DateTime?);
                UpdateDate();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public void DateUpdatedHandler()
        {
            // Queued on the main thread, so this returns before the page is told; ClearDate does
            // the same with OnDateCleared.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    OnDateChosen();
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
                    OnDateCleared();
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
                if (BindingContext is not null)
                {
                    // Whatever Format holds now becomes the format to restore, which is why the
                    // placeholder switch waits for a binding context.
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

                // Confirming the date that is already set raises no Date change, so losing focus
                // while Date is on today's date also counts as a choice; the "d" strings compare
                // only the day. Example: Date is already today, the user confirms it and focus
                // leaves, so NullableDate becomes today.
                if (propertyName == DateProperty.PropertyName || (propertyName == IsFocusedProperty.PropertyName && !IsFocused && Date.ToString("d") == DateTime.Now.ToString("d")))
                {
                    AssignValue();
                }

                if (propertyName == NullableDateProperty.PropertyName)
                {
                    if (NullableDate.HasValue)
                    {
                        // This raises a Date change that runs AssignValue, which writes the same
                        // value back into NullableDate; an equal value raises no further change,
                        // so the round trip stops. A null NullableDate leaves Date untouched.
                        Date = NullableDate.Value;
                    }
                    UpdateDate();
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
                if (NullableDate.HasValue)
                {
                    if (_originalFormat is not null)
                    {
                        this.Format = _originalFormat;
                    }
                }
                else if (_originalFormat is not null)
                {
                    this.Format = PlaceHolder;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
