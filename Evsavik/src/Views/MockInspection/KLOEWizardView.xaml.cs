/*
 * Code-behind for a wizard page where the user picks an audit section and then answers each tagged
 * question by tapping one of three images. The constructor builds a
 * MockInspectionSectionsViewModel from the given AuditV2 and binds it, and every handler below
 * works through that shared instance. Picking a section stores its name and Id on the view model
 * and loads its tags. Each answer handler first updates the tapped AuditTag's images, answer text,
 * warnings and status and refreshes the progress figure. It then starts a background task that
 * saves to the server when possible, always saves to the phone, and shows a toast.
 */
using Evsavik.Common;
using Evsavik.Controls;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.Local.KloeWizard;
using Evsavik.ViewModel.MockInspection;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.MockInspection
{
    ///<summary>
    /// A view to represent audit tag KLOE wizard
    ///</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KLOEWizardView : ContentPage
    {
        #region Private Members

        /// <summary>
        /// Created once in the constructor and used as the BindingContext; OnSectionSelected writes
        /// SectionId here and the answer handlers read it back when saving locally.
        /// </summary>
        private MockInspectionSectionsViewModel _mockInspectionSectionsViewModel;

        #endregion Private Members

        public KLOEWizardView(AuditV2 auditV2)
        {
            try
            {
                // Builds the XAML elements, including SectionsFrame and SectionsImage, which the
                // handlers below use by name.
                InitializeComponent();
                NavigationPage.SetBackButtonTitle(this, "Back");
                // Any exception in this block is logged and swallowed, so the page still opens;
                // the field then keeps its default of null.
                _mockInspectionSectionsViewModel = new MockInspectionSectionsViewModel(auditV2);
                BindingContext = _mockInspectionSectionsViewModel;              
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Invoked when user taps the sections header
        /// </summary>
        /// <param name="sender">Sender type</param>
        /// <param name="e">Event type</param>
        private void OpenSections(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(OpenSections));

                // Flips the frame's visibility: a visible frame is hidden and a hidden one is
                // shown.
                if (SectionsFrame.IsVisible)
                {
                    SectionsFrame.IsVisible = false;
                }
                else
                {
                    SectionsFrame.IsVisible = true;
                }

                // The arrow follows the new state: a down arrow when the list is open, the next
                // arrow when it is closed.
                SectionsImage.Source = SectionsFrame.IsVisible ? "newdownarrow.png" : "next.png";
                LoggingManager.Exit(nameof(OpenSections));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Method to invoke on select section in sections list
        /// </summary>
        /// <param name="sender">Sender type</param>
        /// <param name="e">Event type</param>
        private async void OnSectionSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // The pattern match skips a null selection or any item that is not an
                // AuditSectionModel.
                if (((ListView)sender).SelectedItem is AuditSectionModel section)
                {
                    // Collapses the list and records the section before loading, so later saves
                    // use this section's Id.
                    SectionsFrame.IsVisible = false;
                    _mockInspectionSectionsViewModel.SectionName = section.SectionName;
                    _mockInspectionSectionsViewModel.SectionId = section.Id;

                    /// show busy indicator
                    _mockInspectionSectionsViewModel.BusyCounter = 1;

                    // BusyCounter is reset here and again in finally, so the indicator goes away
                    // even when loading throws.
                    await _mockInspectionSectionsViewModel.LoadAuditTags(section.Id);
                    _mockInspectionSectionsViewModel.BusyCounter = 0;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            finally
            {
                /// hide busy indicator
                _mockInspectionSectionsViewModel.BusyCounter = 0;
            }
        }

        /// <summary>
        /// Event If any question selected, remove selection
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Onj args</param>
        private void OnTaggedQuestionselected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                // Errors from the cast or from clearing the selection are only logged.
                LoggingManager.Error(ex);
            }
        }
        
        #region KLOE Action Methods 

        private void OnThumbsUpClicked(object sender, EventArgs args)
        {
            // The tapped image's BindingContext is the row's AuditTag; any other context makes the
            // handler do nothing.
            var image = (Image)sender;
            var selectedTagQuestion = image.BindingContext as AuditTag;

            if (selectedTagQuestion != null)
            {
                // Only the thumbs-up image takes its answered look; the other two are reset, so at
                // most one option looks selected.
                selectedTagQuestion.ThumbsUp = "thumbsUp2.png";//Thumbs Up image
                selectedTagQuestion.ThumbsDown = "thumbsDown1.png";//Thumbs Down image
                selectedTagQuestion.NotApplicable = "notApplicableUnAnswered.png";//Not Applicable image

                // With an empty PossibleAnswers list the previous AnswerDescription stays;
                // otherwise it becomes the first answer with IsPositive true, or null if none is
                // flagged.
                if (selectedTagQuestion.PossibleAnswers.Count > 0)
                {
                    selectedTagQuestion.AnswerDescription = selectedTagQuestion.PossibleAnswers.FirstOrDefault(x=>x.IsPositive == true)?.AuditAnswer;
                }

                selectedTagQuestion.QuestionWarningVisibility = true;
                selectedTagQuestion.WarningVisibility = true;

                // The looked-up status has Id 3, the same value sent to the server and stored as
                // StatusId below; if no status has that Id, the old description and weight stay.
                var statusLoaded = AppConstants.AuditTagStatuses.FirstOrDefault(x => x.Id == 3);

                if (statusLoaded != null)
                {
                    selectedTagQuestion.StatusDescription = statusLoaded.StatusDescription;
                    selectedTagQuestion.StatusWeight = statusLoaded.Weight;
                }

                // Called after the tag's fields are changed, so the recalculated percentage
                // includes this answer.
                _mockInspectionSectionsViewModel.UpdatePercentageOfKloeWizard();

                // The handler does not wait for this task, so the changes above show at once while
                // saving runs in the background.
                Task.Factory.StartNew(async () =>
                {
                    // The server call is made only when a connection is reported and the selected
                    // audit's Id is not 0; otherwise only the local copy is written.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus() && ApplicationContext.SelectedAuditDetails.Id != 0)
                    {
                        await GenericAuditService.Instance.SaveTagQuestionInServer(selectedTagQuestion.Id, 3);
                    }

                    /// Save answers to phone.
                    selectedTagQuestion.StatusId = 3;
                    // StatusId is set just before this save, so the phone copy holds the new
                    // status even when the server call was skipped.
                    await KloeWizardLocalService.Instance.SaveAuditTagInLocal(ApplicationContext.SelectedAuditDetails, selectedTagQuestion, _mockInspectionSectionsViewModel.SectionId);
                    await Helper.ShowToasterNotification("Success", "Answer saved successfully");
                });
            }
        }

        /// <summary>
        /// Same steps as OnThumbsUpClicked, but it highlights thumbs-down, uses the first answer
        /// with IsPositive false, and uses status Id 4.
        /// </summary>
        private void OnThumbsDownClicked(object sender, EventArgs args)
        {
            var image = (Image)sender;
            var selectedTagQuestion = image.BindingContext as AuditTag;

            if (selectedTagQuestion != null)
            {
                selectedTagQuestion.ThumbsDown = "thumbsDown2.png";//Thumbs Down image
                selectedTagQuestion.ThumbsUp = "thumbsUp1.png";//Thumbs Up image
                selectedTagQuestion.NotApplicable = "notApplicableUnAnswered.png";//Not Applicable image
                 
                if (selectedTagQuestion.PossibleAnswers.Count > 0)
                {
                    // Null when no possible answer has IsPositive false.
                    selectedTagQuestion.AnswerDescription = selectedTagQuestion.PossibleAnswers.FirstOrDefault(x => x.IsPositive == false)?.AuditAnswer;
                }

                selectedTagQuestion.QuestionWarningVisibility = true;
                selectedTagQuestion.WarningVisibility = true;

                // Status Id 4 is also the value sent to the server and stored in StatusId below.
                var statusLoaded = AppConstants.AuditTagStatuses.FirstOrDefault(x => x.Id == 4);

                if (statusLoaded != null)
                {
                    selectedTagQuestion.StatusDescription = statusLoaded.StatusDescription;
                    selectedTagQuestion.StatusWeight = statusLoaded.Weight;
                }

                _mockInspectionSectionsViewModel.UpdatePercentageOfKloeWizard();

                Task.Factory.StartNew(async () =>
                {
                    // Same rule as for thumbs-up: the server is called only when connected and the
                    // audit Id is not 0.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus() && ApplicationContext.SelectedAuditDetails.Id != 0)
                    {
                        await GenericAuditService.Instance.SaveTagQuestionInServer(selectedTagQuestion.Id, 4);
                    }

                    /// Save answers to phone.
                    selectedTagQuestion.StatusId = 4;
                    await KloeWizardLocalService.Instance.SaveAuditTagInLocal(ApplicationContext.SelectedAuditDetails, selectedTagQuestion, _mockInspectionSectionsViewModel.SectionId);
                    await Helper.ShowToasterNotification("Success", "Answer saved successfully");
                });
            }
        }

        /// <summary>
        /// Unlike the other two handlers, this one sets fixed "Not Applicable" text without reading
        /// PossibleAnswers, and it hides both warnings instead of showing them.
        /// </summary>
        private void OnNeutralClicked(object sender, EventArgs args)
        {
            var image = (Image)sender;
            var selectedTagQuestion = image.BindingContext as AuditTag;

            if (selectedTagQuestion != null)
            {
                selectedTagQuestion.NotApplicable = "notApplicableAnswered.png";//Not Applicable image
                selectedTagQuestion.ThumbsDown = "thumbsDown1.png";//Thumbs Down image
                selectedTagQuestion.ThumbsUp = "thumbsUp1.png";//Thumbs Up image
                selectedTagQuestion.AnswerDescription = "Not Applicable";

                selectedTagQuestion.QuestionWarningVisibility = false;
                selectedTagQuestion.WarningVisibility = false;

                // Status Id 2 matches the value saved to the server and to StatusId below; the old
                // description and weight stay if it is missing.
                var statusLoaded = AppConstants.AuditTagStatuses.FirstOrDefault(x => x.Id == 2);

                if (statusLoaded != null)
                {
                    selectedTagQuestion.StatusDescription = statusLoaded.StatusDescription;
                    selectedTagQuestion.StatusWeight = statusLoaded.Weight;
                }

                // Recomputed after the status weight is set, as in the other handlers.
                _mockInspectionSectionsViewModel.UpdatePercentageOfKloeWizard();

                Task.Factory.StartNew(async () =>
                {
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus() && ApplicationContext.SelectedAuditDetails.Id != 0)
                    {
                        await GenericAuditService.Instance.SaveTagQuestionInServer(selectedTagQuestion.Id, 2);
                    }

                    /// Save answers to phone.
                    selectedTagQuestion.StatusId = 2;
                    // The local save always runs, whatever the network state.
                    await KloeWizardLocalService.Instance.SaveAuditTagInLocal(ApplicationContext.SelectedAuditDetails, selectedTagQuestion, _mockInspectionSectionsViewModel.SectionId);
                    await Helper.ShowToasterNotification("Success", "Answer saved successfully");
                });
            }
        }
        #endregion KLOE Action Methods
    }
}
