/*
 * Loads one audit instance into the page and manages the page's panels. ReloadAuditInstanceDetails
 * reads the local copy of the instance identified by _auditInstance and stores the DTO in
 * _auditInstanceDetails and the converted model in _instanceDetails. LoadAllQuestions writes its
 * question list into that model, and SaveOutcome reads _auditInstanceId and the cached DTO, so the
 * reload is expected to run before either of them. CheckComplete validates a fresh copy of the
 * instance and drives IsSubmitEnabled, which SaveOutcome refreshes in the background after an
 * outcome change. The remaining handlers switch search, impact, timeline and report panels through
 * bound visibility properties.
 */
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.Services.GenericAudit;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.Views.Audit;
using Plugin.Media;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Audit
{
    public partial class QuestionDetailWithSectionsViewModel : Base.ViewModelBase
    {
        #region COMMON

        /// <summary>
        /// Fills the header properties from the locally stored instance. Employees and residents
        /// are matched by id, and the outcome by description, in lists that must already be loaded.
        /// When a list is null or has no match, the related property keeps its previous value.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        private async Task ReloadAuditInstanceDetails(bool summaryVisibiloity = false)
        {
            try
            {                
                LoggingManager.Enter("GetInstanceAuditRelatedQuestions", _currentPage);
                // Puts the panel flags in a known state before the lookup starts, so the page
                // shows the same panels whether or not the lookup succeeds.
                ManageActionsVisibility = false;
                AuditSummaryVisibility = summaryVisibiloity;
                AuditReportVisibility = false;
                IsDiscardEnabled = true;

                // This empty DTO is replaced by the awaited result. A null result skips every
                // field update below.
                var response = new AuditInstanceDetailsDto();

                //Here getting the Audit Instance Details From Local Database.
                response = await GenericAuditLocalServices.Instance.GetAuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceGuid);

                //Here Check the response is null or not,If the response not null then  processed the response
                if (response != null)
                {
                    //Assign the response to the local variable.
                    _auditInstanceDetails = response;
                    //convert response to  model
                    _instanceDetails = ConvertAuditInstanceDtoToModel(response);
                    //Assign the local properties the Data model responose properties.
                    HomeName = _instanceDetails.HomeName;
                    CreatorName = _instanceDetails.CreatedBy;
                    // Formats as zero-padded day-month-year with dashes. SubmittedDate below uses
                    // slashes instead.
                    CreatedDate = _instanceDetails.CreatedDate.ToString("dd-MM-yyyy");
                    // The submit and finalize stacks are mutually exclusive. An editable instance
                    // shows the finalize stack, and a non-editable one shows the submit stack.
                    IsSubmitStackVisble = !_instanceDetails.IsEditable;
                    IsFinalizedStackVisble = _instanceDetails.IsEditable;
                    // The DTO's Id, not the GUID, is what SaveOutcome later sends as
                    // AuditInstanceId in the outcome change request.
                    _auditInstanceId = response.Id;
                    IsPickerEnable = _instanceDetails.IsEditable;

                    // When there is no submitted date, SubmittedDate keeps whatever text it had
                    // before.
                    if (response.SubmittedDate.HasValue)
                    {
                        var submittetDate = response.SubmittedDate.Value.ToString("dd/MM/yyyy");
                        SubmittedDate = "Submitted: " + submittetDate;
                    }

                    if (_instanceDetails.AuditedByEmployeeId.HasValue)
                    {
                        // With a null _employeeList the ?. chain yields null, so Auditor is left
                        // unchanged.
                        var val = _employeeList?.Where(x => x.Id == _instanceDetails.AuditedByEmployeeId)
                            .FirstOrDefault();
                        if (val != null)
                        {
                            Auditor = val.FullName;
                        }
                    }

                    if (_instanceDetails.AuditOutcomeStatusId.HasValue)
                    {
                        // The check is on the status id, but the match is on Description against
                        // the stored status name. OutcomeSelected receives the outcome's Name, and
                        // SaveOutcome reverses this by looking up by Name and comparing
                        // Description.
                        var outcome = _outcomeListCopy?.FirstOrDefault(x => x.Description == _instanceDetails.AuditOutcomeStatusName);
                        if (outcome != null)
                        {
                            OutcomeSelected = outcome.Name;
                        }
                    }

                    IsEditEnable = _instanceDetails.IsEditable;
                    // Taken from the application-wide generic audits model rather than from this
                    // instance.
                    CanConductAudit = ApplicationContext.CurrentGenericAuditsModel.CanConduct;

                    // Resident fields are filled only when the instance both requires a resident
                    // and has a ResidentId. A missing DateOfBirth gives null text.
                    if (_instanceDetails.RequiresResident)
                    {
                        if (_instanceDetails.ResidentId.HasValue)
                        {
                            var val = _residentsListCopy?.FirstOrDefault(x => x.Id == _instanceDetails.ResidentId);

                            if (val != null)
                            {
                                ResidentNameText = val.Name;
                                ResidentTypeText = val.ResidentTypeName;
                                DateOfBirthText = val.DateOfBirth?.ToString("dd-MM-yyyy");
                            }
                        }
                    }

                    // Same rule as for residents: both the requirement flag and an EmployeeId are
                    // needed before EmployeeNameText is set.
                    if (_instanceDetails.RequiresEmployee)
                    {
                        if (_instanceDetails.EmployeeId.HasValue)
                        {
                            var val = _employeeList?.FirstOrDefault(x => x.Id == _instanceDetails.EmployeeId);

                            if (val != null)
                            {
                                EmployeeNameText = val.FullName;
                            }
                        }
                    }

                    LoggingManager.Debug("Getting CarePlanAuditQuestions list.");
                }

                // Reapplies the start-of-load panel values, so these three flags hold when loading
                // ends, including when the response was null.
                ManageActionsVisibility = false;
                AuditSummaryVisibility = summaryVisibiloity;
                AuditReportVisibility = false;
                LoggingManager.Exit("GetInstanceAuditRelatedQuestions", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Builds the displayed question list from instance details fetched by id and GUID. Any
        /// exception is logged, and BusyCounter is reset on every path.
        /// </summary>
        public async Task LoadAllQuestions()
        {
            try
            {
                LoggingManager.Enter("LoadAllQuestions", _currentPage);
                BusyCounter = 1;
                var responseOfInstanceDetails = new AuditInstanceDetailsDto();                      
                if (_auditInstance != null)
                {
                    // A missing GUID becomes the empty GUID string so the Guid constructor gets
                    // parseable input. A non-null string in the wrong format throws and is caught
                    // below.
                    var id = _auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString();
                    var guid = new Guid(id);
                    responseOfInstanceDetails = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceId, guid);
                }


                if (responseOfInstanceDetails != null)
                    {
                        _auditInstanceDetails = responseOfInstanceDetails;
                        //.	Check if any question has SectionID in the responce.If yes that means we have to render Sections
                        // To Seperate the Sectioned Question and Single Question
                        var isSessionQuestionAvailable = _auditInstanceDetails.Questions.Any(x => x.SectionId != null) == true;
                        if (isSessionQuestionAvailable)
                        {                           
                            _auditInstanceDetails.Questions = _auditInstanceDetails.Questions.Where(x => x.SectionId != null).ToList();
                        }

                        var carePlanQuestion = _auditInstanceDetails.Questions.ToList();
                        // Reset before conversion, so a response with zero questions leaves an
                        // empty Questions collection. CarePlanAuditQuestions is not reset in that
                        // case.
                        Questions = new ObservableCollection<QuestionModel>();

                        var count = carePlanQuestion.Count;
                        if (count > 0)
                        {                            
                            CarePlanAuditQuestions = new List<QuestionModel>();
                            CarePlanAuditQuestions = carePlanQuestion.Select(ConvertQuestionDtoToModel).ToList();
                            // Writes into _instanceDetails, which ReloadAuditInstanceDetails sets,
                            // so this relies on that reload having run first.
                            _instanceDetails.CarePlanQuestions = CarePlanAuditQuestions;
                            Questions = new ObservableCollection<QuestionModel>(CarePlanAuditQuestions);
                        }
                    }

                BusyCounter = 0;
                LoggingManager.Exit("LoadAllQuestions", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Decides whether the audit can be submitted, using a freshly fetched copy of the
        /// instance. Checks run in this order: required questions, their subquestions, pending
        /// action questions, then auditor and outcome. The first failure returns false. Every
        /// non-exception path sets IsSubmitEnabled to the result.
        /// </summary>
        public async Task<bool> CheckComplete()
        {
            try
            {
                LoggingManager.Enter("CheckComplete", _currentPage);
                var response = await GenericAuditService.Instance.GetAuditInstanceDetails(_auditInstance.AuditInstanceId, true);
                var validation = true;

                // Applies the same section filter as LoadAllQuestions, so only the questions that
                // are displayed get validated.
                var questionSection = response.Questions.Any(x => x.SectionId != null) == true;
                if (questionSection)
                {
                    response.Questions = response.Questions.Where(x => x.SectionId != null).ToList();
                }

                // HERE CHECKING THE MANDATORY QUESTIONS ANSWERED OR NOT.IF ANSWERED,THEN CHECK WHETHER THE QUESTION HAS SUBQUESTIONS.
                foreach (var item in response.Questions)
                {
                    //if query is mandatory
                    if (item.IsAnswerRequired)
                    {
                        // A required question with null or empty SelectedAnswers fails. Questions
                        // that are not required, and their subquestions, are never checked.
                        if (item.SelectedAnswers == null || item.SelectedAnswers.Count() < 1)
                        {
                            validation = false;
                            IsSubmitEnabled = validation;
                            return validation;
                        }

                        // HERE CHECKING THE  QUESTIONS HAS SUBQUESTIONS.IF YES,THEN CHECKING EACH SUB QUESTION SELECTED ANSWER IS NOT NULL AND COUNT > 0. 
                        // RETURN VALIDATION = FALSE.ELSE VALIDTAION = TRUE.
                        var  answerList = item.SelectedAnswers?.FirstOrDefault();
                        // Only the first selected answer decides whether subquestions must be
                        // answered.
                        if (answerList != null)
                        {
                            //  CHECKING INSTEAD OF DIRECT PASSING STATMENT,FOR THE FIRST TIME THE  PRODUCE ACTION OF ANSWERS IS NULL,SO CHECKING NULL VALUES.    
                            if (answerList.ProduceAction == false && answerList.ShowSubQuestion == true)
                            {
                                // Every subquestion must have at least one selected answer. One
                                // empty subquestion fails the whole check.
                                foreach (var SubQuestionList in item.SubQuestions)
                                {
                                    if (SubQuestionList.SelectedAnswers == null || SubQuestionList.SelectedAnswers.Count() < 1)
                                    {
                                        validation = false;
                                        IsSubmitEnabled = validation;
                                        return validation;
                                    }
                                }
                            }
                        }

                    }
                }

                // HERE CHECKING THE PENDING QUSTIONS ARE NOT NULL,THEN CHECKING EACH QUESTIONS IS NOT EMPTY. RETURN VALIDATION = FALSE.
                if (response.PendingActionQuestions != null && response.PendingActionQuestions.Count() > 0)
                {
                    // Each pending question passes if its first selected answer has an action
                    // created or a non-blank comment. For example, no action and a comment of only
                    // spaces fails.
                    foreach (var pendingQuestion in response.PendingActionQuestions)
                    {
                        if (pendingQuestion.SelectedAnswers.ToList()[0].ActionCreated == false && string.IsNullOrWhiteSpace(pendingQuestion.SelectedAnswers.ToList()[0].Comment))
                        {
                            validation = false;
                            IsSubmitEnabled = validation;
                            return validation;
                        }
                    }
                }

                // HERE CHECKING THE REQUIRED FIELDS EMPLOYEE ID AND  OUTCOME ID HAS VALUES BEFORE SUBMIT , IF THE OUTCOME ID IS VISIBLE.
                if (!(response.AuditedByEmployeeId.HasValue) || (AuditRatingVisibility && !(response.AuditOutcomeStatusId.HasValue)))
                {
                    validation = false;
                    IsSubmitEnabled = validation;
                    return validation;
                }
                IsSubmitEnabled = validation;
                LoggingManager.Exit("CheckComplete", _currentPage);
                return validation;
            }
            catch (Exception ex)
            {
                // On an exception the result is false, but IsSubmitEnabled keeps its previous
                // value.
                LoggingManager.Error(ex);
                return false;
            }
        }




        #endregion

        #region Search/CancelSearch & Other Command handlers

        /// <summary>
        /// Shows the search box and hides the search icon. CancelCommandHandler reverses both
        /// flags.
        /// </summary>
        private void SearchCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SearchCommandHandler", _currentPage);
                IsSearchImageVisibility = false;
                IsSearchVisibility = true;
                LoggingManager.Exit("SearchCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private void CancelCommandHandler()
        {
            LoggingManager.Enter("CancelCommandHandler", _currentPage);
            IsSearchImageVisibility = true;
            IsSearchVisibility = false;
            LoggingManager.Exit("CancelCommandHandler", _currentPage);
        }

        /// <summary>
        /// Applies the timeline filter through SearchTimeLine before closing the panel that
        /// TimeLineCmdHandler opens.
        /// </summary>
        private void TimeLineDoneCmdHandler()
        {
            try
            {
                LoggingManager.Enter("TimeLineDoneCmdHandler", _currentPage);
                SearchTimeLine();
                TimeLineFilterVisibility = false;
                LoggingManager.Exit("TimeLineDoneCmdHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }

        /// <summary>
        /// Filters the displayed Actions from the master list _actionsCopy. Clearing and re-adding
        /// in place keeps the same collection instance that the view is bound to.
        /// </summary>
        private void SearchHandler()
        {
            try
            {
                LoggingManager.Enter("SearchHandler", _currentPage);
                // When Actions is empty, even non-empty search text goes to the reset branch,
                // which restores the full list.
                if (!string.IsNullOrEmpty(SearchText) && Actions?.Count > 0)
                {
                    // Case-insensitive prefix match. For example, "fi" matches "Fire drill" but
                    // not "Check fire".
                    var listOfActions = _actionsCopy.Where(x => x.Action.ToLower().StartsWith(SearchText.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                    // When nothing matches, Actions is left as it was, so the previous results
                    // stay visible.
                    if (listOfActions.Count > 0)
                    {
                        Actions.Clear();
                        foreach (var item in listOfActions)
                        {
                            Actions.Add(item);
                        }
                    }
                }
                else
                {
                    // With empty search text or no current actions, Actions is reset to every
                    // item from _actionsCopy.
                    Actions?.Clear();
                    foreach (var responseAction in _actionsCopy)
                    {
                        Actions.Add(responseAction);
                    }
                }
                LoggingManager.Exit("SearchHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private void ImapactsCmdHandler()
        {
            try
            {
                LoggingManager.Enter("ImapactsCmdHandler", _currentPage);
                // Opens the impact picker. RiskImpactPopOverCmdHandler and
                // VillagedPopOverCancelCmdHandler close it.
                ImapactControlVisibility = true;
                LoggingManager.Exit("ImapactsCmdHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private void RiskImpactPopOverCmdHandler()
        {
            try
            {
                LoggingManager.Enter("RiskImpactPopOverCmdHandler", _currentPage);
                // Builds a comma-separated list by prefixing each item with a comma and then
                // removing the first character. For example, ["A","B"] becomes ",A,B" and then
                // "A,B".
                var returntrue = new StringBuilder();
                foreach (var img in ImpactSelectedList)
                {
                    returntrue.Append(",");
                    returntrue.Append(img);
                }
                // With nothing selected, ImapactsSelected keeps its previous text.
                if (returntrue.Length > 0)
                {
                    returntrue.Remove(0, 1);
                    ImapactsSelected = returntrue.ToString();
                }
                // Produces text such as "Selected 2 Out of 5".
                Selectedimpacts = "Selected " + ImpactSelectedList.Count() + " Out of " + ImpactsList.Count().ToString();

                ImapactControlVisibility = false;
                LoggingManager.Exit("RiskImpactPopOverCmdHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }


        /// <summary>
        /// Closes the impact picker without touching the selection summary text.
        /// </summary>
        private void VillagedPopOverCancelCmdHandler()
        {
            try
            {
                ImapactControlVisibility = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }

        private void TimeLineCmdHandler()
        {
            try
            {
                LoggingManager.Enter("TimeLineCmdHandler", _currentPage);
                TimeLineFilterVisibility = true;
                LoggingManager.Exit("TimeLineCmdHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }

        #endregion

        #region FilterActions

        private async void FilterOnlyActionsCommandHandler()
        {
        }

        #endregion

        # region AuditReport

        /// <summary>
        /// Shows the PDF report for the instance. It is declared async void as a command handler,
        /// so every exception is caught inside. It requires a network connection and a local row
        /// with a non-zero Id, since an Id of 0 means the report is treated as not synchronized.
        /// </summary>
        public async void ViewAuditReportCommandHandler()
        {
            try
            {
                LoggingManager.Enter("ViewAuditReportCommandHandler", _currentPage);
                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helper.InformUser("You cannot see report in offline");
                    return;
                }

                // Getting TheInstanceId by AuditInstanceGuid
                var instanceObject = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable
                    .Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync();

                // The local row is matched by AuditInstanceGuid. Its server Id is what the
                // download and the file name use.
                if (instanceObject.Id == 0)
                {
                    await Helper.InformUser("It seems the report is not synchronized.So you cannot view this report");
                    return;
                }


                // Toggle Button Changed Time This Method causing to call multiple time,lack of interaction with the app,to avoid that we used spinner. 
                BusyCounter = 1;
                // The tab buttons stay disabled and BusyCounter stays set until the download
                // finishes. Both are restored on success and in the catch block.
                IsActionsButtonEnabled = false;
                IsQuestionsButtonEnabled = false;
                IsSummaryButtonEnabled = false;

                ActionsColour = Color.Transparent;
                QuestionsColour = Color.Transparent;
                IsSummaryColour = Color.Transparent;
                ReportColor = Color.White;

                AuditDetailsVisibility = false;
                QuestionsVisibility = false;
                IsResidentDetailsVisibility = false;
                ManageActionsVisibility = false;
                AuditSummaryVisibility = false;
                AuditReportVisibility = true;

                // A new GUID for each view gives every download a distinct file name.
                var uniqueString = Guid.NewGuid().ToString();

                await FileManager.DownloadAuditPdfDocumentsAsync(instanceObject.Id, OnlyActionsReportToggle, uniqueString);

                // The path is built from the same id, unique string and toggle passed to the
                // download. For example, id 42 with the toggle false gives "42-<guid>False.pdf",
                // because a bool formats as "False".
                AuditReportUri = FileManager.GetFilePathFromRoot(instanceObject.Id + "-" + uniqueString + OnlyActionsReportToggle + ".pdf");

                // Only one platform-specific report view is visible at a time: iOS uses the iOS
                // view, and every other platform uses the Android view.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    AuditIOSReportVisibility = true;
                    AuditAndroidReportVisibility = false;
                }
                else
                {
                    AuditIOSReportVisibility = false;
                    AuditAndroidReportVisibility = true;
                }

                IsActionsButtonEnabled = true;
                IsQuestionsButtonEnabled = true;
                IsSummaryButtonEnabled = true;
                BusyCounter = 0;
                LoggingManager.Exit("ViewAuditReportCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                // Restores the buttons and the busy state. The panel flags stay on the report
                // view.
                IsActionsButtonEnabled = true;
                IsQuestionsButtonEnabled = true;
                IsSummaryButtonEnabled = true;
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        #endregion

        #region SaveOutcome
        /// <summary>
        /// Saves the selected outcome when it differs from the stored one. It sends the change to
        /// the server when online, updates the local row in the background, re-runs CheckComplete
        /// in the background and shows a toaster. The summary reload runs whenever an outcome is
        /// selected, even if nothing changed.
        /// </summary>
        public async Task SaveOutcome()
        {
            try
            {
                LoggingManager.Enter("SaveOutcome", _currentPage);
                BusyCounter = 1;
                if (OutcomeSelected != null)
                {
                    if (_auditInstanceDetails == null)
                    {
                        // Falls back to the local copy when no reload has cached the DTO yet.
                        _auditInstanceDetails = await GenericAuditLocalServices.Instance.GetAuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceGuid);
                    }
                    var selectedOutcome = _outcomeListCopy.FirstOrDefault(x => x.Name == OutcomeSelected);
                    if (selectedOutcome != null)
                    {
                        // The stored status name holds the outcome's Description. Re-selecting the
                        // current outcome therefore skips the server call, the local write and the
                        // toaster.
                        if (_auditInstanceDetails.AuditOutcomeStatusName != selectedOutcome?.Description)
                        {
                            var changeOutcome = new ChangeAuditInstanceVMDto
                            {
                                AuditInstanceId = _auditInstanceId,
                                AuditOutcomeStatusId = selectedOutcome.Id
                            };

                            //update the value in the SQLite as well; this we are doing becuase when user click and change any answer before loading the screen properly this will over-write that change.
                            if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _instanceDetails.Id != 0)
                            {
                                await GenericAuditService.Instance.SaveOutcome(changeOutcome);
                            }

                            // Not awaited, so SaveOutcome carries on and shows the toaster before
                            // the local write finishes. Errors from the write are only logged.
                            Task.Run(async () =>
                            {
                                try
                                {
                                    var instance = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable.Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid)
                                        .FirstOrDefaultAsync();

                                    instance.AuditOutcomeStatusId = selectedOutcome.Id;
                                    instance.AuditOutcomeStatusName = selectedOutcome.Description;
                                    await LocalDatabaseService.Instance.UpdateAsync(instance);
                                }
                                catch (Exception ex)
                                {
                                    LoggingManager.Error(ex);
                                }

                            });

                            if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                            {
                                // Recomputes IsSubmitEnabled against the new outcome without
                                // holding up the save.
                                Task.Run(async () =>
                                {
                                    try
                                    {
                                        await CheckComplete();
                                    }
                                    catch (Exception ex)
                                    {
                                        LoggingManager.Error(ex);
                                    }
                                });
                            }


                            
                            await SaveToaster();
                           
                        }
                    }

                    // The summary reload runs on the thread pool and is not awaited.
                    Task.Run(() =>
                        LoadSummaryData());
                }
                BusyCounter = 0;
                LoggingManager.Exit("SaveOutcome", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
                // Exceptions from the lookup, the server call or the toaster end here with a
                // message to the user.
                await Helper.InformUser("The outcome could not be saved.");
            }

        }
        #endregion
    }
}
