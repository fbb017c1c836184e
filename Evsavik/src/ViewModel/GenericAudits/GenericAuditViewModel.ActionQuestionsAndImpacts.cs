/*
 * Part of the audit view model that works the actions list, the risk impacts pop-over, the
 * timeline filter and a few pop-ups. Question and section DTOs become GenericQuestionModel rows,
 * in one of two shapes: a pending row that offers the action choice, or a decided row that shows
 * either the action or the reason none is needed. The "action not required" flow runs in order.
 * ActionNotRequiredBtnHandler opens the editor and stores the question in _genericQuestionModel.
 * SaveCommandHandler then reads that question and ReasonofRejectingAction, turns them back into a
 * DTO through ConertModelToDto, saves it and reloads the list. The impact handlers share
 * _riskImpactsListCopy as their source and ImpactSelectedList as the chosen names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Evsavik.Controls;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;

namespace Evsavik.ViewModel.GenericAudits
{
    /// <summary>
    /// The members of the audit view model that its other pieces, its pages and the answer
    /// controls call: the questions load, the action question mapping, the "action not required"
    /// reason, the risk impacts pop-over, the report filter switch, the timeline filter and the
    /// time period pop-up.
    /// </summary>
    public partial class GenericAuditViewModel : ViewModelBase
    {
        #region Questions

        /// <summary>
        /// Loads the audit's folders, sections and questions (OnInitializationComplete). On the
        /// first load of an audit the folder and section remembered from another audit are
        /// dropped, so the audit opens at its own first folder and section.
        /// </summary>
        public async Task LoadAuditRelatedQuestions(bool isFirstLoad = true)
        {
            try
            {
                LoggingManager.Enter(nameof(LoadAuditRelatedQuestions), _currentPage);
                // isFirstLoad defaults to true, so a caller that wants to keep the remembered
                // folder and section must pass false.
                if (isFirstLoad)
                {
                    // Both are cleared before OnInitializationComplete is awaited, because the
                    // load happens inside that call. With isFirstLoad false, both are left as they
                    // are.
                    ApplicationContext.SelectedAuditSectionFolder = null;
                    ApplicationContext.selectedSection = null;
                }
                await OnInitializationComplete();
                LoggingManager.Exit(nameof(LoadAuditRelatedQuestions), _currentPage);
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so an awaiting caller sees the task finish
                // normally even when the load failed.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Called by the answer controls after an answer text or a note is saved; a non-blank
        /// text shows the saved notice.
        /// </summary>
        public async void SaveTextCommandHandler(string questionComment)
        {
            try
            {
                LoggingManager.Enter(nameof(SaveTextCommandHandler), _currentPage);
                // Whitespace-only or null text counts as blank and shows no notice. The method is
                // async void, so callers cannot await it, and the catch is the only place its
                // errors surface.
                if (!string.IsNullOrWhiteSpace(questionComment))
                {
                    await ShowToaster();
                }
                LoggingManager.Exit(nameof(SaveTextCommandHandler), _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Maps a question that still awaits a decision on its action.
        /// </summary>
        private Task<GenericQuestionModel> ConvertPendingQuestionDtoToModelAsync(GenericQuestionDto pendingQuestionDto)
        {
            // The options row is the inverse of IsActionSuggested, so a question with a suggested
            // action hides the options. The answers stack always starts hidden on a pending row.
            // IsActionRecommended comes from the first selected answer only; when there are no
            // selected answers, the null converts to false.
            var pendingQuestionModel = new GenericQuestionModel()
            {
                Id = pendingQuestionDto.Id,
                QuestionInstanceCustomId = pendingQuestionDto.QuestionInstanceCustomId,
                AnswerTypeDescription = pendingQuestionDto.AnswerTypeDescription,
                AuditInstanceId = pendingQuestionDto.AuditInstanceId,
                QuestionTypeId = pendingQuestionDto.QuestionTypeId,
                QuestionHeading = pendingQuestionDto.QuestionHeading,
                Question = pendingQuestionDto.Question,
                IsAnswerRequired = pendingQuestionDto.IsAnswerRequired,
                QuestionInstanceStatusId = pendingQuestionDto.QuestionInstanceStatusId,
                QuestionInstanceStatusDescription = pendingQuestionDto.QuestionInstanceStatusDescription,
                ParentId = pendingQuestionDto.ParentId,
                HasComment = pendingQuestionDto.HasComment,
                QuestionComment = pendingQuestionDto.QuestionComment,
                InfectionControlQuestionTypeId = pendingQuestionDto.InfectionControlQuestionTypeId,
                RequiresDateAudited = pendingQuestionDto.RequiresDateAudited,
                AuditedDate = pendingQuestionDto.AuditedDate,
                DefinitionOrTerms = pendingQuestionDto.DefinitionOrTerms,
                MattressTypeName = pendingQuestionDto.MattressTypeName,
                SelectedMattressTypeId = pendingQuestionDto.SelectedMattressTypeId,
                Answers = pendingQuestionDto.Answers,
                SubQuestions = pendingQuestionDto.SubQuestions,
                SelectedAnswers = pendingQuestionDto.SelectedAnswers,
                ActionOptionsVisibility = !pendingQuestionDto.IsActionSuggested,
                ActionAnswersStackVisibility = false,
                EditActionBtnVisibility = IsEditEnable,
                QuestionInstanceGuid = pendingQuestionDto.QuestionInstanceGuid,
                AuditInstanceGild = pendingQuestionDto.AuditInstanceGild,
                IsActionRecommended = Convert.ToBoolean(pendingQuestionDto.SelectedAnswers?.FirstOrDefault()?.ActionRecommended),
                IsActionSuggested = pendingQuestionDto.IsActionSuggested,
                SuggestedActionTitle = pendingQuestionDto.SuggestedActionTitle,
                SuggestedActoionDescription = pendingQuestionDto.SuggestedActoionDescription,
                SuggestedActionTitleVisibility = !string.IsNullOrWhiteSpace(pendingQuestionDto.SuggestedActionTitle),
                SuggestedActionDescriptionVisibility = !string.IsNullOrWhiteSpace(pendingQuestionDto.SuggestedActoionDescription),
                CreateActionButtonEnable = true
            };
            // The mapping is synchronous. The returned task has already completed and only fits
            // the async call shape.
            return Task.FromResult(pendingQuestionModel);
        }

        /// <summary>
        /// Maps a section whose score still awaits a decision on its action; the row shows the
        /// section's name and any action the section suggests.
        /// </summary>
        private Task<GenericQuestionModel> ConvertPendingQuestionDtoToModelAsync(SectionDto pendingSectionDto)
        {
            // Sections carry no suggestion flag, so a suggestion counts as present whenever
            // SuggestedAction is non-null, even if its title and description are blank.
            var isActionSuggested = pendingSectionDto.SuggestedAction != null;
            // Id is not set here; SectionId identifies the row. Question falls back to Description
            // only when Name is null, so an empty Name stays empty. A missing AuditInstanceId
            // becomes 0.
            var pendingSectionModel = new GenericQuestionModel()
            {
                SectionId = pendingSectionDto.Id,
                Question = pendingSectionDto.Name ?? pendingSectionDto.Description,
                QuestionHeading = pendingSectionDto.Description,
                AuditInstanceId = pendingSectionDto.AuditInstanceId.GetValueOrDefault(),
                AuditInstanceGild = pendingSectionDto.AuditInstanceGuid,
                ActionOptionsVisibility = !isActionSuggested,
                ActionAnswersStackVisibility = false,
                EditActionBtnVisibility = IsEditEnable,
                IsActionRecommended = Convert.ToBoolean(pendingSectionDto.ActionRecommended),
                IsActionSuggested = isActionSuggested,
                SuggestedActionTitle = pendingSectionDto.SuggestedAction?.Title,
                SuggestedActoionDescription = pendingSectionDto.SuggestedAction?.Description,
                SuggestedActionTitleVisibility = !string.IsNullOrWhiteSpace(pendingSectionDto.SuggestedAction?.Title),
                SuggestedActionDescriptionVisibility = !string.IsNullOrWhiteSpace(pendingSectionDto.SuggestedAction?.Description),
                CreateActionButtonEnable = true
            };
            // The returned task has already completed, as in the question overload.
            return Task.FromResult(pendingSectionModel);
        }

        /// <summary>
        /// Maps a section that already has an action or a reason for needing none (its comment).
        /// </summary>
        private GenericQuestionModel ConvertActionQuestionDtoToModel(SectionDto actionSectionDto)
        {
            // The section's own Comment decides the shape. A blank comment shows the action
            // details, and any text shows the reason. The two flags are exact opposites, so
            // exactly one of them is true. A missing ActionId becomes 0.
            var actionSectionModel = new GenericQuestionModel()
            {
                SectionId = actionSectionDto.Id,
                Question = actionSectionDto.Name ?? actionSectionDto.Description,
                QuestionHeading = actionSectionDto.Description,
                AuditInstanceId = actionSectionDto.AuditInstanceId.GetValueOrDefault(),
                AuditInstanceGild = actionSectionDto.AuditInstanceGuid,
                ActionId = actionSectionDto.ActionId.GetValueOrDefault(),
                ActionOptionsVisibility = false,
                ActionAnswersStackVisibility = true,
                ActionRequiredDetailsVisibility = string.IsNullOrWhiteSpace(actionSectionDto.Comment),
                ActionNotRequiredDetailsVisibility = !string.IsNullOrWhiteSpace(actionSectionDto.Comment),
                Comment = actionSectionDto.Comment,
                EditActionBtnVisibility = IsEditEnable
            };
            // Unlike the pending mapping, this one sets no suggested-action fields and no
            // IsActionRecommended, so they keep the model's defaults.
            return actionSectionModel;
        }

        /// <summary>
        /// Maps a question that already has an action or a reason for needing none: a blank
        /// comment on the first selected answer shows the action, a comment shows the reason.
        /// </summary>
        private GenericQuestionModel ConvertActionQuestionDtoToModel(GenericQuestionDto actionQuestionDto)
        {
            // The question fields are copied as in the pending mapping. Only the action display
            // differs: the options are hidden and the answers stack is shown.
            var actionQuestionModel = new GenericQuestionModel()
            {
                Id = actionQuestionDto.Id,
                QuestionInstanceCustomId = actionQuestionDto.QuestionInstanceCustomId,
                AnswerTypeDescription = actionQuestionDto.AnswerTypeDescription,
                AuditInstanceId = actionQuestionDto.AuditInstanceId,
                QuestionTypeId = actionQuestionDto.QuestionTypeId,
                QuestionHeading = actionQuestionDto.QuestionHeading,
                Question = actionQuestionDto.Question,
                IsAnswerRequired = actionQuestionDto.IsAnswerRequired,
                QuestionInstanceStatusId = actionQuestionDto.QuestionInstanceStatusId,
                QuestionInstanceStatusDescription = actionQuestionDto.QuestionInstanceStatusDescription,
                ParentId = actionQuestionDto.ParentId,
                HasComment = actionQuestionDto.HasComment,
                QuestionComment = actionQuestionDto.QuestionComment,
                InfectionControlQuestionTypeId = actionQuestionDto.InfectionControlQuestionTypeId,
                RequiresDateAudited = actionQuestionDto.RequiresDateAudited,
                AuditedDate = actionQuestionDto.AuditedDate,
                DefinitionOrTerms = actionQuestionDto.DefinitionOrTerms,
                MattressTypeName = actionQuestionDto.MattressTypeName,
                SelectedMattressTypeId = actionQuestionDto.SelectedMattressTypeId,
                Answers = actionQuestionDto.Answers,
                SubQuestions = actionQuestionDto.SubQuestions,
                SelectedAnswers = actionQuestionDto.SelectedAnswers,
                ActionOptionsVisibility = false,
                ActionAnswersStackVisibility = true,
            };
            // Only the first selected answer's comment is read. A null or empty SelectedAnswers
            // gives null, which counts as blank and shows the action details.
            var comment = actionQuestionDto.SelectedAnswers?.FirstOrDefault()?.Comment;
            actionQuestionModel.ActionRequiredDetailsVisibility = string.IsNullOrWhiteSpace(comment);
            actionQuestionModel.ActionNotRequiredDetailsVisibility = !string.IsNullOrWhiteSpace(comment);
            actionQuestionModel.Comment = comment;
            // The edit button takes IsEditEnable's value at the moment the row is mapped.
            actionQuestionModel.EditActionBtnVisibility = IsEditEnable;
            actionQuestionModel.QuestionInstanceGuid = actionQuestionDto.QuestionInstanceGuid;
            actionQuestionModel.AuditInstanceGild = actionQuestionDto.AuditInstanceGild;
            // Comment holds the raw value read above, which may be null.
            return actionQuestionModel;
        }

        /// <summary>
        /// The question as sent to the server and the local store, with the answers the caller
        /// gives (they carry the comment to keep or clear).
        /// </summary>
        public GenericQuestionDto ConertModelToDto(GenericQuestionModel selectedaudit, List<AnswerDto> answerDto)
        {
            // SelectedAnswers comes from the caller, not from the model, so the answers the model
            // holds are not sent. Display-only fields such as the visibilities and the suggested
            // action are not carried into the DTO.
            var genericQuestionDto = new GenericQuestionDto()
            {
                Id = selectedaudit.Id,
                QuestionInstanceCustomId = selectedaudit.QuestionInstanceCustomId,
                AnswerTypeDescription = selectedaudit.AnswerTypeDescription,
                AuditInstanceId = selectedaudit.AuditInstanceId,
                QuestionTypeId = selectedaudit.QuestionTypeId,
                QuestionHeading = selectedaudit.QuestionHeading,
                Question = selectedaudit.Question,
                IsAnswerRequired = selectedaudit.IsAnswerRequired,
                QuestionInstanceStatusId = selectedaudit.QuestionInstanceStatusId,
                QuestionInstanceStatusDescription = selectedaudit.QuestionInstanceStatusDescription,
                ParentId = selectedaudit.ParentId,
                HasComment = selectedaudit.HasComment,
                QuestionComment = selectedaudit.QuestionComment,
                InfectionControlQuestionTypeId = selectedaudit.InfectionControlQuestionTypeId,
                RequiresDateAudited = selectedaudit.RequiresDateAudited,
                AuditedDate = selectedaudit.AuditedDate,
                DefinitionOrTerms = selectedaudit.DefinitionOrTerms,
                MattressTypeName = selectedaudit.MattressTypeName,
                SelectedMattressTypeId = selectedaudit.SelectedMattressTypeId,
                SubQuestions = selectedaudit.SubQuestions,
                SelectedAnswers = answerDto,
                Answers = selectedaudit.Answers,
                QuestionInstanceGuid = selectedaudit.QuestionInstanceGuid,
                AuditInstanceGild = selectedaudit.AuditInstanceGild
            };
            // The DTO shares the model's Answers and SubQuestions references as assigned here.
            return genericQuestionDto;
        }

        /// <summary>
        /// Opens the reason editor for a question whose action is not required, prefilled with the
        /// reason already stored on its first selected answer.
        /// </summary>
        public void ActionNotRequiredBtnHandler(GenericQuestionModel selectedItem)
        {
            try
            {
                LoggingManager.Enter(nameof(ActionNotRequiredBtnHandler), _currentPage);
                // The editor opens before the prefill. If selectedItem is null, the next line
                // throws into the catch and the editor stays visible.
                CommentControlVisibility = true;
                // The prefill reads the first selected answer only. With no selected answers the
                // editor opens empty.
                ReasonofRejectingAction = selectedItem.SelectedAnswers?.FirstOrDefault()?.Comment;
                // This is the state SaveCommandHandler reads later, so the save always applies to
                // the last question opened here.
                _genericQuestionModel = selectedItem;
                LoggingManager.Exit(nameof(ActionNotRequiredBtnHandler), _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Closes the reason editor and clears its text.
        /// </summary>
        private void CommentCancelCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(CommentCancelCommandHandler), _currentPage);
                // Cancel only hides the editor; _genericQuestionModel stays set until the next
                // open replaces it.
                CommentControlVisibility = false;
                // Clearing the text means no reason is left behind in the bound field. The next
                // open prefills it again anyway.
                ReasonofRejectingAction = null;
                LoggingManager.Exit(nameof(CommentCancelCommandHandler), _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the reason why the question needs no action on each of its selected answers: on
        /// the server when online and the audit has a server id, always in the local store; then
        /// reloads the actions list.
        /// </summary>
        private async void SaveCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(SaveCommandHandler), _currentPage);
                // BusyCounter is set to 1, not incremented. Each exit path below sets it back to
                // 0: the blank-reason return, the end of a successful save, and the catch.
                BusyCounter = 1;
                // A blank reason saves nothing and leaves the editor open, because
                // CommentControlVisibility is only cleared after this check.
                if (string.IsNullOrWhiteSpace(ReasonofRejectingAction))
                {
                    await Helper.InformUser("Comment should not be empty");
                    BusyCounter = 0;
                    return;
                }
                // From here the editor is closed even if a later step fails.
                CommentControlVisibility = false;

                // Each selected answer is copied with every field kept except Comment, which takes
                // the reason. For example, two selected answers become two DTOs that carry the
                // same reason.
                var answerDtos = new List<AnswerDto>();
                // A null SelectedAnswers, or a null _genericQuestionModel, throws here into the
                // catch, which only resets the busy state. An empty list sends the question with
                // no answers.
                foreach (var item in _genericQuestionModel.SelectedAnswers)
                {
                    // QuestionInstanceGuid is taken from the question rather than from the answer,
                    // so every copy points at the owning question.
                    var answerDto = new AnswerDto()
                    {
                        Action = item.Action,
                        AnswerDescription = item.AnswerDescription,
                        ActionCreated = item.ActionCreated,
                        ActionId = item.ActionId,
                        AnswerId = item.AnswerId,
                        AnswerSetId = item.AnswerSetId,
                        Comment = ReasonofRejectingAction,
                        HexColor = item.HexColor,
                        IncorporateIntoHomeActionPlan = item.IncorporateIntoHomeActionPlan,
                        PredefineActionCreation = item.PredefineActionCreation,
                        ProduceAction = item.ProduceAction,
                        QuestionInstanceId = item.QuestionInstanceId,
                        QuestionScoreId = item.QuestionScoreId,
                        QuestionTypeId = item.QuestionTypeId,
                        ShowIncorporateIntoHomeActionPlan = item.ShowIncorporateIntoHomeActionPlan,
                        ShowScore = item.ShowScore,
                        ShowSubQuestion = item.ShowSubQuestion,
                        TextValue = item.TextValue,
                        Value = item.Value,
                        QuestionInstanceGuid = _genericQuestionModel.QuestionInstanceGuid
                    };
                    answerDtos.Add(answerDto);
                }
                // The answer copies replace the model's selected answers in the DTO sent below.
                var genericAuditAction = ConertModelToDto(_genericQuestionModel, answerDtos);
                // The server is called only when a connection is reported and the audit has a
                // non-zero server id. Otherwise only the local store is written.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                {
                    await GenericAuditService.Instance.CreateNewAction(genericAuditAction);
                }
                // The local save runs whether or not the server was called. If the server call
                // throws, this line and the reload are skipped by the catch.
                await GenericAuidtInstanceLocalService.Instance.SaveNotRequiredActionInLocal(genericAuditAction);
                // The reload runs only after both saves have finished.
                await LoadAuditActionsData();
                // The reason is cleared only on success; after a failure it stays in the field.
                ReasonofRejectingAction = null;
                BusyCounter = 0;
                LoggingManager.Exit(nameof(SaveCommandHandler), _currentPage);
            }
            catch (Exception ex)
            {
                // On any failure the busy state is cleared here. The reason text and the closed
                // editor stay as they were when the error occurred.
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Risk impacts

        /// <summary>
        /// Opens the impacts pop-over of the risk form.
        /// </summary>
        private void ImapactsCmdHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(ImapactsCmdHandler), _currentPage);
                // Opening only shows the pop-over. The ticks and ImpactSelectedList keep whatever
                // state they had before.
                ImapactControlVisibility = true;
                LoggingManager.Exit(nameof(ImapactsCmdHandler), _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Ticks every impact and puts all their names in the selection.
        /// </summary>
        private void SelecteAllImpactsCmdHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(SelecteAllImpactsCmdHandler), _currentPage);
                // A new list is built and assigned to ImpactsList rather than changing the old one
                // in place.
                var list = new List<RiskImpactsModel>();
                // The names are cleared first so that selecting all twice does not repeat them.
                ImpactSelectedList.Clear();
                // A null _riskImpactsListCopy is treated as empty, which leaves both lists empty.
                foreach (var impact in _riskImpactsListCopy ?? new List<RiskImpactsModel>())
                {
                    list.Add(impact);
                    // The same impact objects go into ImpactsList, so ticking them here ticks them
                    // in the copy as well.
                    impact.IsSelected = true;
                    ImpactSelectedList.Add(impact.Name);
                }
                // ImpactsList ends with the same items, in the same order, as
                // _riskImpactsListCopy.
                ImpactsList = list;
                LoggingManager.Exit(nameof(SelecteAllImpactsCmdHandler), _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Unticks every impact and empties the selection.
        /// </summary>
        private void ClearAllImpactsCmdhandler()
        {
            try
            {
                LoggingManager.Enter(nameof(ClearAllImpactsCmdhandler), _currentPage);
                // As in selecting all, a fresh list of the same impact objects replaces
                // ImpactsList.
                var list = new List<RiskImpactsModel>();
                // No name is added back, so after this the selection count is 0.
                ImpactSelectedList.Clear();
                foreach (var impact in _riskImpactsListCopy ?? new List<RiskImpactsModel>())
                {
                    list.Add(impact);
                    // Unticking changes the shared objects, so the copy's items are unticked too.
                    impact.IsSelected = false;
                }
                // ImpactsList keeps every impact, now all unticked.
                ImpactsList = list;
                LoggingManager.Exit(nameof(ClearAllImpactsCmdhandler), _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Closes the impacts pop-over and shows the chosen impacts, e.g. "A,B" and
        /// "Selected 2 Out of 5".
        /// </summary>
        private void RiskImpactPopOverCmdHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(RiskImpactPopOverCmdHandler), _currentPage);
                // Each name is prefixed with a comma, and the leading one is removed afterwards.
                // For example, "A" and "B" build ",A,B", which becomes "A,B".
                var selectedImpacts = new StringBuilder();
                // The names appear in the order they were added to ImpactSelectedList.
                foreach (var impact in ImpactSelectedList)
                {
                    selectedImpacts.Append(",");
                    selectedImpacts.Append(impact);
                }
                // With no names the builder is empty. ImapactsSelected is then left holding its
                // previous value, while the count line below still updates.
                if (selectedImpacts.Length > 0)
                {
                    // This removes the single leading comma, which is always present when the
                    // builder is non-empty.
                    selectedImpacts.Remove(0, 1);
                    ImapactsSelected = selectedImpacts.ToString();
                }
                // A null ImpactsList counts as 0, so an empty selection with no list gives
                // "Selected 0 Out of 0".
                Selectedimpacts = "Selected " + ImpactSelectedList.Count + " Out of " + (ImpactsList?.Count ?? 0);
                // The pop-over closes only after both texts are set.
                ImapactControlVisibility = false;
                LoggingManager.Exit(nameof(RiskImpactPopOverCmdHandler), _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Closes the impacts pop-over without taking its selection.
        /// </summary>
        private void VillagedPopOverCancelCmdHandler()
        {
            try
            {
                // Cancel hides the pop-over but does not undo ticks or names changed while it was
                // open.
                ImapactControlVisibility = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Report filter, timeline filter, time period

        /// <summary>
        /// The summary's "only related actions" switch: each toggle flips whether the e-mailed
        /// report holds only the related actions.
        /// </summary>
        public void IsOnlyActionsRadioCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(IsOnlyActionsRadioCommandHandler), _currentPage);
                // Each call inverts the current value, so two taps return the report filter to
                // where it started.
                _isOnlyActions = !_isOnlyActions;
                LoggingManager.Exit(nameof(IsOnlyActionsRadioCommandHandler), _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Ticks or unticks a timeline entry type in the timeline filter, by its name.
        /// </summary>
        public void OnKloeSelected(TimeLineFilterModel timeLineFilter)
        {
            try
            {
                // A null entry is ignored without any change.
                if (timeLineFilter == null)
                {
                    return;
                }
                // The entry's own IsSelected decides the direction, so the tick and the list
                // change together.
                if (timeLineFilter.IsSelected)
                {
                    timeLineFilter.IsSelected = false;
                    // List.Remove drops only the first matching name. If the name is present
                    // twice, one copy stays.
                    SelectedTimeLineFilterList.Remove(timeLineFilter.Name);
                }
                else
                {
                    timeLineFilter.IsSelected = true;
                    SelectedTimeLineFilterList.Add(timeLineFilter.Name);
                }
                // Distinct removes repeated names, and a new list replaces the old one. For
                // example, adding "Visit" when "Visit" is already present leaves a single "Visit".
                SelectedTimeLineFilterList = SelectedTimeLineFilterList.Distinct().ToList();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Closes the time period pop-up without saving.
        /// </summary>
        public void CancelTimePeriodCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(CancelTimePeriodCommandHandler), _currentPage);
                // Only the visibility changes; no value chosen in the pop-up is saved or reset
                // here.
                TimePeriodPopupVisibility = false;
                LoggingManager.Exit(nameof(CancelTimePeriodCommandHandler), _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion
    }
}
