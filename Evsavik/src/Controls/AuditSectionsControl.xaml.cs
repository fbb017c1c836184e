/*
 * Presents a dimmed popup of audit sections; tapping one loads that section's questions into the
 * shared ApplicationContext view model, scrolls the questions view to its first question, then
 * hides the popup and clears the selection so the row can be tapped again.
 */
using Evsavik.Helpers;
using Evsavik.Models.Audit;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditSectionsControl : ContentView
    {
        public AuditSectionsControl()
        {
            InitializeComponent();
            this.BackgroundColor = new Color(0.0, 0.0, 0.0, 0.4);
            // Made slightly taller than the screen so the dimmed backdrop covers it.
            this.HeightRequest = ApplicationContext.ScreenHeight + 10;
        }

        async void OnSectionSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                ApplicationContext.QuestionDetailWithSectionsViewModel.BusyCounter = 1;
                var selectedSection = ((ListView)sender).SelectedItem as GenericAuditSectionModel;
                // Clearing the selection below raises this event again with a null item; that pass
                // only resets busy state and hides the popup.
                if (selectedSection != null)
                {
                    // Reloading is skipped only when both Name and Description equal the current
                    // section.
                    if (ApplicationContext.QuestionDetailWithSectionsViewModel.SelectedSection != selectedSection.Name
                        || ApplicationContext.QuestionDetailWithSectionsViewModel.SelectedSection != selectedSection.Description)
                    {
                        ApplicationContext.QuestionDetailWithSectionsViewModel.SelectedSection = selectedSection.Description;
                        await ApplicationContext.QuestionDetailWithSectionsViewModel.LoadAllSectionQuestions(selectedSection.Id);
                        ApplicationContext.QuestionDetailWithSectionsViewModel.AuditQuestionsControlView.ScrollToFirstQuestionInSection();
                    }
                }
                ApplicationContext.QuestionDetailWithSectionsViewModel.BusyCounter = 0;
                ApplicationContext.QuestionDetailWithSectionsViewModel.SectionsPopUpVisibility = false;
                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                // On failure the popup stays open and the selection is kept; only busy state is
                // reset.
                ApplicationContext.QuestionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
    }
}
