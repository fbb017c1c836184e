/*
 * Code-behind for an audit page that shows a question list with sections, a details pop-over, a
 * sub-questions pop-over, an actions list and a report viewer, all bound to one
 * QuestionDetailWithSectionsViewModel built in the constructor. The constructor creates that view
 * model from the audit instance, home id and resident-button flag, sets it as the page's binding
 * context, then hands it to the named child controls so they all read and change the same state.
 * Button handlers read the GenericQuestionModel bound to the tapped button. They then push a
 * RequiredActionView, delete an action or comment on the server and in the local database, or open
 * the comment editor. The long-running handlers set BusyCounter to 1 while working and back to 0
 * on both the normal and the exception path. The actions list is refreshed through the view
 * model's ActionsCommandHandler, which is also passed to RequiredActionView.
 */
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.ViewModel.Audit;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Evsavik.Views.Audit
{
    public partial class QuestionDetailsWithSectionsView : ContentPage
    {

        /// <summary>
        /// The one view model shared by the page and its child controls; readonly and assigned only
        /// in the constructor, then handed to DetailsPopOverControl, SubQuestionsPopOverControl and
        /// AuditQuestionsView by SetBindingContext.
        /// </summary>
        private readonly QuestionDetailWithSectionsViewModel _questionDetailWithSectionsViewModel;

        /// <summary>
        /// To save AuditInstance
        /// </summary>
        private AuditInstanceModel _auditInstance;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="title"></param>
        /// <param name="auditInstance"></param>
        /// <param name="genericAuditsModel"></param>
        /// <param name="homeId"></param>
        /// <param name="residentButtonVisibility"></param>
        public QuestionDetailsWithSectionsView(string title, AuditInstanceModel auditInstance, GenericAuditsModel genericAuditsModel, int homeId, bool residentButtonVisibility)
        {
            // The whole constructor body is wrapped so that a failure in any step is logged
            // instead of thrown; the steps that ran before the failure stay in effect and the
            // later ones are skipped.
            try
            {
                LoggingManager.Enter("QuestionDetailsWithSectionsView-Constructor", nameof(QuestionDetailsWithSectionsView));
                NavigationPage.SetBackButtonTitle(this, "Back");
                // InitializeComponent must run before any named XAML element such as
                // ActionsListView or DetailsPopOverControl is touched, because those fields are
                // assigned by it.
                InitializeComponent();
                _auditInstance = auditInstance;
                // The page's Navigation is passed in so the view model can push or pop pages on
                // this page's stack.
                _questionDetailWithSectionsViewModel = new QuestionDetailWithSectionsViewModel(auditInstance, genericAuditsModel,homeId, residentButtonVisibility,Navigation);
                // The longer busy message is set only when the device is online and the audit
                // instance has a non-zero id; with id 0 or no network the view model keeps
                // whatever message it already had.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && this._auditInstance.AuditInstanceId != 0)
                {
                    _questionDetailWithSectionsViewModel.BusyIndicatorMessage = "This may take little bit of time. We are making sure that full audit is available on your phone so that audit can be continued with out internet.";
                }
                // The page is bound before SetBindingContext points the child controls at the same
                // instance, so a property change on the view model reaches every control.
                BindingContext = _questionDetailWithSectionsViewModel;
                SetBindingContext();
                // A null, empty or whitespace title leaves Title as the XAML set it.
                if (!string.IsNullOrWhiteSpace(title))
                {
                    Title = title;
                }
                // Clearing SelectedItem on each selection stops rows from staying highlighted and
                // lets the same row be chosen again; the clear raises ItemSelected once more with
                // null, and setting null again is no change, so it does not loop.
                ActionsListView.ItemSelected += (sender, args) =>
                {
                    ActionsListView.SelectedItem = null;
                };
                LoggingManager.Exit("QuestionDetailsWithSectionsView-Constructor", nameof(QuestionDetailsWithSectionsView));

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        protected override async void OnAppearing()
        {
            // Only logs and calls the base handler; nothing is loaded or refreshed when the page
            // reappears.
            LoggingManager.Enter("MyTasksQuestionsView-OnAppearing", null);
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            try
            {
                LoggingManager.Enter("QuestionDetailsWithSectionsView-OnDisappearing", nameof(QuestionDetailsWithSectionsView));
                base.OnDisappearing();
                // The details pop-over is hidden on leaving, so it is closed when the user comes
                // back to this page, for example from a pushed RequiredActionView; the
                // sub-questions pop-over is not touched here.
                DetailsPopOverControl.IsVisible = false;
                LoggingManager.Exit("QuestionDetailsWithSectionsView-OnDisappearing", nameof(QuestionDetailsWithSectionsView));

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private void OnGridClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Exit("OnGridClicked", nameof(QuestionDetailsWithSectionsView));
                // Tapping the background grid dismisses the details pop-over, the same state
                // OnDisappearing leaves.
                DetailsPopOverControl.IsVisible = false;
                LoggingManager.Exit("OnGridClicked", nameof(QuestionDetailsWithSectionsView));

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Method to set bindings
        /// </summary>
        private void SetBindingContext()
        {
            try
            {
                LoggingManager.Enter("SetBindingContext", nameof(QuestionDetailsWithSectionsView));
                // Each pop-over gets the view model twice: as BindingContext for its XAML bindings
                // and through its own QuestionDetailWithSectionsViewModel property for its
                // code-behind.
                this.DetailsPopOverControl.BindingContext = _questionDetailWithSectionsViewModel;
                this.DetailsPopOverControl.QuestionDetailWithSectionsViewModel = _questionDetailWithSectionsViewModel;
                this.SubQuestionsPopOverControl.BindingContext = _questionDetailWithSectionsViewModel;
                this.SubQuestionsPopOverControl.QuestionDetailWithSectionsViewModel = this._questionDetailWithSectionsViewModel;
                this.AuditQuestionsView.BindingContext = _questionDetailWithSectionsViewModel;
                // The link also runs the other way: the view model keeps a reference to the
                // AuditQuestionsView control, so this must run after both the view model and
                // InitializeComponent exist.
                _questionDetailWithSectionsViewModel.AuditQuestionsControlView = this.AuditQuestionsView;
                LoggingManager.Exit("SetBindingContext", nameof(QuestionDetailsWithSectionsView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }                  
        }

        private async void RequiredAction_Clicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("RequiredAction_Clicked", nameof(QuestionDetailsWithSectionsView));
                // Busy is set before navigation and cleared in both paths, so the indicator never
                // stays on after an exception.
                _questionDetailWithSectionsViewModel.BusyCounter = 1;
                LoggingManager.Debug("Getting selected data.");
                // If the button is not bound to a GenericQuestionModel, nothing is pushed and only
                // the busy state is cleared.
                if (((Button)sender).BindingContext is GenericQuestionModel selectedItem)
                {

                    LoggingManager.Debug("Removing selected action from Actions.");
                    // The question's custom id is stored in ApplicationContext before the push so
                    // other code can read which question is being worked on.
                    ApplicationContext.selectedQuestionId = selectedItem.QuestionInstanceCustomId;
                    LoggingManager.Debug("Adding selected action from Actions.");
                    // Opens RequiredActionView with no suggested-action model (the last argument
                    // is null), unlike the three suggested-action handlers below;
                    // ActionsCommandHandler is passed so the actions list can be reloaded from
                    // there.
                    await Navigation.PushAsync(new RequiredActionView(selectedItem, this._questionDetailWithSectionsViewModel.ActionsCommandHandler, false, false, null));
                    // PushAsync completes once the new page is shown, not when it is closed, so
                    // this flag is reset right after the push.
                    ApplicationContext.IsFromActionRequiredView = false;
                }
                _questionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Exit("RequiredAction_Clicked", nameof(QuestionDetailsWithSectionsView));
            }
            catch (Exception ex)
            {
                _questionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        private async void DeleteAction_Clicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("DeleteAction_Clicked", nameof(QuestionDetailsWithSectionsView));
                _questionDetailWithSectionsViewModel.BusyCounter = 1;
                // The online check comes first; the early return clears the busy state itself
                // because the normal clear at the end is skipped.
                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helper.InformUser("You can not delete the action or comment without internet");
                    _questionDetailWithSectionsViewModel.BusyCounter = 0;
                    return;
                }
                // Answering no skips both the deletion and the list refresh.
                bool response = await Helper.AskUserYesOrNo("", "Do you want to delete the action?");
                if (response)
                {
                    var selectedItem = ((Button)sender).BindingContext as GenericQuestionModel;
                    LoggingManager.Debug("Getting selected values.");
                    if (selectedItem != null)
                    {
                        // Two cases: a question showing action-required details has its action
                        // deleted on the server and locally; one showing action-not-required
                        // details has its comment removed by the view model's DeleteComment. With
                        // neither flag set nothing is deleted, but the list is still refreshed.
                        if (selectedItem.ActionRequiredDetailsVisibility)
                        {
                            var selectedAnswerDto = new SelectedAnswerDto
                            {
                                AuditInstanceId = selectedItem.AuditInstanceId,
                                QuestionInstanceId = selectedItem.QuestionInstanceId
                            };
                            // The server delete runs before any local change; if it throws, the
                            // catch runs and the local rows stay as they were.
                            await GenericAuditService.Instance.DeleteAction(selectedAnswerDto);
                            // The local action row is matched by ActionId; if none is found the
                            // delete is skipped.
                            var genericAuditActionTable = await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x => x.ActionId == selectedItem.ActionId).FirstOrDefaultAsync();
                            if (genericAuditActionTable != null)
                            {
                                await LocalDatabaseService.Instance.DeleteAsync(genericAuditActionTable);
                            }
                            // The question's selected-answer row, found by QuestionInstanceGuid,
                            // is kept but unlinked from the action: ActionCreated false, Comment
                            // and ActionId null, and the question ids written back from the
                            // selected item.
                            var selectedAnswersListTableinfo = await LocalDatabaseService.Instance.GenericAuditSelectedAnswersListTable.Where(x => x.QuestionInstanceGuid == selectedItem.QuestionInstanceGuid).FirstOrDefaultAsync();
                            if (selectedAnswersListTableinfo != null)
                            {
                                selectedAnswersListTableinfo.ActionCreated = false;
                                selectedAnswersListTableinfo.QuestionInstanceGuid = selectedItem.QuestionInstanceGuid;
                                selectedAnswersListTableinfo.Comment = null;
                                selectedAnswersListTableinfo.ActionId = null;
                                selectedAnswersListTableinfo.QuestionInstanceId = Convert.ToInt32(selectedItem.QuestionInstanceId);
                                await LocalDatabaseService.Instance.UpdateAsync(selectedAnswersListTableinfo);
                            }
                        }
                        else if (selectedItem.ActionNotRequiredDetailsVisibility)
                        {
                            await this._questionDetailWithSectionsViewModel.DeleteComment(selectedItem);
                        }
                    }
                    // Reloads the actions list after any confirmed delete so the removed action or
                    // comment disappears from the page.
                    await this._questionDetailWithSectionsViewModel.ActionsCommandHandler();
                }
                _questionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Exit("DeleteAction_Clicked", nameof(QuestionDetailsWithSectionsView));
            }
            catch (Exception ex)
            {
                _questionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        private void ActionNotRequiredBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(System.Reflection.MethodBase.GetCurrentMethod()?.Name, nameof(QuestionDetailsWithSectionsView));
                // Shows the comment control and prefills it with the first selected answer's
                // Comment, or null when there are no selected answers. The question is stored on
                // the view model's _genericQuestionModel, so the comment control's later steps act
                // on this question.
                this._questionDetailWithSectionsViewModel.CommentControlVisibility = true;
                var selectedItem = ((Button)sender).BindingContext as GenericQuestionModel;
                if (selectedItem != null)
                {
                    this._questionDetailWithSectionsViewModel.ReasonofRejectingAction = selectedItem.SelectedAnswers.FirstOrDefault()?.Comment;
                    this._questionDetailWithSectionsViewModel._genericQuestionModel = selectedItem;
                }
                LoggingManager.Exit(System.Reflection.MethodBase.GetCurrentMethod()?.Name, nameof(QuestionDetailsWithSectionsView));

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private void ActionUpdateTtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(System.Reflection.MethodBase.GetCurrentMethod()?.Name, nameof(QuestionDetailsWithSectionsView));
                // Does the same steps as ActionNotRequiredBtn_Clicked: opens the comment control
                // prefilled with the first answer's comment and records the selected question.
                this._questionDetailWithSectionsViewModel.CommentControlVisibility = true;
                var selectedItem = ((Button)sender).BindingContext as GenericQuestionModel;
                if (selectedItem != null)
                {
                    this._questionDetailWithSectionsViewModel.ReasonofRejectingAction = selectedItem.SelectedAnswers.FirstOrDefault()?.Comment;
                    this._questionDetailWithSectionsViewModel._genericQuestionModel = selectedItem;
                }
                LoggingManager.Exit(System.Reflection.MethodBase.GetCurrentMethod()?.Name, nameof(QuestionDetailsWithSectionsView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private async void FilterOnlyActionsToggled(object sender, ToggledEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(FilterOnlyActionsToggled), nameof(QuestionDetailsWithSectionsView));
                _questionDetailWithSectionsViewModel.BusyCounter = 1;

                _questionDetailWithSectionsViewModel.OnlyActionsReportToggle = _questionDetailWithSectionsViewModel.OnlyActionsReportToggle;
                // A new GUID per toggle gives every download a distinct file name, so a new report
                // does not reuse an earlier file for the same audit.
                var uniqueString = Guid.NewGuid().ToString();
                // The report is downloaded for this audit instance with the current only-actions
                // flag.
                await FileManager.DownloadAuditPdfDocumentsAsync(_auditInstance.AuditInstanceId, _questionDetailWithSectionsViewModel.OnlyActionsReportToggle, uniqueString);
                // The path is built from the same id, GUID and flag passed to the download; for id
                // 42 with the flag true it becomes "42-" plus the GUID plus "True.pdf", since a
                // bool formats as True or False.
                _questionDetailWithSectionsViewModel.AuditReportUri = FileManager.GetFilePathFromRoot(_auditInstance.AuditInstanceId + "-" + uniqueString + _questionDetailWithSectionsViewModel.OnlyActionsReportToggle + ".pdf");

                _questionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Exit(nameof(FilterOnlyActionsToggled), nameof(QuestionDetailsWithSectionsView));
            }
            catch (Exception ex)
            {
                _questionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        private void Handle_Navigating(object sender, WebNavigatingEventArgs e)
        {
            try
            {
                LoggingManager.Enter(System.Reflection.MethodBase.GetCurrentMethod()?.Name, nameof(QuestionDetailsWithSectionsView));
                // Shows the activity indicator while the web view loads a page; Handle_Navigated
                // hides it again.
                this.activity.IsVisible = true;
                this.activity.IsRunning = true;
                LoggingManager.Exit(System.Reflection.MethodBase.GetCurrentMethod()?.Name, nameof(QuestionDetailsWithSectionsView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void Handle_Navigated(object sender, WebNavigatedEventArgs e)
        {
            try
            {
                LoggingManager.Enter(System.Reflection.MethodBase.GetCurrentMethod()?.Name, nameof(QuestionDetailsWithSectionsView));
                // Navigated is raised whether the load succeeded or failed, so the indicator is
                // hidden in both cases.
                this.activity.IsVisible = false;
                this.activity.IsRunning = false;
                LoggingManager.Exit(System.Reflection.MethodBase.GetCurrentMethod()?.Name, nameof(QuestionDetailsWithSectionsView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void OnSectionTapped(object sender, EventArgs e)
        {
            try
            {
                // Only opens the sections pop-up; nothing is logged here.
                _questionDetailWithSectionsViewModel.SectionsPopUpVisibility = true;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private async void OnUseThisActionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(OnUseThisActionClicked), null);
                // This handler and the two below build the same SuggestedActionRequiredModel from
                // the selected question and differ only in ActionRequiredTypeId (1, 2 or 3), which
                // RequiredActionView receives.
                _questionDetailWithSectionsViewModel.BusyCounter = 1;
                if (((Button)sender).BindingContext is GenericQuestionModel selectedItem)
                {
                    LoggingManager.Debug("Removing selected action from Actions.");
                    ApplicationContext.selectedQuestionId = selectedItem.QuestionInstanceCustomId;
                    LoggingManager.Debug("Adding selected action from Actions.");

                    SuggestedActionRequiredModel suggestedActionRequiredModel = new SuggestedActionRequiredModel()
                    {
                        ActionRequiredTypeId = 1,
                        AuditInstanceGuid = selectedItem.AuditInstanceGild,
                        AuditInstanceId = selectedItem.AuditInstanceId,
                        QuestionInstanceGuid = selectedItem.QuestionInstanceGuid,
                        QuestionInstanceId = Convert.ToInt32(selectedItem.Id),
                        SuggestedActionTitle = selectedItem.SuggestedActionTitle,
                        SuggestedActionDescription = selectedItem.SuggestedActoionDescription,
                    };
                    // The callback lets RequiredActionView reload this page's actions list.
                    await Navigation.PushAsync(new RequiredActionView(selectedItem, this._questionDetailWithSectionsViewModel.ActionsCommandHandler, false, false, suggestedActionRequiredModel));
                    // The flag is reset as soon as the push completes, the same as in
                    // RequiredAction_Clicked.
                    ApplicationContext.IsFromActionRequiredView = false;
                }
                LoggingManager.Exit(nameof(OnUseThisActionClicked), null);
                // Busy is cleared after the push has completed, or at once if the button had no
                // GenericQuestionModel.
                _questionDetailWithSectionsViewModel.BusyCounter = 0;
            }
            catch (Exception ex)
            {
                _questionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        private async void EditExistingActionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(EditExistingActionClicked), null);
                _questionDetailWithSectionsViewModel.BusyCounter = 1;
                if (((Button)sender).BindingContext is GenericQuestionModel selectedItem)
                {
                    LoggingManager.Debug("Removing selected action from Actions.");
                    ApplicationContext.selectedQuestionId = selectedItem.QuestionInstanceCustomId;
                    LoggingManager.Debug("Adding selected action from Actions.");

                    SuggestedActionRequiredModel suggestedActionRequiredModel = new SuggestedActionRequiredModel()
                    {
                        ActionRequiredTypeId = 2,
                        AuditInstanceGuid = selectedItem.AuditInstanceGild,
                        AuditInstanceId = selectedItem.AuditInstanceId,
                        QuestionInstanceGuid = selectedItem.QuestionInstanceGuid,
                        QuestionInstanceId = Convert.ToInt32(selectedItem.Id),
                        SuggestedActionTitle = selectedItem.SuggestedActionTitle,
                        SuggestedActionDescription = selectedItem.SuggestedActoionDescription,
                    };
                    // Pushes the same RequiredActionView as the other suggested-action handlers,
                    // with the same refresh callback.
                    await Navigation.PushAsync(new RequiredActionView(selectedItem, this._questionDetailWithSectionsViewModel.ActionsCommandHandler, false, false, suggestedActionRequiredModel));
                    ApplicationContext.IsFromActionRequiredView = false;
                }
                LoggingManager.Exit(nameof(EditExistingActionClicked), null);
                _questionDetailWithSectionsViewModel.BusyCounter = 0;
            }
            catch (Exception ex)
            {
                _questionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        private async void CreateOwnActionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(CreateOwnActionClicked), null);
                // The busy state is set before the model is built and cleared in both the normal
                // and the exception path.
                _questionDetailWithSectionsViewModel.BusyCounter = 1;
                if (((Button)sender).BindingContext is GenericQuestionModel selectedItem)
                {

                    LoggingManager.Debug("Removing selected action from Actions.");
                    ApplicationContext.selectedQuestionId = selectedItem.QuestionInstanceCustomId;
                    LoggingManager.Debug("Adding selected action from Actions.");
                    SuggestedActionRequiredModel suggestedActionRequiredModel = new SuggestedActionRequiredModel()
                    {
                        ActionRequiredTypeId = 3,
                        AuditInstanceGuid = selectedItem.AuditInstanceGild,
                        AuditInstanceId = selectedItem.AuditInstanceId,
                        QuestionInstanceGuid = selectedItem.QuestionInstanceGuid,
                        QuestionInstanceId = Convert.ToInt32(selectedItem.Id),
                        SuggestedActionTitle = selectedItem.SuggestedActionTitle,
                        SuggestedActionDescription = selectedItem.SuggestedActoionDescription,
                    };
                    await Navigation.PushAsync(new RequiredActionView(selectedItem, this._questionDetailWithSectionsViewModel.ActionsCommandHandler, false,false, suggestedActionRequiredModel));
                    // Reset right after the push completes, as in the other handlers that open
                    // RequiredActionView.
                    ApplicationContext.IsFromActionRequiredView = false;
                }
                LoggingManager.Exit(nameof(CreateOwnActionClicked), null);
                _questionDetailWithSectionsViewModel.BusyCounter = 0;
            }
            catch (Exception ex)
            {
                _questionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

    }
}
