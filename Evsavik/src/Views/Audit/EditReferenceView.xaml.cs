/*
 * Code-behind for a reference page bound to an EditReferenceViewModel built from a question and an
 * optional care-plan question. Delete and Edit both just pop the page. The QuestionsList rows act
 * as a single-choice radio group: tapping a row's image or its layout marks that
 * ReferQuestionModel with checkradio.png and switches any other checked row to uncheckradio.png.
 * Each handler logs entry, exit and any caught exception through LoggingManager.
 */
using System;
using System.Linq;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.Audit;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace Evsavik.Views.Audit
{
    public partial class EditReferenceView : ContentPage
	{
		public EditReferenceView(QuestionModel questionsEntity, CarePlanQuestionModel careplanModel = null)
		{
			try
			{
				LoggingManager.Enter("EditReferenceView-Constructor");
				InitializeComponent();
				NavigationPage.SetBackButtonTitle(this, "Back");
				BindingContext = new EditReferenceViewModel(questionsEntity,careplanModel);
				LoggingManager.Exit("EditReferenceView-Constructor");
			}
			catch (Exception ex)
			{
				LoggingManager.Error(ex);
			}
		}

		protected override async  void OnAppearing()
		{
			try
			{
				LoggingManager.Enter("OnAppearing");
				base.OnAppearing();
				LoggingManager.Exit("OnAppearing");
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
				LoggingManager.Enter("DeleteClicked");
				await Navigation.PopAsync(true);
				LoggingManager.Exit("DeleteClicked");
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
				LoggingManager.Enter("EditClicked");
				await Navigation.PopAsync(true);
				LoggingManager.Exit("EditClicked");
			}
			catch (Exception ex)
			{
				LoggingManager.Error(ex);
			}

		}

		/// <summary>
		/// Clears the ListView selection after a tap so the row does not stay highlighted; the
		/// radio handlers do the checking instead.
		/// </summary>
		private void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			try
			{
				LoggingManager.Enter("OnItemTapped");
				((ListView)sender).SelectedItem = null;
				LoggingManager.Exit("OnItemTapped");
			}
			catch (Exception ex)
			{
				LoggingManager.Error(ex);
			}
		}

		private void OnQuestionRadioSelected(object sender, EventArgs e)
		{
			try
			{
				LoggingManager.Enter("OnQuestionRadioSelected");
				// A tap on an image whose binding context is not a ReferQuestionModel changes
				// nothing.
				if (((Image)sender).BindingContext is ReferQuestionModel selectedQuestion)
				{
					selectedQuestion.CheckOrUncheckImage = "checkradio.png";

					// Rows are matched by QuestionNumber, so a row sharing the tapped row's number
					// is left as it is. Example: rows 1, 2 and 3 with 1 checked; tapping 3 checks
					// 3 and unchecks 1. A row with a null CheckOrUncheckImage throws, which is
					// logged and stops the loop partway.
					foreach (var item in QuestionsList.ItemsSource.Cast<ReferQuestionModel>().ToList())
					{
						if (selectedQuestion.QuestionNumber != item.QuestionNumber
						    && item.CheckOrUncheckImage.Equals("checkradio.png"))
						{
							item.CheckOrUncheckImage = "uncheckradio.png";
						}
					}

				}

				LoggingManager.Exit("OnQuestionRadioSelected");
			}
			catch (Exception ex)
			{
				LoggingManager.Error(ex);
			}
		}

		/// <summary>
		/// Same single-choice update as OnQuestionRadioSelected, triggered from the row's
		/// StackLayout instead of its image.
		/// </summary>
		private void OnQuestionSelected(object sender, EventArgs e)
		{
			try
			{
				LoggingManager.Enter("OnQuestionSelected");
				if (((StackLayout)sender).BindingContext is ReferQuestionModel selectedQuestion)
				{
					selectedQuestion.CheckOrUncheckImage = "checkradio.png";

					foreach (var item in QuestionsList.ItemsSource.Cast<ReferQuestionModel>().ToList())
					{
						if (selectedQuestion.QuestionNumber != item.QuestionNumber
						    && item.CheckOrUncheckImage.Equals("checkradio.png"))
						{
							item.CheckOrUncheckImage = "uncheckradio.png";
						}
					}

				}

				LoggingManager.Exit("OnQuestionSelected");
			}
			catch (Exception ex)
			{
				LoggingManager.Error(ex);
			}
		}
	}
}
