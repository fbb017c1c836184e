/*
 * Supplies the audit screen's bindable state: dozens of show, hide and enable flags that each
 * raise a change notification, the section and question lists, the command properties, and the
 * first load of data. InitializeData starts loading soft labels in the background, loads the
 * audit's questions, pushes the selected folder's details to the UI, and then waits for the
 * labels. LoadAllSections turns section DTOs into section models and marks each one complete or
 * not against the audit instance details stored locally. LoadAllSectionQuestions flattens one
 * section's questions and their sub-questions into QuestionsList. CheckForSectionCompletion
 * applies the completion rules and also stores the instance details it was given in the shared
 * _auditInstanceDetails field.
 */
using Evsavik.Controls;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.GenericAudit;
using Evsavik.ViewModel.Base;
using Evsavik.Views.GenericAudits;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Evsavik.ViewModel.GenericAudits
{
    public partial class GenericAuditViewModel : ViewModelBase
    {
        /// <summary>
        /// Most properties below follow the same pattern: store the value, then raise
        /// OnPropertyChanged with a literal name. That name must match the property name exactly,
        /// including spellings such as IsResidentsSeleted and IsFinalizedStackVisble, or bound
        /// views stop refreshing. No setter compares the old and new values, so assigning the same
        /// value still raises a notification.
        /// </summary>
        public bool RiskDetailsOfCurrentAuditVisibility
        {
            get { return this._riskDetailsOfCurrentAuditVisibility; }
            set
            {
                _riskDetailsOfCurrentAuditVisibility = (value);
                OnPropertyChanged("RiskDetailsOfCurrentAuditVisibility");
            }
        }
        public bool IsRiskEnable
        {
            get { return this._isRiskenable; }
            set
            {
                _isRiskenable = value;
                OnPropertyChanged("IsRiskEnable");
            }
        }
        public bool NoPreviousRiskVisibility
        {
            get { return this._noPreviousRiskVisibility; }
            set
            {
                _noPreviousRiskVisibility = value;
                OnPropertyChanged("NoPreviousRiskVisibility");
            }
        }
        public bool IsResidentsSeleted
        {
            get { return this._isResidentSelected; }
            set
            {
                _isResidentSelected = value;
                OnPropertyChanged("IsResidentsSeleted");
            }
        }
        public bool SectionsPopUpVisibility
        {
            get { return this._sectionsPopUpVisibility; }
            set
            {
                _sectionsPopUpVisibility = value;
                OnPropertyChanged("SectionsPopUpVisibility");
            }
        }
        public bool AuditRatingVisibility
        {
            get { return this._auditRatingVisibility; }
            set
            {
                _auditRatingVisibility = value;
                OnPropertyChanged("AuditRatingVisibility");
            }
        }
        public bool RiskRequiredVisibility
        {
            get { return this._riskRequiredVisibility; }
            set
            {
                _riskRequiredVisibility = value;
                OnPropertyChanged("RiskRequiredVisibility");
            }
        }
        /// <summary>
        /// An auto-property that raises no change notification, so a view bound to it only sees the
        /// value present when the binding reads it.
        /// </summary>
        public bool ShowKloes { get; set; }
        public bool CurrentAuditRatingVisibility
        {
            get { return this._currentAuditRatingVisibility; }
            set
            {
                _currentAuditRatingVisibility = value;
                OnPropertyChanged("CurrentAuditRatingVisibility");
            }
        }

        public bool NoRiskDetailsAlertForCurrentAuditVisibility
        {
            get { return this._noRiskAlertForCurrentAuditVisibility; }
            set
            {
                _noRiskAlertForCurrentAuditVisibility = value;
                OnPropertyChanged("NoRiskDetailsAlertForCurrentAuditVisibility");
            }
        }
        public bool NoratingAlertForCurrentAuditVisibility
        {
            get { return this._noRatingAlertForCurrentAuditVisibility; }
            set
            {
                _noRatingAlertForCurrentAuditVisibility = value;
                OnPropertyChanged("NoratingAlertForCurrentAuditVisibility");
            }
        }
        public bool NoRiskDetailsAlertForPrevoiusAuditVisibility
        {
            get { return this._noRiskAlertForPreviousAuditVisibility; }
            set
            {
                _noRiskAlertForPreviousAuditVisibility = value;
                OnPropertyChanged("NoRiskDetailsAlertForPrevoiusAuditVisibility");
            }
        }
        /// <summary>
        /// Backed by _noRatingAlertForPreviousAuditVisibility, while
        /// NoratingAlertForCurrentAuditVisibility uses the current-audit field. The two public
        /// names differ only by the case of one letter, so bindings must use the exact spelling.
        /// </summary>
        public bool NoRatingAlertForCurrentAuditVisibility
        {
            get { return this._noRatingAlertForPreviousAuditVisibility; }
            set
            {
                _noRatingAlertForPreviousAuditVisibility = value;
                OnPropertyChanged("NoRatingAlertForCurrentAuditVisibility");
            }
        }
        public bool PreviousratingDetailsVisibility
        {
            get { return this._previousratingDetailsVisibility; }
            set
            {
                _previousratingDetailsVisibility = value;
                OnPropertyChanged("PreviousratingDetailsVisibility");
            }
        }
        public bool AuditIOSReportVisibility
        {
            get { return this._auditIOSReportVisibility; }
            set
            {
                _auditIOSReportVisibility = value;
                OnPropertyChanged("AuditIOSReportVisibility");
            }
        }
        public bool AuditAndroidReportVisibility
        {
            get { return this._auditAndroidReportVisibility; }
            set
            {
                _auditAndroidReportVisibility = value;
                OnPropertyChanged("AuditAndroidReportVisibility");
            }
        }

        public bool CommentControlVisibility
        {
            get { return _commentControlVisibility; }
            set
            {
                _commentControlVisibility = value;
                OnPropertyChanged("CommentControlVisibility");
            }
        }
        public bool AuditDetailsVisibility
        {
            get { return _auditDetailsVisibility; }
            set
            {
                _auditDetailsVisibility = value;
                OnPropertyChanged("AuditDetailsVisibility");
            }
        }
        public bool NewEmployeeVisibility
        {
            get { return _newEmployeeVisibility; }
            set
            {
                _newEmployeeVisibility = value;
                OnPropertyChanged("NewEmployeeVisibility");
            }
        }
        public bool EmployeeSelectionVisibility
        {
            get { return _employeeSelectionVisibility; }
            set
            {
                _employeeSelectionVisibility = value;
                OnPropertyChanged("EmployeeSelectionVisibility");
            }
        }

        public bool AlertVisibility
        {
            get { return _alertVisibility; }
            set
            {
                _alertVisibility = value;
                OnPropertyChanged("AlertVisibility");
            }
        }
        /// <summary>
        /// Showing the actions list always hides the alert, and hiding the list shows it. For
        /// example, assigning true leaves AlertVisibility false. Setting AlertVisibility directly
        /// afterwards overrides this pairing until this setter runs again.
        /// </summary>
        public bool ActionsListVisibility
        {
            get { return _actionsListVisibility; }
            set
            {
                _actionsListVisibility = value;
                OnPropertyChanged("ActionsListVisibility");
                // Runs after this property's own notification, so the view sees the list change
                // first and the alert change second.
                AlertVisibility = !_actionsListVisibility;
            }
        }

        public bool AuditReportVisibility
        {
            get { return _auditReportVisibility; }
            set
            {
                _auditReportVisibility = value;
                OnPropertyChanged("AuditReportVisibility");
            }
        }

        public bool IsQuestionsButtonEnabled
        {
            get { return _isQuestionsButtonEnabled; }
            set
            {
                _isQuestionsButtonEnabled = value;
                OnPropertyChanged("IsQuestionsButtonEnabled");
            }
        }

        public bool IsActionsButtonEnabled
        {
            get { return _isActionsButtonEnabled; }
            set
            {
                _isActionsButtonEnabled = value;
                OnPropertyChanged("IsActionsButtonEnabled");
            }
        }

        public bool IsSummaryButtonEnabled
        {
            get { return _isSummaryButtonEnabled; }
            set
            {
                _isSummaryButtonEnabled = value;
                OnPropertyChanged("IsSummaryButtonEnabled");
            }
        }

        public bool IsReportButtonEnabled
        {
            get { return _isReportButtonEnabled; }
            set
            {
                _isReportButtonEnabled = value;
                OnPropertyChanged("IsReportButtonEnabled");
            }
        }

        public bool IsOverAllCommentBtnenable
        {
            get { return _isOverAllCommentEnable; }
            set
            {
                _isOverAllCommentEnable = value;
                OnPropertyChanged("IsOverAllCommentBtnenable");
            }
        }

        public bool IsResidentSelectionEnabled
        {
            get { return _isResidentSelectionEnabled; }
            set
            {
                _isResidentSelectionEnabled = value;
                OnPropertyChanged("IsResidentSelectionEnabled");
            }
        }
        public bool IsSelectResidentVisibility
        {
            get { return _isSelectResidentVisibility; }
            set
            {
                _isSelectResidentVisibility = value;
                OnPropertyChanged("IsSelectResidentVisibility");
            }
        }
        public bool IsResidentPickerVisibility
        {
            get { return _isResidentPickerVisibility; }
            set
            {
                _isResidentPickerVisibility = value;
                OnPropertyChanged("IsResidentPickerVisibility");
            }
        }
        public bool ManageActionsVisibility
        {
            get { return _manageActionsVisibility; }
            set
            {
                _manageActionsVisibility = value;
                OnPropertyChanged("ManageActionsVisibility");
            }
        }
        public bool TimeLineFilterVisibility
        {
            get { return _timeLineFilterVisibility; }
            set
            {
                _timeLineFilterVisibility = value;
                OnPropertyChanged("TimeLineFilterVisibility");
            }
        }

        public bool ResidentSelectionVisibility
        {
            get { return _residentSelectionVisibility; }
            set
            {
                _residentSelectionVisibility = value;
                OnPropertyChanged("ResidentSelectionVisibility");
            }
        }
        /// <summary>
        /// The notification for this property is raised before its dependent values change. False
        /// also hides the time edit control and relabels the submit button "Audit Submitted". True
        /// restores "Submit Audit" but does not show the time edit control again.
        /// </summary>
        public bool IsEditEnable
        {
            get => _isEditEnable;
            set
            {
                this._isEditEnable = value;
                OnPropertyChanged("IsEditEnable");

                if (!IsEditEnable)
                {
                    IsTimeEditVisible = false;
                    this.SubmitAuditString = "Audit Submitted";
                }
                else
                {
                    this.SubmitAuditString = "Submit Audit";
                }
            }
        }

        public bool CanConductAudit
        {
            get => _canConductAudit;
            set
            {
                this._canConductAudit = value;
                OnPropertyChanged("CanConductAudit");
            }
        }
        public bool ReopenAuditVisibility
        {
            get => _reopenAuditVisibility;
            set
            {
                this._reopenAuditVisibility = value;
                OnPropertyChanged("ReopenAuditVisibility");
            }
        }
        public bool IsEmployeeDetailsVisibility
        {
            get => _isEmployeeDetailsVisibility;
            set
            {
                this._isEmployeeDetailsVisibility = value;
                OnPropertyChanged("IsEmployeeDetailsVisibility");
            }
        }
        public bool IsSelectEmployeeVisibility
        {
            get => _isSelectEmployeeVisibility;
            set
            {
                this._isSelectEmployeeVisibility = value;
                OnPropertyChanged("IsSelectEmployeeVisibility");
            }
        }
        public bool IsSubmitEnabled
        {
            get => _isSubmitEnabled;
            set
            {
                this._isSubmitEnabled = value;
                OnPropertyChanged("IsSubmitEnabled");
            }
        }

        public bool IsDiscardEnabled
        {
            get => _isDiscardEnabled;
            set
            {
                this._isDiscardEnabled = value;
                OnPropertyChanged("IsDiscardEnabled");
            }
        }

        public bool IsFinalizedStackVisble
        {
            get { return _isFinalizedStackVisble; }
            set
            {
                _isFinalizedStackVisble = value;
                OnPropertyChanged("IsFinalizedStackVisble");
            }
        }
        public bool IsSubmitStackVisble
        {
            get { return _isSubmitStackVisble; }
            set
            {
                _isSubmitStackVisble = value;
                OnPropertyChanged("IsSubmitStackVisble");
            }
        }
        public bool TimeLineAlertVisibility
        {
            get { return _timelineAlertVisibility; }
            set
            {
                _timelineAlertVisibility = value;
                OnPropertyChanged("TimeLineAlertVisibility");
            }
        }

        public bool IsPickerEnable
        {
            get { return _isPickerEnable; }
            set
            {
                _isPickerEnable = value;
                OnPropertyChanged("IsPickerEnable");
            }
        }

        public bool ActionTimeLineListVisibility
        {
            get { return _actionTimeLineListVisibility; }
            set
            {
                _actionTimeLineListVisibility = value;
                OnPropertyChanged("ActionTimeLineListVisibility");
            }
        }

        public bool IsSaveCommentEnabled
        {
            get { return _isSaveCommentEnabled; }
            set
            {
                _isSaveCommentEnabled = value;
                OnPropertyChanged("IsSaveCommentEnabled");
            }
        }

        public bool QuestionsVisibility
        {
            get { return _questionVisibility; }
            set
            {
                _questionVisibility = value;
                OnPropertyChanged("QuestionsVisibility");
            }
        }

        public bool IsResidentDetailsVisibility
        {
            get { return _isResidentDetailsVisibility; }
            set
            {
                _isResidentDetailsVisibility = value;
                OnPropertyChanged("IsResidentDetailsVisibility");
            }
        }

        public bool NewResidentVisibility
        {
            get { return _newResidentVisibility; }
            set
            {
                _newResidentVisibility = value;
                OnPropertyChanged("NewResidentVisibility");
            }
        }

        public bool IsSearchImageVisibility
        {
            get { return _searchImageVisiblity; }
            set
            {
                _searchImageVisiblity = value;
                OnPropertyChanged("IsSearchImageVisibility");
            }
        }

        public bool IsSearchVisibility
        {
            get { return _searchvisibility; }
            set
            {
                _searchvisibility = value;
                OnPropertyChanged("IsSearchVisibility");
            }
        }

        public bool AuditSummaryVisibility
        {
            get { return _summaryVisibility; }
            set
            {
                _summaryVisibility = value;
                OnPropertyChanged("AuditSummaryVisibility");
            }
        }

        public bool IsNAButtonVisibility
        {
            get { return _isNAButtonVisibility; }
            set
            {
                _isNAButtonVisibility = value;
                OnPropertyChanged("IsNAButtonVisibility");
            }
        }

        public bool ImapactControlVisibility
        {
            get { return _impactsVisibility; }
            set
            {
                _impactsVisibility = value;
                OnPropertyChanged("ImapactControlVisibility");
            }
        }

        public bool AuditSummaryTimeLineControlVisibility
        {
            get { return _auditSummaryTimeLineControlVisibility; }
            set
            {
                _auditSummaryTimeLineControlVisibility = value;
                OnPropertyChanged("AuditSummaryTimeLineControlVisibility");
            }
        }
        public bool EditDeleteVisibility
        {
            get => _editDeleteVisibility;
            set
            {
                _editDeleteVisibility = value;
                OnPropertyChanged("EditDeleteVisibility");
            }
        }

        public bool AuditRatingQuestionVisibility
        {
            get { return _auditRatingQuestionVisibiity; }
            set
            {
                _auditRatingQuestionVisibiity = value;
                OnPropertyChanged("AuditRatingQuestionVisibility");
            }
        }
        public List<QuestionModel> SubQuestions
        {
            get { return _subQuestions; }
            set
            {
                _subQuestions = value;
                OnPropertyChanged("SubQuestions");
            }
        }
        public List<SectionDto> Sections
        {
            get { return _sections; }
            set
            {
                _sections = value;
                OnPropertyChanged("Sections");
            }
        }
        public List<SectionDto> AllAvailableSections
        {
            get { return _allAvailableSections; }
            set
            {
                _allAvailableSections = value;
                OnPropertyChanged("AllAvailableSections");
            }
        }
        /// <summary>
        /// Each assignment, including one with unchanged text, notifies and then reruns
        /// SearchImpacts synchronously inside the setter. Typing one character therefore triggers
        /// one search.
        /// </summary>
        public string ImpactsearchText
        {
            get
            {
                return _impactsearchText;
            }
            set
            {
                _impactsearchText = value;
                OnPropertyChanged("ImpactsearchText");
                SearchImpacts();
            }
        }

        /// <summary>
        /// The command properties have public setters and raise no notification, so a view binds to
        /// whichever instance is assigned before the binding is read.
        /// </summary>
        public AsyncRelayCommand FilterFoldersCommand { get; set; }

        public RelayCommand TimeLineFilterCommand { get; set; }
        public RelayCommand TimeLineFilterDoneCommand { get; set; }
        public RelayCommand SelectAllFiltersCommand { get; set; }
        public RelayCommand ClearAllFiltersCommand { get; set; }
        public RelayCommand CustomTimeLineFilterCancelCommand { get; set; }
        public RelayCommand SubmitCommand { get; set; }
        public RelayCommand DiscardAuditCommand { get; set; }
        public AsyncRelayCommand SaveOverAllCommand { get; set; }
        public RelayCommand SaveCommand { get; set; }
        public RelayCommand AddCommentCancelCommand { get; set; }
        public RelayCommand ImpactsCommand { get; set; }

        public RelayCommand ClearAllImpactsCommand { get; set; }
        public RelayCommand SelectAllImpactsCommand { get; set; }
        public RelayCommand RiskImapctsPopOverControlDoneCommand { get; set; }
        public RelayCommand ReopenAuditCommand { get; set; }


        public RelayCommand EditTimePeriodCommand { set; get; }
        public RelayCommand SaveTimePeriodCommand { set; get; }
        public RelayCommand CancelTimePeriodCommand { set; get; }
        public RelayCommand GoToHomeCommand { get; set; }
        public RelayCommand VillagedPopOverCancelCommand { get; set; }

        public AuditQuestionsView AuditQuestionsView { get; set; }
        public EditTimePeriodPopupControl EditTimePeriodPopupControl { get; set; }

        /// <summary>
        /// Sets the busy counter for the whole load and clears it on both success and failure.
        /// Loading soft labels overlaps with question loading, and any exception from either path
        /// is logged instead of propagated.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                BusyCounter = 1;
                // Starts the soft-label load without awaiting it, so it runs alongside the
                // question load and is awaited only at the end.
                Task configuredSoftLabels = LoadConfiguredSoftLabels();
                ApplicationContext.IsFromQuestionsPage = true;
                // Resetting to an empty list makes the next LoadAllSections call capture its
                // section list as the full set of available sections.
                AllAvailableSections = new List<SectionDto>();
                await LoadAuditRelatedQuestions();
                LoadSelectedFolderDetailsToUI();
                // Waiting here means a failure in the label load surfaces now and reaches the
                // catch below. If an earlier step throws, this task is left running and is not
                // awaited.
                await configuredSoftLabels;
                BusyIndicatorMessage = string.Empty;
                BusyCounter = 0;
            }
            catch (Exception ex)
            {
                // On any failure the busy message and counter are still cleared, so the screen
                // does not stay stuck showing the busy indicator.
                LoggingManager.Error(ex);
                BusyIndicatorMessage = string.Empty;
                BusyCounter = 0;
            }
        }

        /// <summary>
        /// Rebuilds Sections and SectionsList from the supplied DTOs, marks each section's
        /// completion against the locally stored instance details, then picks the first section and
        /// sizes the section stack. The nested try blocks log any error and still return normally,
        /// so callers never see an exception.
        /// </summary>
        public async Task LoadAllSections(List<SectionDto> sections)
        {
            try
            {
                LoggingManager.Enter(nameof(LoadAllSections));
                try
                {
                    // Sections is replaced on every call, even when the input is null or empty.
                    // SectionsList is only replaced when the input has items.
                    Sections = new List<SectionDto>();
                    if (sections != null && sections.ToList().Count > 0)
                    {
                        SectionsList = new List<GenericAuditSectionModel>();
                        var SectionsListInternal = new List<GenericAuditSectionModel>();
                        // Read once, before the loop, and shared by every section's completion
                        // check. A null instance GUID string falls back to Guid.Empty. A malformed
                        // one makes Guid.Parse throw, which the inner catch logs, leaving Sections
                        // empty.
                        var auditInstanceDetails = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceId, Guid.Parse(_auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString()));
                        foreach (SectionDto selectedSection in sections)
                        {
                            Sections.Add(selectedSection);
                             // Assigns the same list object, not a copy. The sections added to
                             // Sections on later passes and later calls therefore also appear in
                             // AllAvailableSections until it is reassigned.
                             if(AllAvailableSections.Count==0)
                                {
                                    AllAvailableSections=Sections;
                                }
                            // Name and Description fall back on each other, so a section with only
                            // one of them set shows the same text in both places. A null TabId
                            // becomes 0.
                            var section = new GenericAuditSectionModel
                            {
                                Id = selectedSection.Id,
                                Name = selectedSection.Name ?? selectedSection.Description,
                                Description = selectedSection.Description ?? selectedSection.Name,
                                IsActive = selectedSection.IsActive,
                                TabId = selectedSection.TabId.GetValueOrDefault(),
                                TabName = selectedSection.TabName,
                                Instructions = selectedSection.Instructions,
                                IsSectionCompleted = false,
                                FolderId = selectedSection.FolderId,
                                ActionId = selectedSection.ActionId,
                                ActionGuid = selectedSection.ActionGuid,
                                Comment = selectedSection.Comment,
                                ActionRules = selectedSection.ActionRules
                            };
                            // Every section begins as incomplete and is then set from
                            // CheckForSectionCompletion. An error during that check also yields
                            // false.
                            section.IsSectionCompleted = CheckForSectionCompletion(section, auditInstanceDetails);
                            SectionsListInternal.Add(section);
                        }
                        // The finished list is published in one assignment. While the awaited
                        // instance load was running, bindings saw the empty list assigned above.
                        SectionsList = SectionsListInternal;
                    }
                    // When the input was empty, this test runs against whatever SectionsList held
                    // before the call. The section panel can therefore stay visible with old
                    // entries.
                    if (SectionsList != null && SectionsList.Count > 0)
                    {
                        // Prefers Description over Name, which is the reverse of the order
                        // LoadAllSectionQuestions uses for SelectedSection.
                        SelectedSection = SectionsList[0].Description ?? SectionsList[0].Name;
                        // The height grows by 5 per section. For example, 4 sections give 20 and a
                        // single section gives 5.
                        SectionsStackHeight = SectionsList.Count * 5;
                        SectionsVisibility = true;
                    }
                    else
                    {
                        SectionsVisibility = false;
                    }
                }
                catch (Exception ex)
                {
                    // The exit log below still runs after an error caught here, because this catch
                    // does not leave the method.
                    LoggingManager.Error(ex);
                }

                LoggingManager.Exit(nameof(LoadAllSections));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Reloads the instance details from local storage on every call, then builds QuestionsList
        /// for one section as a flat list in which each main question is followed by its
        /// sub-questions. When the section has no questions and a folder is selected, the view
        /// reloads with the existing QuestionsList instead.
        /// </summary>
        public async Task LoadAllSectionQuestions(int sectionId, GenericAuditSectionModel genericAuditSectionModel = null)
        {
            try
            {
                // Only a passed section model updates the selected section name, on both the view
                // model and the shared questions view, with Name taking priority over Description.
                // A call with just an id leaves the current selection label unchanged.
                if (genericAuditSectionModel != null)
                {
                    SelectedSection = genericAuditSectionModel.Name ?? genericAuditSectionModel.Description;
                    ApplicationContext.AuditQuestionsView.SelectedSectionName = SelectedSection;
                }
                // A null instance GUID string becomes Guid.Empty. A malformed one throws and is
                // logged by the catch below.
                var auditInstanceDetails = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceId,  Guid.Parse(_auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString()));

                // If the instance has no questions at all, nothing changes: QuestionsList keeps
                // its previous contents and the view is not told to reload.
                if (auditInstanceDetails.Questions != null && auditInstanceDetails.Questions.ToList().Count > 0)
                {
                    var questions = auditInstanceDetails.Questions
                        .Where(x => x.SectionId == sectionId).ToList();
                    if (questions.Count > 0)
                    {
                        List<QuestionModel> allQuestions = new List<QuestionModel>();
                        // Produces the order parent, then its children, then the next parent. For
                        // example, Q1 with sub-questions S1 and S2 followed by Q2 gives Q1, S1,
                        // S2, Q2.
                        foreach (var question in questions.Select(ConvertQuestionDtoToModel).ToList())
                        {
                            allQuestions.Add(question);
                            if (question.SubQuestions != null)
                            {
                                // A parent that has sub-questions is first marked as not a main
                                // question. The pass below sets the flag to true again for every
                                // question without a ParentId.
                                question.IsMainQuestionquestion = false;
                                var subQuestions = question.SubQuestions.Select(ConvertQuestionDtoToModel).ToList();
                                allQuestions.AddRange(subQuestions);
                            }
                        }
                        // This pass decides the final flag: every entry lacking a ParentId counts
                        // as a main question, whatever was set during flattening. Entries that
                        // have a ParentId keep the flag they were given.
                        allQuestions.Where(x => !x.ParentId.HasValue)?.ToList().ForEach(x => x.IsMainQuestionquestion = true);
                        // Distinct removes repeats using QuestionModel's equality. When that
                        // equality is reference equality, only repeats of the same object are
                        // dropped.
                        QuestionsList = allQuestions.Distinct().ToList();
                    }
                    else
                    {
                        // Passes QuestionsList as it stands, which still holds the previously
                        // shown questions, so the view redraws them rather than clearing them.
                        if (ApplicationContext.SelectedAuditSectionFolder != null && questions.Count == 0)
                        {
                            ApplicationContext.AuditQuestionsView.LoadAllQuestionsToUIFromViewModel(QuestionsList,true,false);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// A section counts as complete only when every required question in it, and the
        /// sub-questions its answers call for, have at least one selected answer. A section with no
        /// questions, or an instance with no questions, is complete. Any exception, such as a null
        /// Questions collection or a null AnswerType, is logged and makes the section count as
        /// incomplete.
        /// </summary>
        private bool CheckForSectionCompletion(GenericAuditSectionModel section, AuditInstanceDetailsDto instanceDetails)
        {
            try
            {
                LoggingManager.Enter(nameof(CheckForSectionCompletion));
                // Stores the details in a shared field as a side effect, so after LoadAllSections
                // runs the field holds the instance details read for that load.
                _auditInstanceDetails = instanceDetails;
                if (instanceDetails.Questions.ToList().Count > 0)
                {
                    var sectionQuestions = instanceDetails.Questions.Where(x => x.SectionId == section.Id).ToList();
                    foreach (var question in sectionQuestions)
                    {
                        // An unanswered question that is not MultiAnswer is skipped when it is
                        // optional and fails the section when it is required. The type comparison
                        // ignores case. An unanswered MultiAnswer question is not rejected here;
                        // it still goes through the sub-question checks below.
                        if (question.SelectedAnswers == null || !question.SelectedAnswers.Any())
                        {
                            if (question.AnswerType.ToLower() != "MultiAnswer".ToLower())
                            {
                                if (question.IsAnswerRequired == false)
                                {
                                    continue;
                                }
                                return false;
                            }
                        }
                        // When the parent is required, every one of its sub-questions must have an
                        // answer, whatever answer the parent has. For example, a required Q1 whose
                        // sub-question S2 has no selection makes the section incomplete.
                        foreach (var subQuestion in question.SubQuestions?.ToList() ?? new List<QuestionInstanceDetailsDto>())
                        {
                            if (question.IsAnswerRequired
                                && (subQuestion.SelectedAnswers == null || !subQuestion.SelectedAnswers.Any()))
                            {
                                return false;
                            }
                        }
                        // Only the first selected answer is looked at. When it produces no action
                        // but shows sub-questions, every sub-question must be answered, even under
                        // an optional parent. A null answer leaves both conditions false and skips
                        // this check.
                        AnswerListDto selectedAnswer = question.SelectedAnswers?.FirstOrDefault();
                        if (selectedAnswer?.ProduceAction == false && selectedAnswer?.ShowSubQuestion == true && question.SubQuestions != null && question.SubQuestions.ToList().Count > 0)
                        {
                            foreach (var subQuestion in question.SubQuestions)
                            {
                                if (subQuestion.SelectedAnswers == null || !subQuestion.SelectedAnswers.Any())
                                {
                                    return false;
                                }
                            }
                        }

                    }
                }              
                LoggingManager.Exit(nameof(CheckForSectionCompletion));
                // The exit log is written only on this path. The early false returns leave the
                // method without logging the exit.
                return true;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Errors never propagate out of this method: the caller receives false, so the
                // section shows as incomplete.
                return false;
            }
        }
    }
}
