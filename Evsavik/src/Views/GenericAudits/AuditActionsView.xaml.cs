/*
 * Backs a page that lists audit questions with their actions. Each row button reads its
 * GenericQuestionModel from the sender's BindingContext and then either passes it to the shared
 * GenericAuditViewModel or opens another page through the injected INavigation. The four
 * create-style handlers build the same SuggestedActionRequiredModel, which differs only in
 * ActionRequiredTypeId, and check the CreateNewAction feature before pushing RequiredActionView.
 * Discarding removes an action or comment on the server and in the local database, rewrites the
 * audit JSON stored locally, and reloads the list. State is shared through ApplicationContext, and
 * BusyCounter is raised around the awaited permission checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.GenericAudit;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.GenericAudits;
using Evsavik.Views.Audit;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.GenericAudits
{
    public partial class AuditActionsView
    {
        /// <summary>
        /// The shared view model, captured once in the constructor. The handlers reach it both
        /// through this field and through ApplicationContext.GenericAuditViewModelViewModel
        /// directly. Both point to the same object unless the shared property is reassigned after
        /// this page is built.
        /// </summary>
        private readonly GenericAuditViewModel _genericAuditViewModel;
        /// <summary>
        /// The navigation stack supplied by the creator of this page. Every page this view opens is
        /// pushed here rather than onto the page's own Navigation property.
        /// </summary>
        INavigation _navigation;

        /// <summary>
        /// Expects ApplicationContext.GenericAuditViewModelViewModel to be set before construction.
        /// The page binds to that shared instance instead of creating its own, so state that other
        /// code puts on it shows here.
        /// </summary>
        public AuditActionsView(INavigation navigation)
        {
            InitializeComponent();
            _navigation = navigation;
            _genericAuditViewModel = ApplicationContext.GenericAuditViewModelViewModel;
            // Page-level bindings resolve against the shared view model. Each list row carries its
            // own GenericQuestionModel as BindingContext, which the handlers below read back from
            // the tapped control.
            BindingContext = _genericAuditViewModel;
        }

        /// <summary>
        /// Opens RequiredActionView for the tapped row with a suggested-action model prefilled from
        /// it, but only if the user has the CreateNewAction feature. It passes ActionRequiredTypeId
        /// 3, the same value CreateOwnActionClicked uses, so the two handlers currently open
        /// identical pages.
        /// </summary>
        async void RequiredAction_Clicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(RequiredAction_Clicked), nameof(QuestionDetailsWithSectionsView));
                LoggingManager.Debug("Getting selected data.");

                // The sender is the row's Button. If the row's context is not a
                // GenericQuestionModel, the as-cast yields null and only the exit log and the
                // BusyCounter reset run.
                var selectedItem = (sender as Button).BindingContext as GenericQuestionModel;

                if (selectedItem != null)
                {
                    // The row's create button is disabled while the permission check and
                    // navigation are awaited, so repeated taps cannot start a second flow for the
                    // same row. It is turned back on after PushAsync returns or after the denial
                    // message.
                    selectedItem.CreateActionButtonEnable = false;
                    LoggingManager.Debug("Removing selected action from Actions.");
                    // Written to shared application state before any await, so it already names
                    // this row's question by the time the pushed page starts.
                    ApplicationContext.selectedQuestionId = selectedItem.QuestionInstanceCustomId;

                    LoggingManager.Debug("Adding selected action from Actions.");

                    // Raises the busy indicator for the permission lookup only. The indicator is
                    // cleared straight after the lookup, before any page is pushed or message is
                    // shown.
                    ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 1;

                    // Every field except ActionRequiredTypeId is copied from the row. Id goes
                    // through Convert.ToInt32; if that conversion throws, the catch logs the error
                    // and resets BusyCounter to 0.
                    var suggestedActionRequiredModel = new SuggestedActionRequiredModel()
                    {
                        ActionRequiredTypeId = 3,
                        AuditInstanceGuid = selectedItem.AuditInstanceGild,
                        AuditInstanceId = selectedItem.AuditInstanceId,
                        QuestionInstanceGuid = selectedItem.QuestionInstanceGuid,
                        QuestionInstanceId = Convert.ToInt32(selectedItem.Id),
                        SuggestedActionTitle = selectedItem.SuggestedActionTitle,
                        SuggestedActionDescription = selectedItem.SuggestedActoionDescription,
                        PriorityFk = selectedItem.PriorityFK,
                        PriorityDesc = selectedItem.PriorityDesc,
                        CategoryFk = selectedItem.CategoryFk
                    };

                    // The feature name must match the key PermissionsService checks. A false
                    // result keeps the user on this page and shows the denial message instead.
                    var result = await PermissionsService.Instance.IsUserAccessableToTheFeature("CreateNewAction");

                    ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;

                    if (result)
                    {
                        // LoadAuditActionsData is passed as a method group, giving the pushed page
                        // a way to reload this list. The two false flags and the prefilled model
                        // are passed through unchanged.
                        await _navigation.PushAsync(new Evsavik.Views.Audit.RequiredActionView(selectedItem,
                            ApplicationContext.GenericAuditViewModelViewModel.LoadAuditActionsData, false, false,
                            suggestedActionRequiredModel));
                    }
                    else
                    {
                        await Helper.InformUser("You do not have permissions to create new action");
                    }

                    // PushAsync completes once the page is on the stack, not when it is closed, so
                    // the button is enabled again while RequiredActionView is still showing.
                    selectedItem.CreateActionButtonEnable = true;
                    // Reset after every create flow, whether or not the user had permission and
                    // the page was opened.
                    ApplicationContext.IsFromActionRequiredView = false;
                }

                LoggingManager.Exit(nameof(RequiredAction_Clicked), nameof(QuestionDetailsWithSectionsView));

                // Reset on each path out of the handler, including the null-row case and the catch
                // below, so this handler does not leave the busy indicator on.
                _genericAuditViewModel.BusyCounter = 0;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                _genericAuditViewModel.BusyCounter = 0;
            }
        }

        /// <summary>
        /// Synchronous handler that only resolves the tapped row and hands it to the view model's
        /// ActionNotRequiredBtnHandler. Exceptions thrown synchronously by that call are logged
        /// here.
        /// </summary>
        private void ActionNotRequiredBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(ActionNotRequiredBtn_Clicked), nameof(QuestionDetailsWithSectionsView));

                var selectedItem = (sender as Button).BindingContext as GenericQuestionModel;

                if (selectedItem != null)
                {
                    ApplicationContext.GenericAuditViewModelViewModel.ActionNotRequiredBtnHandler(selectedItem);
                }

                LoggingManager.Exit(nameof(ActionNotRequiredBtn_Clicked), nameof(QuestionDetailsWithSectionsView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same flow as RequiredAction_Clicked, but it passes ActionRequiredTypeId 1 and raises
        /// BusyCounter only after the model has been built.
        /// </summary>
        async void OnUseThisActionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(OnUseThisActionClicked));
                var selectedQuestionDetails = (sender as Button).BindingContext as GenericQuestionModel;

                if (selectedQuestionDetails != null)
                {
                    LoggingManager.Debug("Removing selected action from Actions.");
                    ApplicationContext.selectedQuestionId = selectedQuestionDetails.QuestionInstanceCustomId;

                    // Disabled across the awaited permission check and navigation so a second tap
                    // cannot open a duplicate page.
                    selectedQuestionDetails.CreateActionButtonEnable = false;

                    LoggingManager.Debug("Adding selected action from Actions.");

                    var suggestedActionRequiredModel = new SuggestedActionRequiredModel()
                    {
                        ActionRequiredTypeId = 1,
                        AuditInstanceGuid = selectedQuestionDetails.AuditInstanceGild,
                        AuditInstanceId = selectedQuestionDetails.AuditInstanceId,
                        QuestionInstanceGuid = selectedQuestionDetails.QuestionInstanceGuid,
                        QuestionInstanceId = Convert.ToInt32(selectedQuestionDetails.Id),
                        SuggestedActionTitle = selectedQuestionDetails.SuggestedActionTitle,
                        SuggestedActionDescription = selectedQuestionDetails.SuggestedActoionDescription,
                        PriorityFk = selectedQuestionDetails.PriorityFK,
                        PriorityDesc = selectedQuestionDetails.PriorityDesc,
                        CategoryFk = selectedQuestionDetails.CategoryFk
                    };

                    // BusyCounter is set to 1 for the CreateNewAction lookup alone and cleared
                    // right after it, before any navigation or message.
                    ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 1;
                    var result = await PermissionsService.Instance.IsUserAccessableToTheFeature("CreateNewAction");
                    ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;

                    if (result)
                    {
                        await _navigation.PushAsync(new Evsavik.Views.Audit.RequiredActionView(selectedQuestionDetails,
                            ApplicationContext.GenericAuditViewModelViewModel.LoadAuditActionsData, false, false,
                            suggestedActionRequiredModel));
                    }
                    else
                    {
                        await Helper.InformUser("You do not have permissions to create a new action");
                    }
                    // Enabled again after PushAsync returns, which happens once the page is pushed
                    // rather than when it is closed.
                    selectedQuestionDetails.CreateActionButtonEnable = true;
                    ApplicationContext.IsFromActionRequiredView = false;
                }
                LoggingManager.Exit(nameof(OnUseThisActionClicked));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same flow as the other create handlers with ActionRequiredTypeId 2. It is gated by the
        /// CreateNewAction feature as well, not by a separate edit permission.
        /// </summary>
        async void EditExistingActionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(EditExistingActionClicked));
                var selectedQuestionDetails = (sender as Button).BindingContext as GenericQuestionModel;

                if (selectedQuestionDetails != null)
                {
                    LoggingManager.Debug("Removing selected action from Actions.");
                    ApplicationContext.selectedQuestionId = selectedQuestionDetails.QuestionInstanceCustomId;

                    // Disabled for the duration of the awaited permission check and navigation to
                    // block repeated taps on this row.
                    selectedQuestionDetails.CreateActionButtonEnable = false;

                    LoggingManager.Debug("Adding selected action from Actions.");

                    var suggestedActionRequiredModel = new SuggestedActionRequiredModel()
                    {
                        ActionRequiredTypeId = 2,
                        AuditInstanceGuid = selectedQuestionDetails.AuditInstanceGild,
                        AuditInstanceId = selectedQuestionDetails.AuditInstanceId,
                        QuestionInstanceGuid = selectedQuestionDetails.QuestionInstanceGuid,
                        QuestionInstanceId = Convert.ToInt32(selectedQuestionDetails.Id),
                        SuggestedActionTitle = selectedQuestionDetails.SuggestedActionTitle,
                        SuggestedActionDescription = selectedQuestionDetails.SuggestedActoionDescription,
                        PriorityFk = selectedQuestionDetails.PriorityFK,
                        PriorityDesc = selectedQuestionDetails.PriorityDesc,
                        CategoryFk = selectedQuestionDetails.CategoryFk
                    };

                    // The busy indicator covers only the permission lookup. It is cleared before
                    // the page is pushed or the denial message appears.
                    ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 1;
                    var result = await PermissionsService.Instance.IsUserAccessableToTheFeature("CreateNewAction");
                    ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                    if (result)
                    {
                        await _navigation.PushAsync(new Evsavik.Views.Audit.RequiredActionView(selectedQuestionDetails,
                            ApplicationContext.GenericAuditViewModelViewModel.LoadAuditActionsData, false, false,
                            suggestedActionRequiredModel));
                    }
                    else
                    {
                        await Helper.InformUser("You do not have permissions to create new action");
                    }
                    // Reset inside the null check here, after navigation or the denial message.
                    ApplicationContext.IsFromActionRequiredView = false;
                }

                selectedQuestionDetails.CreateActionButtonEnable = true;
                LoggingManager.Exit(nameof(EditExistingActionClicked));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same flow and the same ActionRequiredTypeId 3 as RequiredAction_Clicked. The only
        /// difference is that BusyCounter is raised after the model is built.
        /// </summary>
        async void CreateOwnActionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(CreateOwnActionClicked));
                var selectedQuestionDetails = (sender as Button).BindingContext as GenericQuestionModel;

                if (selectedQuestionDetails != null)
                {
                    LoggingManager.Debug("Removing selected action from Actions.");
                    ApplicationContext.selectedQuestionId = selectedQuestionDetails.QuestionInstanceCustomId;
                    // Disabled while the permission check and PushAsync are awaited, and enabled
                    // again once they finish.
                    selectedQuestionDetails.CreateActionButtonEnable = false;

                    LoggingManager.Debug("Adding selected action from Actions.");

                    var suggestedActionRequiredModel = new SuggestedActionRequiredModel()
                    {
                        ActionRequiredTypeId = 3,
                        AuditInstanceGuid = selectedQuestionDetails.AuditInstanceGild,
                        AuditInstanceId = selectedQuestionDetails.AuditInstanceId,
                        QuestionInstanceGuid = selectedQuestionDetails.QuestionInstanceGuid,
                        QuestionInstanceId = Convert.ToInt32(selectedQuestionDetails.Id),
                        SuggestedActionTitle = selectedQuestionDetails.SuggestedActionTitle,
                        SuggestedActionDescription = selectedQuestionDetails.SuggestedActoionDescription,
                        PriorityFk = selectedQuestionDetails.PriorityFK,
                        PriorityDesc = selectedQuestionDetails.PriorityDesc,
                        CategoryFk = selectedQuestionDetails.CategoryFk
                    };

                    ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 1;
                    // Same CreateNewAction gate as the other create handlers. A false result shows
                    // a message and leaves the user on this page.
                    var result = await PermissionsService.Instance.IsUserAccessableToTheFeature("CreateNewAction");
                    ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                    if (result)
                    {
                        await _navigation.PushAsync(new Audit.RequiredActionView(selectedQuestionDetails,
                            ApplicationContext.GenericAuditViewModelViewModel.LoadAuditActionsData, false, false,
                            suggestedActionRequiredModel));
                    }
                    else
                    {
                        await Helper.InformUser("You do not have permissions to create new action");
                    }

                    selectedQuestionDetails.CreateActionButtonEnable = true;
                    ApplicationContext.IsFromActionRequiredView = false;
                }
                LoggingManager.Exit(nameof(CreateOwnActionClicked));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens the inline comment editor for a row. Once IsEditEnable is false, it only shows a
        /// message. Otherwise it loads the row's first answer comment into ReasonofRejectingAction
        /// and records the row on the view model.
        /// </summary>
        async void ActionUpdateTtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(ActionUpdateTtn_Clicked), nameof(QuestionDetailsWithSectionsView));

                // The check runs before the row is read, so for an audit that can no longer be
                // edited, the message appears whichever row was tapped.
                if (!ApplicationContext.GenericAuditViewModelViewModel.IsEditEnable)
                {
                    await Helper.InformUser("You cannot edit the comment after submitting the audit");
                    return;
                }

                // Shown before the row is resolved, so the editor becomes visible even if the cast
                // below yields null.
                ApplicationContext.GenericAuditViewModelViewModel.CommentControlVisibility = true;

                // This handler is raised from an Image, whose BindingContext is the row model.
                var selectedItem = (sender as Image).BindingContext as GenericQuestionModel;

                if (selectedItem != null)
                {
                    // Only the first selected answer's comment is used. With no answers,
                    // FirstOrDefault gives null, and the null-conditional access leaves the text
                    // null.
                    ApplicationContext.GenericAuditViewModelViewModel.ReasonofRejectingAction =
                        selectedItem.SelectedAnswers.FirstOrDefault()?.Comment;
                    // Stored on the view model as the row the comment editor is working on.
                    ApplicationContext.GenericAuditViewModelViewModel._genericQuestionModel = selectedItem;

                    ApplicationContext.GenericAuditViewModelViewModel.CommentControlVisibility = true;
                }

                LoggingManager.Exit(nameof(ActionUpdateTtn_Clicked), nameof(QuestionDetailsWithSectionsView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// This method to delete the action required/not required.
        /// </summary>
        async void DeleteAction_Clicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(DeleteAction_Clicked), nameof(QuestionDetailsWithSectionsView));

                // The tapped Image is disabled at once so the long chain of awaits below cannot be
                // started twice. Each early return and the normal end enable it again.
                Image deleteButton = (Image)sender;

                if (deleteButton != null)
                {
                    deleteButton.IsEnabled = false;
                }

                // The checks run in this order: network, the audit's edit state, then the
                // CanDiscardAnAction feature. The network check applies to every branch, including
                // those that change only local data.
                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helper.InformUser(
                        "You can not delete the action or comment without internet");
                    deleteButton.IsEnabled = true;
                    return;
                }
                // Same edit gate as the comment editor: once IsEditEnable is false, nothing can be
                // discarded.
                if (!ApplicationContext.GenericAuditViewModelViewModel.IsEditEnable)
                {
                    await Helper.InformUser(
                        "You cannot delete the action or comment after submitting the audit");
                    deleteButton.IsEnabled = true;
                    return;

                }
                // Requires CanDiscardAnAction, a feature separate from those used for creating or
                // editing actions.
                var result = await PermissionsService.Instance.IsUserAccessableToTheFeature("CanDiscardAnAction");
                if (!result)
                {
                    await Helper.InformUser(
                        "You do not have permissions to discard this action");
                    deleteButton.IsEnabled = true;
                    return;
                }

                // Declining changes nothing and skips straight to the exit log and re-enabling the
                // button.
                if (await Helper.AskUserYesOrNo("", "Do you want to discard the action?"))
                {
                    // Read only after confirmation. A SectionId of 0 marks a question row; any
                    // other value marks a section row handled in the else branch.
                    var selectedItem = (sender as Image).BindingContext as GenericQuestionModel;

                    LoggingManager.Debug("Getting selected values.");

                    // For question rows, ActionRequiredDetailsVisibility and
                    // ActionNotRequiredDetailsVisibility choose which kind of entry is discarded.
                    // If neither is set, nothing is changed, but the success toast and reload
                    // below still run.
                    if (selectedItem != null && selectedItem.SectionId == 0)
                    {

                        AuditInstanceDetailsDto auditInstanceDetails;

                        // Action-required entry: the action is deleted on the server first, then
                        // its local copies are removed, and the answer is unlinked in the stored
                        // audit.
                        if (selectedItem.ActionRequiredDetailsVisibility)
                        {
                            // The server request identifies the action by its audit instance id,
                            // question instance id and action id.
                            var deleteActionRequest = new SelectedAnswerDto
                            {
                                AuditInstanceId = selectedItem.AuditInstanceId,
                                QuestionInstanceId = selectedItem.QuestionInstanceId,
                                ActionId = selectedItem?.ActionId
                            };

                            // Runs before any local change, so if it throws, the local rows and
                            // the stored audit stay as they were.
                            await GenericAuditService.Instance.DeleteAction(deleteActionRequest);
                            // Only the first local action row and the first timeline row carrying
                            // this ActionId are removed; further matches would remain.
                            var genericAuditActions = await LocalDatabaseService.Instance.GenericAuditActionTable
                                .Where(x =>
                                    x.ActionId == selectedItem.ActionId)
                                .FirstOrDefaultAsync();

                            if (genericAuditActions != null)
                            {
                                await LocalDatabaseService.Instance.DeleteAsync(genericAuditActions);
                            }

                            var generictimeLine = await LocalDatabaseService.Instance.SuggestedActionTimeLineTable
                                .Where(x =>
                                    x.ActionId == selectedItem.ActionId)
                                .FirstOrDefaultAsync();

                            if (generictimeLine != null)
                            {
                                await LocalDatabaseService.Instance.DeleteAsync(generictimeLine);
                            }

                            // AuditInstanceGild is parsed as a Guid string. The local audit is
                            // then loaded by that Guid, with the default value passed for the id.
                            var auditInstanceGuid = new Guid(selectedItem.AuditInstanceGild);

                            auditInstanceDetails =
                                await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(default,
                                    auditInstanceGuid);

                            if (auditInstanceDetails != null)
                            {
                                // Top-level questions are searched first. Only if none matches are
                                // the sub-questions of each question searched, in order, stopping
                                // at the first hit.
                                var question = auditInstanceDetails.Questions.ToList().FirstOrDefault(x =>
                                    x.QuestionInstanceGuid == selectedItem.QuestionInstanceGuid);

                                if (question == null)
                                {
                                    foreach (var item in auditInstanceDetails.Questions)
                                    {
                                        var subQuestion = item.SubQuestions.ToList().FirstOrDefault(x =>
                                            x.QuestionInstanceGuid == selectedItem.QuestionInstanceGuid);

                                        if (subQuestion != null)
                                        {
                                            var updatedAnswers = new List<AnswerListDto>();
                                            // The first selected answer is reset so the stored
                                            // audit no longer ties it to the deleted action.
                                            // SelectedAnswers then becomes a one-item list, so any
                                            // further answers on that sub-question are dropped.
                                            var updatedAnswer =
                                                item.SubQuestions.ToList()[item.SubQuestions.IndexOf(subQuestion)]
                                                    .SelectedAnswers
                                                    .ToList()[0];
                                            updatedAnswer.ActionCreated = false;
                                            updatedAnswer.QuestionInstanceGuid = selectedItem.QuestionInstanceGuid;
                                            updatedAnswer.Comment = null;
                                            updatedAnswer.ActionId = default;
                                            updatedAnswer.QuestionInstanceId =
                                                Convert.ToInt32(selectedItem.QuestionInstanceId);

                                            updatedAnswers.Add(updatedAnswer);
                                            // Assigns the one-item list to the matched
                                            // sub-question inside the loaded audit object, which
                                            // is what gets serialized below.
                                            item.SubQuestions.ToList()[item.SubQuestions.IndexOf(subQuestion)]
                                                .SelectedAnswers = updatedAnswers;

                                            auditInstanceDetails.Questions.ToList()[
                                                    auditInstanceDetails.Questions.IndexOf(item)]
                                                = item;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    var updatedAnswers = new List<AnswerListDto>();
                                    // Same reset for a top-level question: ActionCreated false,
                                    // Comment null, ActionId default, the row's question Guid and
                                    // id set, and only this answer kept.
                                    var updatedAnswer = auditInstanceDetails.Questions.ToList()[
                                            auditInstanceDetails.Questions.IndexOf(question)]
                                        .SelectedAnswers
                                        .ToList()[0];
                                    updatedAnswer.ActionCreated = false;
                                    updatedAnswer.QuestionInstanceGuid = selectedItem.QuestionInstanceGuid;
                                    updatedAnswer.Comment = null;
                                    updatedAnswer.ActionId = default;
                                    updatedAnswer.QuestionInstanceId =
                                        Convert.ToInt32(selectedItem.QuestionInstanceId);
                                    updatedAnswers.Add(updatedAnswer);
                                    auditInstanceDetails.Questions.ToList()[
                                            auditInstanceDetails.Questions.IndexOf(question)]
                                        .SelectedAnswers = updatedAnswers;
                                }

                                // The rewritten audit is saved back as JSON into the string row
                                // matched by audit Guid. If that row is missing or its stored
                                // string is blank, the local store is left unchanged.
                                var auditInstanceDetailsFromLocal =
                                    await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x =>
                                        x.AuditInstanceGuid == auditInstanceGuid).FirstOrDefaultAsync();

                                if (auditInstanceDetailsFromLocal != null &&
                                    !string.IsNullOrWhiteSpace(auditInstanceDetailsFromLocal.GenericAuditString))
                                {
                                    auditInstanceDetailsFromLocal.GenericAuditString =
                                        JsonConvert.SerializeObject(auditInstanceDetails);

                                    await LocalDatabaseService.Instance.UpdateAsync(auditInstanceDetailsFromLocal);
                                }
                            }
                        }
                        //Action not required condition
                        else if (selectedItem.ActionNotRequiredDetailsVisibility)
                        {
                            // Action-not-required entry, with no direct server delete here. Only
                            // the comment and question ids are reset in the stored audit;
                            // ActionCreated and ActionId keep their values. The view model's
                            // DeleteComment runs afterwards.
                            var auditInstanceGuid = new Guid(selectedItem.AuditInstanceGild);

                            auditInstanceDetails =
                                await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(default,
                                    auditInstanceGuid);

                            if (auditInstanceDetails != null)
                            {
                                var question = auditInstanceDetails.Questions.ToList().FirstOrDefault(x =>
                                    x.QuestionInstanceGuid == selectedItem.QuestionInstanceGuid);

                                if (question == null)
                                {
                                    foreach (var item in auditInstanceDetails.Questions)
                                    {
                                        var subQuestion = item.SubQuestions.ToList().FirstOrDefault(x =>
                                            x.QuestionInstanceGuid == selectedItem.QuestionInstanceGuid);

                                        if (subQuestion != null)
                                        {
                                            var updatedAnswers = new List<AnswerListDto>();
                                            var updatedAnswer =
                                                item.SubQuestions.ToList()[item.SubQuestions.IndexOf(subQuestion)]
                                                    .SelectedAnswers
                                                    .ToList()[0];
                                            // The sub-question path clears the comment and sets
                                            // QuestionInstanceId but leaves QuestionInstanceGuid
                                            // as it was. The top-level path below also sets the
                                            // Guid.
                                            updatedAnswer.Comment = null;
                                            updatedAnswer.QuestionInstanceId =
                                                Convert.ToInt32(selectedItem.QuestionInstanceId);

                                            updatedAnswers.Add(updatedAnswer);
                                            item.SubQuestions.ToList()[item.SubQuestions.IndexOf(subQuestion)]
                                                .SelectedAnswers = updatedAnswers;

                                            auditInstanceDetails.Questions.ToList()[
                                                    auditInstanceDetails.Questions.IndexOf(item)]
                                                = item;

                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // As above, the first answer is kept as the only selected
                                    // answer, with its comment cleared and the row's ids written
                                    // onto it.
                                    var updatedAnswers = new List<AnswerListDto>();
                                    var updatedAnswer = auditInstanceDetails.Questions.ToList()[
                                            auditInstanceDetails.Questions.IndexOf(question)]
                                        .SelectedAnswers
                                        .ToList()[0];
                                    updatedAnswer.QuestionInstanceGuid = selectedItem.QuestionInstanceGuid;
                                    updatedAnswer.Comment = null;
                                    updatedAnswer.QuestionInstanceId =
                                        Convert.ToInt32(selectedItem.QuestionInstanceId);

                                    updatedAnswers.Add(updatedAnswer);
                                    auditInstanceDetails.Questions.ToList()[
                                            auditInstanceDetails.Questions.IndexOf(question)]
                                        .SelectedAnswers = updatedAnswers;
                                }

                                // Same save rule as the action-required branch: the JSON is
                                // written only when a row exists and its stored string is not
                                // blank.
                                var dto = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x =>
                                    x.AuditInstanceGuid == auditInstanceGuid).FirstOrDefaultAsync();

                                if (dto != null && !string.IsNullOrWhiteSpace(dto.GenericAuditString))
                                {
                                    dto.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetails);

                                    await LocalDatabaseService.Instance.UpdateAsync(dto);
                                }
                            } 
                            // Runs after the local JSON update and also when the local audit could
                            // not be loaded.
                            await ApplicationContext.GenericAuditViewModelViewModel.DeleteComment(selectedItem);
                        }
                        
                    }
                    // Delete the comment or action associate with section
                    else
                    {                        
                        // Section rows: the action id, action Guid and comment are cleared on the
                        // matching section of the locally stored audit, which is loaded here by
                        // both its id and its Guid.
                        var auditInstanceDetails =
                            await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(
                                selectedItem.AuditInstanceId, new Guid(selectedItem.AuditInstanceGild));

                        // Checks whether the audit has the selected section.
                        if (auditInstanceDetails.Sections != null &&
                            auditInstanceDetails.Sections.ToList().Count > 0)
                        {
                            // A section is matched by its Id against the row's SectionId. If there
                            // is no match, nothing is changed, but the toast and reload still run.
                            var section =
                                auditInstanceDetails.Sections.FirstOrDefault(x => x.Id == selectedItem.SectionId);

                            if (section != null)
                            {
                                // Update the object values to null for clearing the data of action and comment
                                auditInstanceDetails.Sections.FirstOrDefault(x => x.Id == selectedItem.SectionId)
                                    .ActionId = null;
                                auditInstanceDetails.Sections.FirstOrDefault(x => x.Id == selectedItem.SectionId)
                                    .ActionGuid = null;
                                auditInstanceDetails.Sections.FirstOrDefault(x => x.Id == selectedItem.SectionId)
                                    .Comment = null;

                                GenericAuditInstanceStringEntity dto;

                                // Gets the audit details from local with audit instance id and update the dto object.
                                if (auditInstanceDetails.Id != default)
                                {
                                    dto = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x =>
                                        x.AuditInstanceId == auditInstanceDetails.Id).FirstOrDefaultAsync();
                                }
                                // If the audit is new, audit instance won't generated. So fetching details with audit instance guid.
                                else
                                {
                                    // The details object holds its Guid as a string, which is
                                    // parsed here to match the string table's key.
                                    var auditInstanceGuid = new Guid(auditInstanceDetails.AuditInstanceGuid);

                                    dto = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x =>
                                        x.AuditInstanceGuid == auditInstanceGuid).FirstOrDefaultAsync();
                                }

                                if (dto != null)
                                {
                                    // Unlike the question branches, the JSON is written whenever a
                                    // row exists, even if its stored string is blank.
                                    dto.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetails);

                                    await LocalDatabaseService.Instance.UpdateAsync(dto);
                                }

                                // Only with a network connection and an audit instance id is the section updated on the server.
                                if (NetworkConnectionIdentifier.NetworkConnectionStatus() &&
                                    auditInstanceDetails.Id != default)
                                {
                                    // Only the section id and a null comment are sent. The cleared
                                    // action id and action Guid are not part of this request and
                                    // stay changed only locally.
                                    await GenericAuditService.Instance.UpdateSectionInstance(
                                        new AuditSectionInstances()
                                        {
                                            AuditInstanceId = auditInstanceDetails.Id,
                                            Comment = null,
                                            SectionId = selectedItem.SectionId
                                        });
                                } 
                            }
                        }
                    }

                    // Reached after every confirmed discard, whichever branch ran and even if it
                    // found nothing to change. The reload then rebuilds the list from the view
                    // model.
                    await Helper.ShowToasterNotification("Success", "Action discarded successfully");
                    await ApplicationContext.GenericAuditViewModelViewModel.LoadAuditActionsData();
                }

                LoggingManager.Exit(nameof(DeleteAction_Clicked), "Audit Actions View");
                // Re-enabled after both the confirmed and the declined paths.
                deleteButton.IsEnabled = true;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Clears the selection at once, so rows never stay highlighted and tapping the same row
        /// again raises ItemSelected again. Work is done by the buttons and images inside each row.
        /// Setting null raises ItemSelected once more with a null item, which only sets null again.
        /// </summary>
        private void ActionsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// This method calls the service to get and display action overview details on edit action view
        /// </summary>
        private async void ViewCreatedAction_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The sender is the row's Image. Rows whose context is not a GenericQuestionModel
                // do nothing and leave BusyCounter untouched.
                var selectedItem = (sender as Image).BindingContext as GenericQuestionModel;
                if (selectedItem != null)
                {
                    // Busy only during the EditAnAction permission check. Both outcomes clear it
                    // before any further lookup, navigation or message.
                    _genericAuditViewModel.BusyCounter = 1;

                    // EditAnAction is required here, a feature separate from the CreateNewAction
                    // used by the create handlers.
                    var result = await PermissionsService.Instance.IsUserAccessableToTheFeature("EditAnAction");

                    if (result)
                    {
                        _genericAuditViewModel.BusyCounter = 0;
                        var suggestedLocalDtaa = new Dal.Entities.Audits.SuggestedActionTimeLineEntity();

                        // The timeline row is matched by question Guid, not by action id. Its
                        // result is used only on the online path below.
                        suggestedLocalDtaa = await LocalDatabaseService.Instance.SuggestedActionTimeLineTable
                            .Where(x => x.QuestionInstanceGuid == selectedItem.QuestionInstanceGuid)
                            .FirstOrDefaultAsync();

                        ActionOverviewDto auditActionsInlocal = new ActionOverviewDto();

                        // Online with a server audit id, the local action row is found by ActionId
                        // when the row has one and otherwise by question Guid. Offline, or when
                        // AuditInstanceId is 0, it is found by question Guid.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && selectedItem.AuditInstanceId != 0)
                        {
                            Dal.Entities.Audits.AuditActionsEntity actionOverviewDto;

                            // If the user selects the created action, action id will be there.
                            if (selectedItem.ActionId != 0)
                            {
                                actionOverviewDto = await LocalDatabaseService.Instance.GenericAuditActionTable
                                    .Where(x =>
                                        x.ActionId == selectedItem.ActionId)
                                    .FirstOrDefaultAsync();
                            }
                            /* If the user selects the suggested action, question instance guid will be there.
                             So fetch action details according to the same.*/
                            else
                            {
                                actionOverviewDto = await LocalDatabaseService.Instance.GenericAuditActionTable
                                    .Where(x =>
                                        x.QuestionInstanceGuid == selectedItem.QuestionInstanceGuid)
                                    .FirstOrDefaultAsync();
                            }

                            if (actionOverviewDto != null)
                            {
                                // Changes only the in-memory entity; nothing here writes it back
                                // to the local database.
                                actionOverviewDto.QuestionInstanceGuid = selectedItem.QuestionInstanceGuid;
                            }

                            // Details are first fetched with the timeline's action Guid. If an
                            // action row was also found, the second fetch below replaces that
                            // result, so the action row's Guid takes precedence.
                            if (suggestedLocalDtaa != null)
                            {
                                auditActionsInlocal = await GenericAuditLocalServices.Instance
                                    .GetActionDetailsFromLocal(selectedItem.ActionId, suggestedLocalDtaa.ActionGuild);
                            }

                            if (actionOverviewDto != null)
                            {
                                auditActionsInlocal = await GenericAuditLocalServices.Instance
                                    .GetActionDetailsFromLocal(selectedItem.ActionId,
                                        actionOverviewDto.ActionGuid);
                            }
                        }
                        else
                        {
                            Dal.Entities.Audits.AuditActionsEntity actionOverviewDto;

                            actionOverviewDto = await LocalDatabaseService.Instance.GenericAuditActionTable
                                .Where(x =>
                                    x.QuestionInstanceGuid == selectedItem.QuestionInstanceGuid)
                                .FirstOrDefaultAsync();

                            // Passes the default action id together with the Guid from the local
                            // action row found by question Guid.
                            auditActionsInlocal = await GenericAuditLocalServices.Instance
                                .GetActionDetailsFromLocal(default, actionOverviewDto.ActionGuid);
                        }

                        // If neither fetch ran on the online path, the empty ActionOverviewDto
                        // created above is what gets converted.
                        var actionOverview = ConvertActionsDtoToModel(auditActionsInlocal);

                        if (actionOverview != null)
                        {
                            // The row's question Guid and id override whatever the local action
                            // details held, tying the edit page to this question.
                            actionOverview.QuestionInstanceGuid = selectedItem.QuestionInstanceGuid;
                            actionOverview.QuestionInstanceId = selectedItem.QuestionInstanceId;
                            await _navigation.PushAsync(new Evsavik.Views.Audit.EditActionView(actionOverview, true,
                                false));
                        }
                    }
                    else
                    {
                        _genericAuditViewModel.BusyCounter = 0;
                        await Helper.InformUser("You don't have permission to edit action");
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                _genericAuditViewModel.BusyCounter = 0;
            }
        }

        /// <summary>
        /// Copies each DTO field to the model by name and adds display values derived from it: a
        /// priority letter and colour, a due-date colour and text computed from DateDue via
        /// Convert.ToDateTime, and a red or plain flag image chosen by Convert.ToBoolean(Flagged).
        /// The DTO's members are read directly, so it must not be null.
        /// </summary>
        private ActionOverviewModel ConvertActionsDtoToModel(ActionOverviewDto actionOverview)
        {
            return new ActionOverviewModel()
            {
                ActionDescription = actionOverview.ActionDescription,
                ActionId = actionOverview.ActionId,
                ActionIdView = actionOverview.ActionIdView,
                ActionOwnerFullName = actionOverview.ActionOwnerFullName,
                ActionOwnerGradeId = actionOverview.ActionOwnerGradeId,
                ActionOwnerGradeName = actionOverview.ActionOwnerGradeName,
                ActionResponsibleEmpFullName = actionOverview.ActionResponsibleEmpFullName,
                ActionResponsibleEmpGradeId = actionOverview.ActionResponsibleEmpGradeId,
                ActionResponsibleEmpGradeName = actionOverview.ActionResponsibleEmpGradeName,
                ActionTipComment = actionOverview.ActionTipComment,
                ActionTitle = actionOverview.ActionTitle,
                Activities = actionOverview.Activities,
                AdditionalManagerEmails = actionOverview.AdditionalManagerEmails,
                ArchivedDate = actionOverview.ArchivedDate,
                AreaManagerEmail = actionOverview.AreaManagerEmail,
                AreaManagerFullName = actionOverview.AreaManagerFullName,
                AuditInstanceId = actionOverview.AuditInstanceId,
                CategoryDesc = actionOverview.CategoryDesc,
                CategoryFk = actionOverview.CategoryFk,
                CategoryIconPath = actionOverview.CategoryIconPath,
                CategoryShort = actionOverview.CategoryShort,
                CompletitionPercentage = actionOverview.CompletitionPercentage,
                ConnectedPrompts = actionOverview.ConnectedPrompts,
                CreatedByFk = actionOverview.CreatedByFk,
                CreatedByFullName = actionOverview.CreatedByFullName,
                DateDue = actionOverview.DateDue,
                EmployeeFk = actionOverview.EmployeeFk,
                EndDate = actionOverview.EndDate,
                ExternalReport = actionOverview.ExternalReport,
                ExternalReportId = actionOverview.ExternalReportId,
                FirstUpdateRequest = actionOverview.FirstUpdateRequest,
                FlagClearedDate = actionOverview.FlagClearedDate,
                Flagged = actionOverview.Flagged,
                FlagSetDate = actionOverview.FlagSetDate,
                HomeId = actionOverview.HomeId,
                HomeManagerEmail = actionOverview.HomeManagerEmail,
                HomeName = actionOverview.HomeName,
                IsArchived = actionOverview.IsArchived,
                KLOEDesc = actionOverview.KLOEDesc,
                KLOEIconPath = actionOverview.KLOEIconPath,
                KLOEId = actionOverview.KLOEId,
                LastUpdateRequest = actionOverview.LastUpdateRequest,
                LoggedUserEmail = actionOverview.LoggedUserEmail,
                LoggedUserFullName = actionOverview.LoggedUserFullName,
                ManagerRoleName = actionOverview.ManagerRoleName,
                OwnerFk = actionOverview.OwnerFk,
                OwnerString = actionOverview.OwnerString,
                PriorityDesc = actionOverview.PriorityDesc,
                PriorityFK = actionOverview.PriorityFK,
                PriorityShort = actionOverview.PriorityShort,
                QuestionInstanceId = actionOverview.QuestionInstanceId,
                RegionName = actionOverview.RegionName,
                RelatedKloes = actionOverview.RelatedKloes,
                ResponsibleString = actionOverview.ResponsibleString,
                SecondUpdateRequest = actionOverview.SecondUpdateRequest,
                StartDate = actionOverview.StartDate,
                StateDescription = actionOverview.StateDescription,
                StateDescriptionShort = actionOverview.StateDescriptionShort,
                StateFk = actionOverview.StateFk,
                StatusDescription = actionOverview.StatusDescription,
                StatusDescriptionShort = actionOverview.StatusDescriptionShort,
                StatusFk = actionOverview.StatusFk,
                ThirdUpdateRequest = actionOverview.ThirdUpdateRequest,
                TipAddedByEmployeeId = actionOverview.TipAddedByEmployeeId,
                TipAddedByEmployeeName = actionOverview.TipAddedByEmployeeName,
                TipAddedDate = actionOverview.TipAddedDate,
                PriorityLabelColor = GetPriorityLabelColor(actionOverview.PriorityDesc),
                PriorityLabel = GetPriorityLabel(actionOverview.PriorityDesc),
                DueDaysColor = GetDueDaysColor(Convert.ToDateTime(actionOverview.DateDue)),
                DueDays = GetDueDays(Convert.ToDateTime(actionOverview.DateDue)),
                FlagImage =
                    Convert.ToBoolean(actionOverview.Flagged) ? "redflag.png" : "flag.png",
                ActionGuid = actionOverview.ActionGuid,
                LevelId = actionOverview.LevelId,
                LessonsLearnt = actionOverview.LessonsLearnt,
                IsCqcBreach = actionOverview.IsCqcBreach,
                RiskLevelLikelihoodId = actionOverview.RiskLevelLikelihoodId,
                RiskLevelImpactDescriptorId = actionOverview.RiskLevelImpactDescriptorId
            };
        }

        /// <summary>
        /// Maps the priority text by exact, case-sensitive match: "Low" gives L, "Medium" gives M,
        /// and anything else gives H, including "High", null or "low".
        /// </summary>
        string GetPriorityLabel(string priority)
        {
            var priorityLabel = priority == "Low" ? "L" :
                priority == "Medium" ? "M" : "H";
            return priorityLabel;
        }

        /// <summary>
        /// Uses the same matching as GetPriorityLabel: Low is Green, Medium is Orange, and anything
        /// else is Red, so a null or unknown priority also shows Red.
        /// </summary>
        string GetPriorityLabelColor(string priority)
        {
            var priorityLabel = priority == "Low" ? "Green" : priority == "Medium" ? "Orange" : "Red";
            return priorityLabel;
        }

        /// <summary>
        /// Compares against DateTime.Now, which is read again for each comparison. For example,
        /// with the clock at 10:00, a due date of 09:00 the same day is neither later nor equal, so
        /// it is Red. Orange requires an exact tick match with the second clock reading.
        /// </summary>
        private string GetDueDaysColor(DateTime dueDate)
        {
            string color;

            if (dueDate > DateTime.Now)
            {
                color = "Green";
            }
            else if (dueDate == DateTime.Now)
            {
                color = "Orange";
            }
            else
            {
                color = "Red";
            }

            return color;
        }

        /// <summary>
        /// Builds the due text from TimeSpan.Days, which drops any partial day. For example, a due
        /// date 3 days 5 hours ahead gives "due in 3 days", and one 20 hours ahead gives "due in 0
        /// days".
        /// </summary>
        private string GetDueDays(DateTime dueDate)
        {
            string output;
            if (dueDate > DateTime.Now)
            {
                var diff = dueDate - DateTime.Now;
                output = diff.Days.ToString();
                output = output.Replace('-', ' ');
                output = "due in " + output + " days";
                return output;
            }

            // Only an exact tick match with a fresh DateTime.Now reading gives "due today".
            if (dueDate == DateTime.Now)
            {
                output = "due today";
                return output;
            }

            if (dueDate < DateTime.Now)
            {
                // The difference is negative here, and replacing '-' with a space leaves a leading
                // space. For example, 2 days 3 hours overdue gives Days -2 and the text " 2 days
                // overdue"; less than a day overdue gives Days 0 and "0 days overdue".
                output = (dueDate - DateTime.Now).Days.ToString();
                output = output.Replace('-', ' ');
                output += " days overdue";
                return output;
            }

            // Reached only if none of the three comparisons held, each of which is made against
            // its own clock reading.
            return null;
        }
    }
}
