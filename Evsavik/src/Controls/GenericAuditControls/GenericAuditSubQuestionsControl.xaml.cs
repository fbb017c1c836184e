/*
 * Builds a page of sub-questions from the shared generic audit view model. The constructor binds
 * the page to that view model. Each time the page appears, it rebuilds the list from the view
 * model's SubQuestions through AuditQuestionsView.CreateQuestionControl, then shows the
 * empty-state stack if nothing was added.
 */
using System;
using Evsavik.Helpers;
using Evsavik.Views.GenericAudits;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.GenericAuditControls
{
    /// <summary>
    /// Page pushed from a question's answer control: the sub-questions that the audit's view model
    /// loaded last (LoadSubQuestions), one answer control each.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericAuditSubQuestionsControl : ContentPage
    {
        public GenericAuditSubQuestionsControl()
        {
            try
            {
                LoggingManager.Enter(nameof(GenericAuditSubQuestionsControl) + "-Constructor", nameof(GenericAuditSubQuestionsControl));
                InitializeComponent();
                // Set once, in the constructor; if the shared view model is later replaced, this
                // page's bindings do not follow it.
                BindingContext = ApplicationContext.GenericAuditViewModelViewModel;
                LoggingManager.Exit(nameof(GenericAuditSubQuestionsControl) + "-Constructor", nameof(GenericAuditSubQuestionsControl));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Cleared first so that appearing again, such as after returning from a pushed
                // page, does not add the controls a second time.
                SubQuestionsStack.Children.Clear();
                var subQuestions = ApplicationContext.GenericAuditViewModelViewModel?.SubQuestions;
                if (subQuestions != null)
                {
                    foreach (var subQuestion in subQuestions)
                    {
                        // Shown on its own page, so every sub-question is visible here.
                        subQuestion.IsMainQuestionquestion = true;
                        // Each question gets this page's Navigation; a null result is skipped.
                        var control = AuditQuestionsView.CreateQuestionControl(subQuestion, Navigation);
                        if (control != null)
                        {
                            SubQuestionsStack.Children.Add(control);
                        }
                    }
                }
                // Also true when SubQuestions is null or empty, or when every control came back
                // null.
                NoSubQuestionsStack.IsVisible = SubQuestionsStack.Children.Count == 0;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
