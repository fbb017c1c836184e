/*
 * Builds the due-status views of one audit type's actions. The constructor wires three tab
 * commands and starts InitializeData in the background. InitializeData loads soft labels, and then
 * AllQuestions reads the actions and converts each DTO into a display model with priority, due-day
 * text and a due-type code. AllQuestions also splits the actions whose StatusFk is not 4 into Over
 * Due, Due Now and Not Due lists, and builds a grouped list. The tab handlers later point Actions
 * at one of those lists and move the highlight colour between three bars. Action comments are
 * fetched and stored locally on a separate unawaited task.
 */
using Evsavik.Controls;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Audit
{
    public class TaskDetailsViewModel : ViewModelBase
    {
        private Xamarin.Forms.Color _isDueNowColour;
        private Xamarin.Forms.Color _isNotDueColour;
        private string _title;
        private Xamarin.Forms.Color _isOverDueColour;
        private string _noActionsAlertMessage;
        private List<ActionOverviewModel> _notDueQuestions;
        private List<ActionOverviewModel> _overDueQuestions;
        private List<ActionOverviewModel> _questions;
        private List<ActionOverviewModel> _dueNowQuestions;
        private List<GroupedActionOverviewModel> _groupedQuestionList;
        private bool _isDueNowQuestionsVisible;
        private bool _isNotDueQuestionsVisible;
        private bool _isOverDueQuestionsVisible;
        private bool _actionsListVisibility;
        private bool _alertMessageVisibility;
        /// <summary>
        /// This is the audit chosen by the caller. Its GenericAuditTypeId selects which actions are
        /// read, and it is copied onto each converted model as GenericTypeId.
        /// </summary>
        private readonly GenericAuditsModel _selectedAudit;
        public TaskDetailsViewModel(GenericAuditsModel selectedAuidt, string title)
        {
            try
            {
                LoggingManager.Enter(nameof(TaskDetailsViewModel) + '-' + "Constructor");
                // Each command shows one due list: it swaps Actions, the empty-list message and
                // the bar highlight.
                OverDueCommand = new RelayCommand(OverDueCommandHandler);
                DueNowCommand = new RelayCommand(DueNowCommandHandler);
                NotDueCommand = new RelayCommand(NotDueCommandHandler);
                _selectedAudit = selectedAuidt;
                Title = title;
                // InitializeData is not awaited, so the constructor returns before any list
                // exists. The three due lists and GroupedActionsList stay null until AllQuestions
                // assigns them.
                Task.Run(InitializeData);
                LoggingManager.Exit(nameof(TaskDetailsViewModel) + '-' + "Constructor");
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        public RelayCommand NotDueCommand { get; set; }

        public RelayCommand DueNowCommand { get; set; }

        public RelayCommand OverDueCommand { get; set; }

        public Xamarin.Forms.Color IsDueNowColour
        {
            get => _isDueNowColour;
            set
            {
                _isDueNowColour = value;
                OnPropertyChanged(nameof(IsDueNowColour));
            }
        }

        public Xamarin.Forms.Color IsNotDueColour
        {
            get => _isNotDueColour;
            set
            {
                _isNotDueColour = value;
                OnPropertyChanged(nameof(IsNotDueColour));
            }
        }

        public Xamarin.Forms.Color IsOverDueColour
        {
            get => _isOverDueColour;
            set
            {
                _isOverDueColour = value;
                OnPropertyChanged(nameof(IsOverDueColour));
            }
        }

        public string NoActionsAlertMessage
        {
            get => _noActionsAlertMessage;
            set
            {
                _noActionsAlertMessage = value;
                OnPropertyChanged(nameof(NoActionsAlertMessage));
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public List<ActionOverviewModel> NotDueQuestions
        {
            get => _notDueQuestions;
            set
            {
                _notDueQuestions = value;
                OnPropertyChanged(nameof(NotDueQuestions));
            }
        }

        public List<ActionOverviewModel> OverDueQuestions
        {
            get => _overDueQuestions;
            set
            {
                _overDueQuestions = value;
                OnPropertyChanged(nameof(OverDueQuestions));
            }
        }

        /// <summary>
        /// Holds whichever due list a tab command last selected. It is assigned the same list
        /// instance, not a copy.
        /// </summary>
        public List<ActionOverviewModel> Actions
        {
            get => _questions;
            set
            {
                _questions = value;
                OnPropertyChanged(nameof(Actions));
            }
        }

        public List<ActionOverviewModel> DueNowQuestions
        {
            get => _dueNowQuestions;
            set
            {
                _dueNowQuestions = value;
                OnPropertyChanged(nameof(DueNowQuestions));
            }
        }

        /// <summary>
        /// Filled by AllQuestions with one group per distinct due-type code. Groups left empty
        /// after filtering are removed, and the rest are ordered by ActionTypeId, so Not Due (1)
        /// comes before Due Now (2) and Over Due (3).
        /// </summary>
        public List<GroupedActionOverviewModel> GroupedActionsList
        {
            get => _groupedQuestionList;
            set
            {
                _groupedQuestionList = value;
                OnPropertyChanged(nameof(GroupedActionsList));
            }
        }

        /// <summary>
        /// LoadQuestionsVisibility sets these three flags together, and each tab handler leaves
        /// exactly one of them true.
        /// </summary>
        private bool IsDueNowQuestionsVisible
        {
            get => _isDueNowQuestionsVisible;
            set
            {
                _isDueNowQuestionsVisible = value;
                OnPropertyChanged(nameof(IsDueNowQuestionsVisible));
            }
        }

        private bool IsNotDueQuestionsVisible
        {
            get => _isNotDueQuestionsVisible;
            set
            {
                _isNotDueQuestionsVisible = value;
                OnPropertyChanged(nameof(IsNotDueQuestionsVisible));
            }
        }

        private bool IsOverDueQuestionsVisible
        {
            get => _isOverDueQuestionsVisible;
            set
            {
                _isOverDueQuestionsVisible = value;
                OnPropertyChanged(nameof(IsOverDueQuestionsVisible));
            }
        }

        public bool ActionsListVisibility
        {
            get => _actionsListVisibility;
            set
            {
                _actionsListVisibility = value;
                OnPropertyChanged(nameof(ActionsListVisibility));
            }
        }
        public bool AlertMessageVisibility
        {
            get => _alertMessageVisibility;
            set
            {
                _alertMessageVisibility = value;
                OnPropertyChanged(nameof(AlertMessageVisibility));
            }
        }

        /// <summary>
        /// Rebuilds every action list for the selected audit type and then decides whether the
        /// grouped list or the alert message is shown. An exception after the reset below leaves
        /// the empty lists in place and is only logged.
        /// </summary>
        public async Task AllQuestions()
        {
            try
            {
                LoggingManager.Enter(nameof(AllQuestions));
                var actionsModel = new List<ActionOverviewModel>();
                var actions = new List<ActionOverviewDto>();

                // The remote request is made only when a connection is reported. The local-store
                // read on the next statement runs in either case.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    actions =await GenericAuditService.Instance.GetActionsBasedOnAuditTypeId(
                        ApplicationContext.CurrentHomeId, _selectedAudit.GenericAuditTypeId);
                actions = await GenericAuditLocalServices.Instance.GetAuditActionsFromLocal(_selectedAudit
                    .GenericAuditTypeId);
                // The lists are reset to empty before filtering. When no actions are read, the
                // handlers and the Count check further down then see empty lists rather than null.
                OverDueQuestions = new List<ActionOverviewModel>();
                DueNowQuestions = new List<ActionOverviewModel>();
                NotDueQuestions = new List<ActionOverviewModel>();
                GroupedActionsList = new List<GroupedActionOverviewModel>();
                if (actions != null && actions.Count > 0)
                {
                    foreach (var action in actions)
                    {
                        actionsModel.Add(ConvertActionsDtoToModel(action));

                    }
                    // Runs without being awaited. For each action it fetches the comments from the
                    // service and, when there are any, stores them locally under the action's
                    // ActionGuid. The lists built here do not depend on its outcome.
                    Task.Run(async () =>
                    {
                        foreach (var action in actions)
                        {
                            var response = await GenericAuditService.Instance.GetSelectedActionComments(action.ActionId);
                            if (response.Count > 0)
                            {
                                await GenericAuditLocalServices.Instance.LoadActionCommentsInLocal(response,
                                    action.ActionGuid);
                            }

                        }
                    });

                    // Compares calendar dates only and skips StatusFk 4. An action due yesterday
                    // at 23:00 is overdue, and one due at any time today is Due Now. An action
                    // with no DateDue matches none of the three comparisons, so it appears in no
                    // due list.
                    OverDueQuestions = actionsModel.Where(x => x.StatusFk != 4 && x.DateDue?.Date < DateTime.Now.Date)
                        .ToList();
                    DueNowQuestions = actionsModel.Where(x => x.StatusFk != 4 && x.DateDue?.Date == DateTime.Now.Date)
                        .ToList();
                    NotDueQuestions = actionsModel.Where(x => x.StatusFk != 4 && x.DateDue?.Date > DateTime.Now.Date)
                        .ToList();
                    if (actionsModel != null)
                    {
                        if (actionsModel?.Count>0)
                        {
                            // Groups by the DueTypeId set in ConvertActionsDtoToModel.
                            // ConvertDtoToModel then removes StatusFk 4 members and names each
                            // group. For example, three overdue actions that all have StatusFk 4
                            // yield an Over Due group with Count 0.
                            List<GroupedActionOverviewModel> groupedQuestionList = actionsModel?.GroupBy(x => x.DueTypeId)
                                .Select(ConvertDtoToModel).ToList();
                            if (groupedQuestionList != null && groupedQuestionList.Count > 0)
                            {
                                var orderedList = groupedQuestionList.OrderBy(x => x.ActionTypeId).ToList();
                                var newGroupedActionsList = new List<GroupedActionOverviewModel>();
                                if (orderedList?.Count > 0)
                                {
                                    foreach (var groupedQuestion in orderedList)
                                    {
                                        // Empty groups are dropped here, so a due type with no
                                        // remaining actions gets no header in the grouped view.
                                        if (groupedQuestion.Count > 0)
                                        {
                                            newGroupedActionsList.Add(groupedQuestion);
                                        }
                                    }
                                }
                                GroupedActionsList = newGroupedActionsList.OrderBy(x => x.ActionTypeId).ToList();
                            }
                        }
                    }
                }
                    // The message is always set, and AlertMessageVisibility alone decides whether
                    // it appears. It appears exactly when no non-empty group survived, which
                    // includes the case where no actions were read.
                    NoActionsAlertMessage = "No actions are available for the selected Audit.";
                    ActionsListVisibility = GroupedActionsList.Count > 0;
                    AlertMessageVisibility = !ActionsListVisibility;
                    LoggingManager.Exit(nameof(AllQuestions));
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Turns one due-type group into a titled list. Keys 3, 2 and 1 get the names Over Due, Due
        /// Now and Not Due with a matching ActionTypeId. Any other key, such as actions whose
        /// DueTypeId was never set, keeps the model's default name and id. On an exception it
        /// returns null instead of a group.
        /// </summary>
        private GroupedActionOverviewModel ConvertDtoToModel(IGrouping<int, ActionOverviewModel> arg)
        {
            try
            {
                var groupedAction = new GroupedActionOverviewModel();
                foreach (var action in arg.Where(x => x.StatusFk != 4))
                {
                    groupedAction.Add(action);
                }
                if (arg.Key == 3)
                {
                    groupedAction.ActionTypeName = "Over Due";
                    groupedAction.ActionTypeId = 3;
                }
                else if (arg.Key == 2)
                {
                    groupedAction.ActionTypeName = "Due Now";
                    groupedAction.ActionTypeId = 2;
                }
                else if (arg.Key == 1)
                {
                    groupedAction.ActionTypeName = "Not Due";
                    groupedAction.ActionTypeId = 1;
                }
                return groupedAction;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// The order matters: soft labels load first, then AllQuestions fills the lists, and only
        /// then is a bar highlighted. BusyCounter brackets the whole sequence.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter(nameof(TaskDetailsViewModel) + '-' + nameof(InitializeData));
                BusyCounter = 1;
                await LoadConfiguredSoftLabels();
                await AllQuestions();
                // Highlights the Due Now bar at start-up. Actions and the private visibility flags
                // are left unset until a tab command runs.
                LoadBarColors(Xamarin.Forms.Color.Transparent, Xamarin.Forms.Color.FromHex("#17a8f1"), Xamarin.Forms.Color.Transparent);
                BusyCounter = 0;
                LoggingManager.Exit(nameof(TaskDetailsViewModel) + '-' + nameof(InitializeData));
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Every tab handler follows the same pattern. It highlights its own bar with the shared
        /// blue and clears the other two, points Actions at its list, sets its empty-list message,
        /// and shows either the list or the message. It expects AllQuestions to have assigned
        /// DueNowQuestions, because a null list makes the Count read throw into the catch below.
        /// </summary>
        private void DueNowCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(DueNowCommandHandler));
                LoadBarColors(Xamarin.Forms.Color.Transparent, Xamarin.Forms.Color.FromHex("#17a8f1"), Xamarin.Forms.Color.Transparent);
                Actions = DueNowQuestions;
                NoActionsAlertMessage = "No Due Now actions available for the selected Audit";
                ActionsListVisibility = DueNowQuestions.Count > 0;
                AlertMessageVisibility = !ActionsListVisibility;
                LoadQuestionsVisibility(false, true, false);
                LoggingManager.Exit(nameof(DueNowCommandHandler));
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Follows the same pattern as DueNowCommandHandler, with the highlight on the third bar
        /// and NotDueQuestions as the source.
        /// </summary>
        private void NotDueCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(NotDueCommandHandler));
                LoadBarColors(Xamarin.Forms.Color.Transparent, Xamarin.Forms.Color.Transparent, Xamarin.Forms.Color.FromHex("#17a8f1"));
                Actions = NotDueQuestions;
                NoActionsAlertMessage = "No Not Due actions available for the selected Audit";
                ActionsListVisibility = NotDueQuestions.Count > 0;
                AlertMessageVisibility = !ActionsListVisibility;
                LoadQuestionsVisibility(false, false, true);
                LoggingManager.Exit(nameof(NotDueCommandHandler));
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Follows the same pattern as DueNowCommandHandler, with the highlight on the first bar
        /// and OverDueQuestions as the source.
        /// </summary>
        private void OverDueCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(OverDueCommandHandler));
                LoadBarColors(Xamarin.Forms.Color.FromHex("#17a8f1"), Xamarin.Forms.Color.Transparent, Xamarin.Forms.Color.Transparent);
                Actions = OverDueQuestions;
                NoActionsAlertMessage = "No Overdue actions available for the selected Audit";
                ActionsListVisibility = OverDueQuestions.Count > 0;
                AlertMessageVisibility = !ActionsListVisibility;
                LoadQuestionsVisibility(true, false, false);
                LoggingManager.Exit(nameof(OverDueCommandHandler));
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// The arguments are in the order over due, due now, not due, which every caller follows
        /// when passing the one blue colour.
        /// </summary>
        private void LoadBarColors(Xamarin.Forms.Color overDueColor, Xamarin.Forms.Color dueNowColor,
            Xamarin.Forms.Color notDueColor)
        {
            try
            {
                LoggingManager.Enter(nameof(LoadBarColors));
                IsOverDueColour = overDueColor;
                IsDueNowColour = dueNowColor;
                IsNotDueColour = notDueColor;
                LoggingManager.Exit(nameof(LoadBarColors));
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// The arguments follow the same over due, due now, not due order as LoadBarColors.
        /// </summary>
        private void LoadQuestionsVisibility(bool overDueQuestionsVisibility, bool dueNowQuestionsVisibility,
            bool notDueQuestionsVisibility)
        {
            try
            {
                LoggingManager.Enter(nameof(LoadQuestionsVisibility));
                IsOverDueQuestionsVisible = overDueQuestionsVisibility;
                IsDueNowQuestionsVisible = dueNowQuestionsVisibility;
                IsNotDueQuestionsVisible = notDueQuestionsVisibility;
                LoggingManager.Exit(nameof(LoadQuestionsVisibility));
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Copies the DTO field by field and adds display values derived from PriorityDesc, DateDue
        /// and Flagged. FlagImage is the red flag when Flagged converts to true.
        /// IsLessonsLearntAdded is true only when LessonsLearnt contains a non-whitespace
        /// character.
        /// </summary>
        private ActionOverviewModel ConvertActionsDtoToModel(ActionOverviewDto actionOverview)
        {
            var actionOverviewModel = new ActionOverviewModel()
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
                FlagImage = Convert.ToBoolean(actionOverview.Flagged) ? "redflag.png" : "flag.png",
                ActionGuid = actionOverview.ActionGuid,
                GenericTypeId = _selectedAudit.GenericAuditTypeId,
                LevelId = actionOverview.LevelId,
                LessonsLearnt = actionOverview.LessonsLearnt,
                IsCqcBreach = actionOverview.IsCqcBreach,
                IsLessonsLearntAdded = !string.IsNullOrEmpty(actionOverview.LessonsLearnt) && !string.IsNullOrWhiteSpace(actionOverview.LessonsLearnt),
            };
            // DueTypeId uses calendar dates, so a due time later today gives 2, while
            // GetDueDaysColor compares full times and still returns Green for it. A null DateDue
            // fails all three tests and leaves DueTypeId unassigned, so the action joins the group
            // keyed by that default value.
            if (actionOverview.DateDue?.Date < DateTime.Now.Date)
            {
                actionOverviewModel.DueTypeId = 3;
            }
            else if (actionOverview.DateDue?.Date == DateTime.Now.Date)
            {
                actionOverviewModel.DueTypeId = 2;
            }
            else if (actionOverview.DateDue?.Date > DateTime.Now.Date)
            {
                actionOverviewModel.DueTypeId = 1;
            }

            return actionOverviewModel;
        }
        /// <summary>
        /// Any text other than exactly Low or Medium maps to H, including null or a different case
        /// such as low.
        /// </summary>
        private string GetPriorityLabel(string priority)
        {
            return priority == "Low" ? "L" : priority == "Medium" ? "M" : "H";

        }
        /// <summary>
        /// Uses the same exact matching as GetPriorityLabel, so null or unknown priorities are Red.
        /// </summary>
        private string GetPriorityLabelColor(string priority)
        {
            return priority == "Low" ? $"Green" : priority == "Medium" ? "Orange" : "Red";
        }
        /// <summary>
        /// Returns Green while the due moment is still ahead, even later today, Orange only when it
        /// passed earlier today, and Red for earlier days. With the time now at 10:00, a due time
        /// of 15:00 today is Green and 09:00 today is Orange.
        /// </summary>
        private string GetDueDaysColor(DateTime dueDate)
        {
            return dueDate > DateTime.Now ? $"Green" : dueDate.Date == DateTime.Now.Date ? $"Orange" : $"Red";
        }
        /// <summary>
        /// TimeSpan.Days truncates toward zero, so partial days are dropped. A due time of tomorrow
        /// at 06:00, seen at 20:00 today, is 10 hours away and reads due in 0 days.
        /// </summary>
        private string GetDueDays(DateTime dueDate)
        {
            // This test comes before the same-day test, so a due time later today reaches this
            // branch and reads due in 0 days rather than due today.
            if (dueDate > DateTime.Now)
            {
                var dueDays = (dueDate - DateTime.Now);
                string daysCount = dueDays.Days.ToString();
                // The span is positive here, so there is no minus sign to replace. The replacement
                // only matters in the overdue branch.
                daysCount = daysCount.Replace('-', ' ');
                return $"due in " + daysCount + " days";
            }
            // Reached only when the due time is at or before now on today's date.
            if (dueDate.Date == DateTime.Now.Date)
            {
                return "due today";
            }
            if (dueDate < DateTime.Now)
            {
                var dueDays = (dueDate - DateTime.Now);
                // A due time three days and two hours ago gives Days -3. Replacing the minus with
                // a space produces " 3 days overdue" with a leading space. A due time of yesterday
                // at 23:00, seen at 08:00, gives 0 days overdue.
                string daysCount = dueDays.Days.ToString();
                daysCount = daysCount.Replace('-', ' ');
                return daysCount + " days overdue";
            }
            return null;
        }
    }
}
