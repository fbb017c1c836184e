/*
 * Xamarin.Forms page that binds an EditTipViewModel built from a question and an optional care
 * plan question, and leaves the page from both its delete and edit handlers. Each method logs any
 * exception through LoggingManager instead of letting it escape.
 */
using System;
using Evsavik.Helpers;
using Evsavik.ViewModel.Audit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evsavik.Models;
namespace Evsavik.Views.Audit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditTipView : ContentPage
    {
        public EditTipView(QuestionModel questionsEntity, CarePlanQuestionModel careplanModel = null)
        {
            try
            {
                LoggingManager.Enter("EditTipView-Constructor");
                InitializeComponent();
                // Sets the back-button label shown on pages pushed on top of this one.
                NavigationPage.SetBackButtonTitle(this, "Back");
                // If an earlier step throws, this line is skipped and the page has no
                // EditTipViewModel.
                BindingContext = new EditTipViewModel(questionsEntity, careplanModel);
                LoggingManager.Exit("EditTipView-Constructor");
            }
            catch (Exception ae)
            {
                LoggingManager.Error(ae);
            }

        }

        protected async override void OnAppearing()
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
                LoggingManager.Enter("DeleteClicked");
                // Pops this page off the navigation stack; this handler changes no question data.
                await Navigation.PopAsync();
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
                // As in DeleteClicked, leaving the page is this handler's only effect.
                await Navigation.PopAsync();
                LoggingManager.Exit("EditClicked");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }

    }
}
