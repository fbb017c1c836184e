/*
 * Drives the audit actions screen for one audit instance. It reads from the local store the
 * questions still waiting for an action decision and the questions that already have one, and
 * merges them into one bindable list. The constructor stores the instance in ApplicationContext,
 * starts the load without awaiting it and wires the cancel and save commands. Marking an action as
 * not required takes two steps: ActionNotRequiredBtnHandler remembers the chosen question and
 * opens the comment box, then SaveCommandHandler copies its answers with the typed reason, sends
 * them to the server when it can, stores them locally and reloads. DeleteComment does the reverse
 * by clearing the comment locally and on the server.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Models.Audit;
using Evsavik.Helpers;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos.Audits;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.ViewModel.Base;

namespace Evsavik.ViewModel.GenericAudits
{
    public class AuditActionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing store for ActionsList. LoadAuditActionsData replaces it with a fresh collection
        /// on each load and then appends to that same collection.
        /// </summary>
        private ObservableCollection<GenericQuestionModel> _actionsList;

        public AuditActionsViewModel(AuditInstanceModel auditInstance)
        {
            try
            {

                // The audit instance is kept for the whole life of the view model: the load
                // queries by it, and the save checks its AuditInstanceId before calling the
                // server.
                _auditInstance = auditInstance;
                // Stores this instance in the shared ApplicationContext before the load starts, so
                // code that reads the context during loading already finds this view model.
                ApplicationContext.AuditActionsViewModel = this;
                // The returned Task is not awaited, so the constructor finishes and the commands
                // below are assigned while the load may still be running. Load errors are caught
                // inside LoadAuditActionsData, not by this constructor's catch.
                InitializeData();
                AddCommentCancelCommand = new RelayCommand(CommentCancelCommandHandler);
                SaveCommand = new RelayCommand(SaveCommandHandler);
                // If CurrentGenericAuditsModel is null, this line throws and the catch below logs
                // it. CanConductAudit then stays false, but both commands are already assigned.
                CanConductAudit = ApplicationContext.CurrentGenericAuditsModel.CanConduct;

            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        private bool _isEditEnable;
        /// <summary>
        /// Each assignment also starts the asynchronous reopen-permission check. Because that check
        /// is async void, the setter returns before ReopenAuditVisibility is updated. Items that
        /// are already built keep the EditActionBtnVisibility value copied at conversion time.
        /// </summary>
        public bool IsEditEnable
        {
            get { return _isEditEnable; }
            set
            {
                _isEditEnable = value;
                OnPropertyChanged(nameof(IsEditEnable));
                CheckForAuditreopenVisibiity();
            }
        }

        private bool _canConductAudit;
        public bool CanConductAudit
        {
            get { return _canConductAudit; }
            set
            {
                _canConductAudit = value;
                OnPropertyChanged(nameof(CanConductAudit));
            }
        }

        private bool _reopenAuditVisibility;
        public bool ReopenAuditVisibility
        {
            get { return _reopenAuditVisibility; }
            set
            {
                _reopenAuditVisibility = value;
                OnPropertyChanged(nameof(ReopenAuditVisibility));
            }
        }

        private bool _actionsListVisibility;
        /// <summary>
        /// The setter keeps AlertVisibility as the opposite of this flag, so the alert is shown
        /// exactly when the merged list is empty after a load.
        /// </summary>
        public bool ActionsListVisibility
        {
            get { return _actionsListVisibility; }
            set
            {
                _actionsListVisibility = value;
                OnPropertyChanged(nameof(ActionsListVisibility));
                AlertVisibility = !_actionsListVisibility;
            }
        }

        private bool _alertVisibility;
        public bool AlertVisibility
        {
            get { return _alertVisibility; }
            set
            {
                _alertVisibility = value;
                OnPropertyChanged(nameof(AlertVisibility));
            }
        }

        private bool _commentControlVisibility;
        /// <summary>
        /// Set true when the user picks "action not required" for an item. Set false by cancel and
        /// by a save that passes the blank-reason check.
        /// </summary>
        public bool CommentControlVisibility
        {
            get { return _commentControlVisibility; }
            set
            {
                _commentControlVisibility = value;
                OnPropertyChanged(nameof(CommentControlVisibility));
            }
        }

        public ObservableCollection<GenericQuestionModel> ActionsList
        {
            get { return _actionsList; }
            set
            {
                _actionsList = value;
                OnPropertyChanged(nameof(ActionsList));
            }
        }

        private string _reasonOfRejection;
        private AuditInstanceModel _auditInstance;

        /// <summary>
        /// Text of the reason typed in the comment box. It is prefilled from the item's first
        /// selected answer and sent as the Comment of every copied answer on save. Cancel clears
        /// it, and so does a save that completes.
        /// </summary>
        public string ReasonofRejectingAction
        {
            get
            {
                return _reasonOfRejection;
            }
            set
            {
                _reasonOfRejection = value;
                OnPropertyChanged(nameof(ReasonofRejectingAction));
            }
        }

        public RelayCommand AddCommentCancelCommand { get; set; }
        public RelayCommand SaveCommand { get; set; }

        /// <summary>
        /// Set by ActionNotRequiredBtnHandler and read by SaveCommandHandler, so a selection must
        /// come before a save. Without one, the save loop hits a null and its catch tells the user
        /// the reason could not be saved.
        /// </summary>
        public GenericQuestionModel _genericQuestionModel;

        /// <summary>
        /// A thin wrapper. LoadAuditActionsData already catches its own errors and returns false,
        /// so this catch only sees exceptions that escape it.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                await LoadAuditActionsData();
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Builds ActionsList in two passes: pending questions first, then answered questions
        /// enriched with their action details. It returns true after a normal finish and false when
        /// any step throws. If the service returns null, ActionsList keeps its previous contents,
        /// and the visibility flag is recomputed from those contents.
        /// </summary>
        public async Task<bool> LoadAuditActionsData()
        {
            try
            {
                LoggingManager.Enter("ActionsCommandHandler");
                // Raised before the data loads and lowered on both paths. If a load throws, the
                // catch logs, clears BusyCounter and returns false.
                BusyCounter = 1;

                var auditActionsDto = new GenericAuditDetailsDto();
                auditActionsDto = await GenericAuidtInstanceLocalService.Instance.GetPendingQuestionsListFromLocal(_auditInstance);
                if (auditActionsDto != null)
                {
                    var pendingQuestions = new ObservableCollection<GenericQuestionModel>();
                    // A null or empty pending set leaves an empty collection, so ActionsList is
                    // still replaced and the earlier items disappear.
                    if (auditActionsDto.PendingActionQuestions != null && auditActionsDto.PendingActionQuestions.ToList().Count > 0)
                    {
                        foreach (var pendingQuestionDto in auditActionsDto.PendingActionQuestions)
                        {
                            // A pending question with no selected answers makes the conversion
                            // throw. The catch then returns false before ActionsList is
                            // reassigned.
                            pendingQuestions.Add(ConvertPendingQuestionDtoToModel(pendingQuestionDto));
                        }
                    }

                    // Assigning a new collection raises the property change so the view rebinds.
                    // The later Add calls go into this same collection and raise collection
                    // changes instead.
                    ActionsList = pendingQuestions;

                    // Answered questions are gathered separately and appended only after every
                    // detail lookup finishes, so the list always shows pending items ahead of
                    // answered ones.
                    var actionQuestionsModel = new ObservableCollection<GenericQuestionModel>();
                    if (auditActionsDto.ActionQuestions != null && auditActionsDto.ActionQuestions.ToList().Count > 0)
                    {
                        foreach (var actionQuestion in auditActionsDto.ActionQuestions)
                        {
                            var actionInstanceDetail = new ActionOverviewDto();
                            // One awaited local lookup per answered question, keyed by
                            // QuestionInstanceGuid and run one after another, so load time grows
                            // with the number of answered questions.
                            actionInstanceDetail = await GenericAuidtInstanceLocalService.Instance.GetActionDetails(actionQuestion.QuestionInstanceGuid);
                            var actionQuestionsmodel = ConvertActionQuestionDtoToModel(actionQuestion);

                            // When no action details are stored for the question, the item keeps
                            // only the question fields from ConvertActionQuestionDtoToModel.
                            if (actionInstanceDetail != null)
                            {
                                actionQuestionsmodel.ActionDescription = actionInstanceDetail.ActionDescription;
                                actionQuestionsmodel.ActionId = actionInstanceDetail.ActionId;
                                actionQuestionsmodel.ActionIdView = actionInstanceDetail.ActionIdView;
                                actionQuestionsmodel.ActionOwnerFullName = actionInstanceDetail.ActionOwnerFullName;
                                actionQuestionsmodel.ActionOwnerGradeId = actionInstanceDetail.ActionOwnerGradeId;
                                actionQuestionsmodel.ActionOwnerGradeName = actionInstanceDetail.ActionOwnerGradeName;
                                actionQuestionsmodel.ActionResponsibleEmpFullName = actionInstanceDetail.ActionResponsibleEmpFullName;
                                actionQuestionsmodel.ActionResponsibleEmpGradeId = actionInstanceDetail.ActionResponsibleEmpGradeId;
                                actionQuestionsmodel.ActionResponsibleEmpGradeName = actionInstanceDetail.ActionResponsibleEmpGradeName;
                                actionQuestionsmodel.ActionTipComment = actionInstanceDetail.ActionTipComment;
                                actionQuestionsmodel.ActionTitle = actionInstanceDetail.ActionTitle;
                                actionQuestionsmodel.Activities = actionInstanceDetail.Activities;
                                actionQuestionsmodel.AdditionalManagerEmails = actionInstanceDetail.AdditionalManagerEmails;
                                actionQuestionsmodel.ArchivedDate = actionInstanceDetail.ArchivedDate;
                                actionQuestionsmodel.AreaManagerEmail = actionInstanceDetail.AreaManagerEmail;
                                actionQuestionsmodel.AreaManagerFullName = actionInstanceDetail.AreaManagerFullName;
                                actionQuestionsmodel.CategoryDesc = actionInstanceDetail.CategoryDesc;
                                actionQuestionsmodel.CategoryFk = actionInstanceDetail.CategoryFk;
                                actionQuestionsmodel.CategoryIconPath = actionInstanceDetail.CategoryIconPath;
                                actionQuestionsmodel.CategoryShort = actionInstanceDetail.CategoryShort;
                                actionQuestionsmodel.CompletitionPercentage = actionInstanceDetail.CompletitionPercentage;
                                actionQuestionsmodel.ConnectedPrompts = actionInstanceDetail.ConnectedPrompts;
                                actionQuestionsmodel.CreatedByFk = actionInstanceDetail.CreatedByFk;
                                actionQuestionsmodel.CreatedByFullName = actionInstanceDetail.CreatedByFullName;
                                actionQuestionsmodel.DateDue = actionInstanceDetail.DateDue;
                                actionQuestionsmodel.EmployeeFk = actionInstanceDetail.EmployeeFk;
                                actionQuestionsmodel.EndDate = actionInstanceDetail.EndDate;
                                actionQuestionsmodel.ExternalReport = actionInstanceDetail.ExternalReport;
                                actionQuestionsmodel.ExternalReportId = actionInstanceDetail.ExternalReportId;
                                actionQuestionsmodel.FirstUpdateRequest = actionInstanceDetail.FirstUpdateRequest;
                                actionQuestionsmodel.FlagClearedDate = actionInstanceDetail.FlagClearedDate;
                                actionQuestionsmodel.Flagged = actionInstanceDetail.Flagged;
                                actionQuestionsmodel.IsFlagged = actionInstanceDetail.Flagged.HasValue ? true : false;
                                actionQuestionsmodel.FlagSetDate = actionInstanceDetail.FlagSetDate;
                                actionQuestionsmodel.HomeId = actionInstanceDetail.HomeId;
                                actionQuestionsmodel.HomeManagerEmail = actionInstanceDetail.HomeManagerEmail;
                                actionQuestionsmodel.HomeName = actionInstanceDetail.HomeName;
                                actionQuestionsmodel.IsArchived = actionInstanceDetail.IsArchived;
                                actionQuestionsmodel.KLOEDesc = actionInstanceDetail.KLOEDesc;
                                actionQuestionsmodel.KLOEIconPath = actionInstanceDetail.KLOEIconPath;
                                actionQuestionsmodel.KLOEId = actionInstanceDetail.KLOEId;
                                actionQuestionsmodel.LastUpdateRequest = actionInstanceDetail.LastUpdateRequest;
                                actionQuestionsmodel.LoggedUserEmail = actionInstanceDetail.LoggedUserEmail;
                                actionQuestionsmodel.LoggedUserFullName = actionInstanceDetail.LoggedUserFullName;
                                actionQuestionsmodel.ManagerRoleName = actionInstanceDetail.ManagerRoleName;
                                actionQuestionsmodel.OwnerFk = actionInstanceDetail.OwnerFk;
                                // Falls back to the owner's full name only when OwnerString is
                                // null. An empty string is kept as it is.
                                actionQuestionsmodel.OwnerString = actionInstanceDetail.OwnerString ?? actionInstanceDetail.ActionOwnerFullName;
                                actionQuestionsmodel.PriorityDesc = actionInstanceDetail.PriorityDesc;
                                actionQuestionsmodel.PriorityFK = actionInstanceDetail.PriorityFK;
                                actionQuestionsmodel.PriorityShort = actionInstanceDetail.PriorityShort;
                                actionQuestionsmodel.QuestionInstanceId = actionInstanceDetail.QuestionInstanceId;
                                actionQuestionsmodel.RegionName = actionInstanceDetail.RegionName;
                                actionQuestionsmodel.RelatedKloes = actionInstanceDetail.RelatedKloes;
                                // Uses the same fallback as OwnerString: the responsible
                                // employee's full name replaces ResponsibleString only when it is
                                // null.
                                actionQuestionsmodel.ResponsibleString = actionInstanceDetail.ResponsibleString ?? actionInstanceDetail.ActionResponsibleEmpFullName;
                                actionQuestionsmodel.SecondUpdateRequest = actionInstanceDetail.SecondUpdateRequest;
                                actionQuestionsmodel.StartDate = actionInstanceDetail.StartDate;
                                actionQuestionsmodel.StateDescription = actionInstanceDetail.StateDescription;
                                actionQuestionsmodel.StateDescriptionShort = actionInstanceDetail.StateDescriptionShort;
                                actionQuestionsmodel.StateFk = actionInstanceDetail.StateFk;
                                actionQuestionsmodel.StatusDescription = actionInstanceDetail.StatusDescription;
                                actionQuestionsmodel.StatusDescriptionShort = actionInstanceDetail.StatusDescriptionShort;
                                actionQuestionsmodel.StatusFk = actionInstanceDetail.StatusFk;
                                actionQuestionsmodel.ThirdUpdateRequest = actionInstanceDetail.ThirdUpdateRequest;
                                actionQuestionsmodel.TipAddedByEmployeeId = actionInstanceDetail.TipAddedByEmployeeId;
                                actionQuestionsmodel.TipAddedByEmployeeName = actionInstanceDetail.TipAddedByEmployeeName;
                                actionQuestionsmodel.TipAddedDate = actionInstanceDetail.TipAddedDate;
                                // Formats the due date as day, month and four-digit year, for
                                // example day 5 of month 3 gives "05/03/" plus the year. The "/"
                                // in the format string is replaced by the current culture's date
                                // separator. A missing due date gives an empty string.
                                actionQuestionsmodel.DateSelected = actionInstanceDetail.DateDue.HasValue ? Convert.ToDateTime(actionInstanceDetail.DateDue).ToString("dd/MM/yyyy") : string.Empty;
                                actionQuestionsmodel.CategoryFk = actionInstanceDetail.CategoryFk;
                            }
                            actionQuestionsModel.Add(actionQuestionsmodel);
                        }

                    }
                    
                    foreach (var actionQuestionModel in actionQuestionsModel)
                    {
                        ActionsList.Add(actionQuestionModel);
                    }

                }
                // True only when the list exists and has at least one item. The setter also flips
                // AlertVisibility.
                ActionsListVisibility = ActionsList != null && ActionsList.Any();
                // Lowered here on success. The catch lowers it on failure.
                BusyCounter = 0;
                LoggingManager.Exit("ActionsCommandHandler");
                return true;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                BusyCounter = 0;
                return false;
            }
        }


        /// <summary>
        /// Maps a question that still needs an action decision. The decision options are shown only
        /// when no action was suggested. IsEditEnable is copied at this moment. IsActionRecommended
        /// comes from the first selected answer: a null flag or a null first element converts to
        /// false, and an empty SelectedAnswers throws at the index. The suggested title and
        /// description are shown only when they are not blank.
        /// </summary>
        public GenericQuestionModel ConvertPendingQuestionDtoToModel(GenericQuestionDto pendingQuestionDto)
        {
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
                IsActionRecommended = Convert.ToBoolean(pendingQuestionDto.SelectedAnswers.ToList()[0]?.ActionRecommended),
                IsActionSuggested = pendingQuestionDto.IsActionSuggested,
                SuggestedActionTitle = pendingQuestionDto.SuggestedActionTitle,
                SuggestedActoionDescription = pendingQuestionDto.SuggestedActoionDescription,
                SuggestedActionTitleVisibility = !string.IsNullOrWhiteSpace(pendingQuestionDto.SuggestedActionTitle),
                SuggestedActionDescriptionVisibility = !string.IsNullOrWhiteSpace(pendingQuestionDto.SuggestedActoionDescription),
                CreateActionButtonEnable = true
            };
            return pendingQuestionModel;
        }
        /// <summary>
        /// Runs from the IsEditEnable setter. The permission is checked only when editing is off.
        /// When editing is on, ReopenAuditVisibility keeps whatever value it had before. Being
        /// async void, it logs its own errors because no caller can observe them.
        /// </summary>
        private async void CheckForAuditreopenVisibiity()
        {
            try
            {
                LoggingManager.Enter("CheckForAuditreopenVisibiity");
                if (!IsEditEnable)
                {
                    if (await PermissionsService.Instance.IsUserAccessableToTheFeature("ReOpenAudit"))
                    {
                        ReopenAuditVisibility = true;
                    }
                    else
                    {
                        ReopenAuditVisibility = false;
                    }
                }
                LoggingManager.Exit("CheckForAuditreopenVisibiity");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }


        /// <summary>
        /// The first step of marking an action as not required. It opens the comment box, prefills
        /// any comment already stored on the first selected answer (null when there are no
        /// answers), and remembers the item for SaveCommandHandler.
        /// </summary>
        public void ActionNotRequiredBtnHandler(GenericQuestionModel selectedItem)
        {
            try
            {
                CommentControlVisibility = true;
                ReasonofRejectingAction = selectedItem.SelectedAnswers.FirstOrDefault()?.Comment;
                _genericQuestionModel = selectedItem;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Maps a question whose action decision is already recorded. The first selected answer's
        /// comment chooses the detail panel: a blank comment shows the action-required details, and
        /// a non-blank one, for example "not needed", shows the not-required details and becomes
        /// the item's Comment. SelectedAnswers must hold at least one item, because the Comment
        /// assignment indexes it without a null check.
        /// </summary>
        private GenericQuestionModel ConvertActionQuestionDtoToModel(GenericQuestionDto actionQuestionDto)
        {
            var pendingQuestionModel = new GenericQuestionModel()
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
            pendingQuestionModel.ActionRequiredDetailsVisibility = string.IsNullOrWhiteSpace(actionQuestionDto.SelectedAnswers?.ToList()[0].Comment);
            pendingQuestionModel.ActionNotRequiredDetailsVisibility = !string.IsNullOrWhiteSpace(actionQuestionDto.SelectedAnswers?.ToList()[0].Comment);
            pendingQuestionModel.Comment = actionQuestionDto.SelectedAnswers.ToList()[0].Comment;
            pendingQuestionModel.EditActionBtnVisibility = IsEditEnable;
            pendingQuestionModel.QuestionInstanceGuid = actionQuestionDto.QuestionInstanceGuid;
            pendingQuestionModel.AuditInstanceGild = actionQuestionDto.AuditInstanceGild;
            return pendingQuestionModel;
        }

        /// <summary>
        /// Closes the comment box and discards the typed reason. _genericQuestionModel keeps the
        /// last selected item, so a later save without a new selection would reuse it.
        /// </summary>
        private void CommentCancelCommandHandler()
        {
            try
            {
                LoggingManager.Enter("CommentCancelCommandHandler");
                CommentControlVisibility = false;
                ReasonofRejectingAction = null;
                LoggingManager.Exit("CommentCancelCommandHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// This is async void, so exceptions cannot reach the command's caller and are handled
        /// here. A failure after this point clears BusyCounter and tells the user.
        /// </summary>
        private async void SaveCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SaveCommandHandler");
                // Raised before validation so every exit path below lowers it again.
                BusyCounter = 1;
                // A blank or whitespace-only reason stops the save before any data is touched. The
                // comment box stays open so the user can type one.
                if (string.IsNullOrWhiteSpace(ReasonofRejectingAction))
                {
                    await Helper.InformUser("Comment should not be empty");
                    BusyCounter = 0;
                    return;
                }
                // Closed before the slower network and storage calls, so the box disappears even
                // if those calls fail later.
                CommentControlVisibility = false;

                #region ReasonStore
                // Each selected answer of the remembered question is copied, with its comment
                // replaced by the typed reason and tagged with the question's GUID.
                var answerDtos = new List<AnswerDto>();

                foreach (var item in _genericQuestionModel.SelectedAnswers)
                {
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
                // Wraps the copied answers back into a question DTO that carries the remembered
                // question's fields.
                var generiauditAction = ConertModelToDto(_genericQuestionModel, answerDtos);
                #endregion
                // The server is called only when a network connection is reported and the audit
                // has a non-zero AuditInstanceId. Otherwise only the local save below runs.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                {
                    await GenericAuditService.Instance.CreateNewAction(generiauditAction);
                }
                // The local save runs after the server call. If the server call throws, the local
                // save and the reload are skipped, and the catch tells the user.
                await GenericAuidtInstanceLocalService.Instance.SaveNotRequiredActionInLocal(generiauditAction);
                // The reload rebuilds ActionsList from the local store, so the saved reason is
                // shown. It also resets BusyCounter itself.
                await LoadAuditActionsData();
                // The reason is cleared only after a save and reload that did not throw. A failed
                // save keeps the text.
                ReasonofRejectingAction = null;
                BusyCounter = 0;
                LoggingManager.Exit("SaveCommandHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                BusyCounter = 0;
                await Helper.InformUser("Reason could not be saved");
            }

        }

        /// <summary>
        /// Clears the comment on every selected answer while keeping the recommendation and
        /// suggested-action fields. Unlike the save, it calls the server without checking the
        /// network or the audit id. Failures are only logged, and ActionsList is not reloaded here.
        /// </summary>
        public async Task DeleteComment(GenericQuestionModel selectedItem)
        {
            try
            {
                var answerDtos = new List<AnswerDto>();

                foreach (var item in selectedItem.SelectedAnswers)
                {
                    var answerDto = new AnswerDto()
                    {
                        Action = item.Action,
                        AnswerDescription = item.AnswerDescription,
                        ActionCreated = item.ActionCreated,
                        ActionId = item.ActionId,
                        AnswerId = item.AnswerId,
                        AnswerSetId = item.AnswerSetId,
                        Comment = null,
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
                        ActionRecommended =  item.ActionRecommended,
                        SuggestedActionTitle = item.SuggestedActionTitle,
                        SuggestedActionDescription = item.SuggestedActionDescription
                    };
                    answerDtos.Add(answerDto);
                }
                var generiauditAction = ConertModelToDto(selectedItem, answerDtos);
                // The local delete catches its own errors, so the server call below still runs
                // when the local write fails.
                await DeleteActionCommentInLocal(selectedItem);
                await GenericAuditService.Instance.CreateNewAction(generiauditAction);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Writes only the first selected answer back to the local table, with its comment set to
        /// null. Any further selected answers are not written here. An empty SelectedAnswers throws
        /// at the index, and that error is logged and swallowed.
        /// </summary>
        private async Task DeleteActionCommentInLocal(GenericQuestionModel questionInstanceDetailsDto)
        {
            try
            {
                var selectedAnswers = new SelectedAnswersListEntity
                {
                    QuestionInstanceGuid = questionInstanceDetailsDto.QuestionInstanceGuid,
                    AnswerDescription = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].AnswerDescription,
                    Value = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].Value,
                    AnswerSetId = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].AnswerSetId,
                    ShowSubQuestion = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].ShowSubQuestion,
                    ProduceAction = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].ProduceAction,
                    HexColor = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].HexColor,
                    ShowIncorporateIntoHomeActionPlan = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].ShowIncorporateIntoHomeActionPlan,
                    AnswerId = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].AnswerId,
                    QuestionInstanceId = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].QuestionInstanceId,
                    QuestionTypeId = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].QuestionTypeId,
                    TextValue = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].TextValue,
                    ActionCreated = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].ActionCreated,
                    ActionId = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].ActionId,
                    IncorporateIntoHomeActionPlan = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].IncorporateIntoHomeActionPlan,
                    ShowScore = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].ShowScore,
                    PredefineActionCreation = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].PredefineActionCreation,
                    QuestionScoreId = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].QuestionScoreId,
                    Comment = null,
                    ActionRecommended = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].ActionRecommended,
                    SuggestedActionTitle = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].SuggestedActionTitle,
                    SuggestedActionDescription= questionInstanceDetailsDto.SelectedAnswers.ToList()[0].SuggestedActionDescription
                };
                // Insert-or-replace lets the same call work whether or not a matching row is
                // already stored.
                await LocalDatabaseService.Instance.InsertOrReplaceAsync(selectedAnswers);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Copies the question's identifying and content fields and uses the supplied answer list
        /// in place of the model's own selected answers. The view-only visibility and action-detail
        /// fields are not carried over.
        /// </summary>
        public GenericQuestionDto ConertModelToDto(GenericQuestionModel selectedaudit, List<AnswerDto> answerDto)
        {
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
            return genericQuestionDto;
        }
    }
}
