/*
 * Shows a page for adding a tip to one question, with an AddTipViewModel built from that question
 * and an optional care plan entry as its binding context. Handlers log entry and exit and send
 * exceptions to the logger rather than throwing them.
 */
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.Audit;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Audit
{
    public partial class AddTipView : ContentPage
    {
        public AddTipView(QuestionModel questionsEntity, CarePlanQuestionModel careplanModel = null)
        {
            try
            {
                LoggingManager.Enter("AddTipView-Constructor", null);
                InitializeComponent();
                NavigationPage.SetBackButtonTitle(this, "Back");
                // When the caller omits careplanModel, the view model receives null.
                BindingContext = new AddTipViewModel(questionsEntity, careplanModel);
                LoggingManager.Exit("AddTipView-Constructor", null);
            }
            catch (Exception ex)
            {
                // If construction fails before this point, the page still exists but may have no
                // binding context.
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

        private async void MenuItem_OnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("MenuItem_OnClicked", null);
                // Returns to the previous page on the navigation stack, with animation.
                await this.Navigation.PopAsync(true);
                LoggingManager.Exit("MenuItem_OnClicked", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
