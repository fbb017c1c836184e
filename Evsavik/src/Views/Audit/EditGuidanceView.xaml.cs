/*
 * Code-behind for a guidance page. The constructor binds an EditGuidanceViewModel built from the
 * question and the optional care-plan question, and DeleteClicked and EditClicked both only pop
 * this page with animation. Each method catches exceptions and passes them to
 * LoggingManager.Error.
 */
using System;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.Audit;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace Evsavik.Views.Audit
{
	public partial class EditGuidanceView : ContentPage
	{
		public EditGuidanceView(QuestionModel questionsEntity, CarePlanQuestionModel careplanModel = null)
		{
			try
			{
				LoggingManager.Enter("EditGuidanceView-Constructor");
				InitializeComponent();
				NavigationPage.SetBackButtonTitle(this, "Back");
				// careplanModel defaults to null and is passed on as it is.
				BindingContext = new EditGuidanceViewModel(questionsEntity,careplanModel);
				LoggingManager.Exit("EditGuidanceView-Constructor");
			}
			catch (Exception ex)
			{
				LoggingManager.Error(ex);
			}
		}



		protected override async void OnAppearing()
		{
			try
			{
				base.OnAppearing();
			}
			catch (Exception ex)
			{
				LoggingManager.Error(ex);
			}
		}


		private async void DeleteClicked(object sender, EventArgs e)
		{
			try
			{
				await Navigation.PopAsync(true);
			}
			catch (Exception ex)
			{
				LoggingManager.Error(ex);
			}
		}
        private async void EditClicked(object sender, EventArgs e)
        {
			try
			{
				await Navigation.PopAsync(true);

			}
			catch (Exception ex)
			{
				LoggingManager.Error(ex);
			}

		}
    }
}
