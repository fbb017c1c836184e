/*
 * A popup for choosing an audit time period with start and end date pickers. On construction it
 * binds to the shared audit view model held by ApplicationContext and copies that model's date
 * bounds and current period into both pickers. SetDatesToTimePeriod lets callers push new bounds
 * and dates later, on the UI thread. Save writes the picked dates back to the shared model before
 * invoking its save handler, and Cancel only invokes the model's cancel handler.
 */
using Evsavik.Helpers;
using Evsavik.ViewModel.GenericAudits;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditTimePeriodPopupControl : ContentView
    {
        /// <summary>
        /// Set only in the constructor, and only when the shared view model exists; otherwise it
        /// stays null and picker setup is skipped.
        /// </summary>
        GenericAuditViewModel _genericAuditViewModel;

        public EditTimePeriodPopupControl()
        {
            try
            {
                InitializeComponent();
                // Black at 40% opacity, which dims the content behind the popup.
                BackgroundColor = new Color(0, 0, 0, 0.4);
                // The popup is made 10 units taller than the stored screen height.
                HeightRequest = ApplicationContext.ScreenHeight + 10;
                // Any exception from reading or binding the shared model is passed to Error(), and
                // construction continues without a bound model.
                try
                {
                    if (ApplicationContext.GenericAuditViewModelViewModel != null)
                    {
                        BindingContext = ApplicationContext.GenericAuditViewModelViewModel;
                        _genericAuditViewModel = BindingContext as GenericAuditViewModel;
                    }
                }
                catch (Exception ex)
                {
                    ex.Error();
                }

                if (_genericAuditViewModel != null)
                {

                    // Bounds are applied before dates, so each date is set against the new range.
                    // A null value leaves that picker setting as it was.
                    if (_genericAuditViewModel.MinimumAuditDate != null)
                    {
                        startPeriodDatePicker.MinimumDate = Convert.ToDateTime(_genericAuditViewModel.MinimumAuditDate);
                        endPeriodDatePicker.MinimumDate = Convert.ToDateTime(_genericAuditViewModel.MinimumAuditDate);
                    }

                    if (_genericAuditViewModel.MaximumAuditDate != null)
                    {
                        startPeriodDatePicker.MaximumDate = Convert.ToDateTime(_genericAuditViewModel.MaximumAuditDate);
                        endPeriodDatePicker.MaximumDate = Convert.ToDateTime(_genericAuditViewModel.MaximumAuditDate);
                    }
                    if (_genericAuditViewModel.StartPeriod != null)
                    {
                        startPeriodDatePicker.Date = Convert.ToDateTime(_genericAuditViewModel.StartPeriod);
                    }

                    if (_genericAuditViewModel.EndPeriod != null)
                    {
                        endPeriodDatePicker.Date = Convert.ToDateTime(_genericAuditViewModel.EndPeriod);
                    }

                }

            }
            catch (Exception ex)
            {
                ex.Error();
            }

        }

        /// <summary>
        /// A null bound leaves that limit unchanged. A null date leaves the picker date unchanged
        /// and shows a fixed placeholder text. If either bound is null, both pickers are disabled.
        /// </summary>
        public void SetDatesToTimePeriod(DateTime? startDate, DateTime? endDate, DateTime? minimumDate, DateTime? maximumdate)
        {
            // The try only covers queueing the work; the lambda runs later on the main thread,
            // outside this handler.
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                 {
                     if (minimumDate != null)
                     {
                         startPeriodDatePicker.MinimumDate = Convert.ToDateTime(minimumDate);
                         endPeriodDatePicker.MinimumDate = Convert.ToDateTime(minimumDate);
                     }

                     if (maximumdate != null)
                     {
                         startPeriodDatePicker.MaximumDate = Convert.ToDateTime(maximumdate);
                         endPeriodDatePicker.MaximumDate = Convert.ToDateTime(maximumdate);
                     }
                     if (startDate != null)
                     {
                         startPeriodDatePicker.Date = Convert.ToDateTime(startDate);
                         // The placeholder shows the chosen date as two-digit day, two-digit month
                         // and four-digit year, joined by hyphens.
                         startPeriodDatePicker.PlaceHolder = Convert.ToDateTime(startDate).ToString("dd-MM-yyyy");
                     }
                     else
                     {
                         startPeriodDatePicker.PlaceHolder = "Selec't' s't'ar't' perio'd'";
                     }

                     if (endDate != null)
                     {
                         endPeriodDatePicker.Date = Convert.ToDateTime(endDate);
                         endPeriodDatePicker.PlaceHolder = Convert.ToDateTime(endDate).ToString("dd-MM-yyyy");
                     }
                     else
                     {
                         endPeriodDatePicker.PlaceHolder = "Selec't' en'd' perio'd'";
                     }

                     // One missing bound disables both pickers, not just one of them.
                     if (maximumdate == null || minimumDate == null)
                     {
                         startPeriodDatePicker.IsEnabled = false;
                         endPeriodDatePicker.IsEnabled = false;
                     }
                 });
            }
            catch (Exception ex)
            {
                ex.Error();
            }
        }

        /// <summary>
        /// The shared model's period must be set before SaveTimePeriodCommandHandler runs, so the
        /// handler sees the newly picked dates. If the shared model is null, the resulting
        /// exception is passed to Error().
        /// </summary>
        void OnSaveTimePeriodClicked(object sender, EventArgs e)
        {
            try
            {
                var startDate = startPeriodDatePicker.Date;
                var endDate = endPeriodDatePicker.Date;
                ApplicationContext.GenericAuditViewModelViewModel.StartPeriod = startDate;
                ApplicationContext.GenericAuditViewModelViewModel.EndPeriod = endDate;
                ApplicationContext.GenericAuditViewModelViewModel.SaveTimePeriodCommandHandler();
            }
            catch (Exception ex)
            {
                ex.Error();
            }
        }

        /// <summary>
        /// Leaves the picker values and the model's StartPeriod and EndPeriod unchanged.
        /// </summary>
        void OnCancelTimePeriodClicked(object sender, EventArgs e)
        {
            try
            {
                ApplicationContext.GenericAuditViewModelViewModel.CancelTimePeriodCommandHandler();
            }
            catch (Exception ex)
            {
                ex.Error();
            }

        }
    }
}
