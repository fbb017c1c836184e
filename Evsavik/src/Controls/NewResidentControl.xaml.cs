/*
 * A dimmed overlay view that holds a date-of-birth picker, copies each picked date into the
 * attached question view model, and can reset the picker to empty. The view model property must be
 * assigned before a date is picked, and every handler catches its own exceptions and logs them
 * rather than passing them on.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    public partial class NewResidentControl : global::Xamarin.Forms.ContentView
    {
        private string _currentPage = nameof(NewResidentControl);

        public NewResidentControl()
		{
			// Must run before anything else here, because it creates the XAML-named picker that
			// the other methods read and write.
			this.InitializeComponent();
			// Black at 0.4 alpha dims whatever lies under the overlay.
			this.BackgroundColor = new Color(0, 0, 0, 0.4);
			this.HeightRequest = Evsavik.Helpers.ApplicationContext.ScreenHeight + 10;
		}

		public Evsavik.ViewModel.Audit.QuestionDetailWithSectionsViewModel questionDetailWithSectionViewModel { get; set; } 

		/// <summary>
		/// Date of birth 
		/// </summary>
		/// <param name="sender">it represent entirety  object </param>
		/// <param name="e">event details</param>
		private void DateOfBirthSelected(object sender, DateChangedEventArgs e)
		{
			try
			{
				Evsavik.Helpers.LoggingManager.Enter("DueDate_DateSelected", _currentPage);
				UpdateDueDate();
				Evsavik.Helpers.LoggingManager.Exit("DueDate_DateSelected", _currentPage);
			}
			catch (System.Exception ex)
			{
				Evsavik.Helpers.LoggingManager.Error(ex);
			}
		}

		/// <summary>
		/// Update dueDate
		/// </summary>
		public void UpdateDueDate()
		{
			try
			{
				Evsavik.Helpers.LoggingManager.Enter(nameof(UpdateDueDate), _currentPage);

				// The picker comes from the XAML.
				if (DateofBirth != null)
				{
					//This is used for date validations
					questionDetailWithSectionViewModel.DateOfBirth = DateofBirth.Date;
				}

				Evsavik.Helpers.LoggingManager.Exit(nameof(UpdateDueDate), _currentPage);
			}
			catch (System.Exception ex)
			{
				Evsavik.Helpers.LoggingManager.Error(ex);
			}
		}

		/// <summary>
		/// ClearDate
		/// </summary>
		public void ClearDate()
		{
			try
			{
				Evsavik.Helpers.LoggingManager.Enter(nameof(ClearDate), _currentPage);
				// Nulling the bound date comes before resetting the placeholder and calling the
				// picker's own clear routine.
				DateofBirth.NullableDate = null;
				DateofBirth.PlaceHolder = "Selec't' 'd'a't'e";
				DateofBirth.CleanDate();
				Evsavik.Helpers.LoggingManager.Exit(nameof(ClearDate), _currentPage);
			}
			catch (System.Exception ex)
			{
				Evsavik.Helpers.LoggingManager.Error(ex);
			}
		}
	}
}
