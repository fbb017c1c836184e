/*
 * Shows and edits one action handed in by the caller. The constructor stores the action, the
 * navigation and a refresh delegate, creates the commands, then queues InitializeData on the main
 * thread. InitializeData loads the details and picker lists, the comments, the change timeline and
 * the related accidents. KLOE selection runs in a popup over three lists: Kloes from the service,
 * an unfiltered model copy, and the shown list that search narrows. Saving maps display text back
 * to ids through the action filters captured at the end of loading, sends the update to the server
 * when online, writes it locally, then refreshes and pops the page. Archiving goes straight
 * through for completed actions; otherwise it first asks for a comment.
 */
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Evsavik.Models.HomeVisit;
using Evsavik.Helpers;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Evsavik.Dtos.HomeVisit;
using Evsavik.Controls;
using Evsavik.Services;
using System.Text;
using Evsavik.Services.Local;
using Evsavik.Dtos;
using Evsavik.Common;

namespace Evsavik.ViewModel.HomeVisit
{
    public class ActionsTabbedViewModel : ViewModelBase
    {
        #region Properties
        private string _actionTitle;
        private string _actionId;
        private string _dueFlag;
        private string _createdDate;
        private string _shortDescription;
        private string _comment;
        private string _priority;
        private string _homeName;
        private string _category;
        private string _selectedKloeText;
        private string _selectedOwnerName;
        private string _ownerName;
        private string _selectedResponsibleEmployee;
        private string _responsibleEmployee;
        private string _actionStatus;
        private string _tips;
        private string _tipUpdatedEmployeeName;
        private string _relatedKloes;
        private string _kloeSearchText;
        private string _archiveComment;

        /// <summary>
        /// Set by DoneCommandHandler from SelectedKloes.Count(); only a count above zero produces
        /// the "n of m selected" text.
        /// </summary>
        private int _selectedKleoCount;

        private double _actionCommentsListHeight;

        private bool _isCommnetsAvailable;
        private bool _isOwnerOutOfList;
        private bool _isEmployeeOutOfList;
        private bool _kloeVisibility;
        private bool _isArchiveButtonsVisible;
        private bool _isCommentPopupVisibility;

        private DateTime _dueDate;

        private ObservableCollection<ActionCommentModel> _commentsList;

        /// <summary>
        /// Backing store of SelectedKloes; because it is public, code that writes it directly
        /// bypasses the property and raises no SelectedKloes change notification.
        /// </summary>
        public List<AuditKLOE> _selectedKloes;
        /// <summary>
        /// Backing store of RelatedKloeToList, the section list shown in the KLOE popup; a search
        /// replaces it with only the matching sections.
        /// </summary>
        private List<SectionKloesModel> _relatedKloeList;
        /// <summary>
        /// Backing store of RelatedKloeToListCopy, the unfiltered sections rebuilt from Kloes.
        /// Select all and the total count in DoneCommandHandler read this list, so they cover every
        /// KLOE whatever the search text.
        /// </summary>
        private List<SectionKloesModel> _relatedKloeListCopy;

        private ObservableCollection<AccidentGeneralDetailsModel> _relatedAccidentsList;

        private List<ActionTimelineModel> _actionTimelineList;
        private List<string> _categoryList;
        private List<string> _priorityList;
        private List<string> _ownersList;
        private List<string> _employeesList;
        private List<string> _actionStatusList;
        private List<string> _homeList;

        /// <summary>
        /// Section DTOs from GetSectionKloes. Every rebuild of the two section lists starts here
        /// through ConvertDtoToModel, which sets TickMarkVisibility to false on each KLOE it copies
        /// in, so a rebuild also clears the tick marks.
        /// </summary>
        public List<SectionKloesDto> Kloes { get; set; }

        public AsyncRelayCommand AddCommentCommand { get; set; }
        public AsyncRelayCommand KloeCommand { get; set; }
        public AsyncRelayCommand SelectAllCommand { get; set; }
        public AsyncRelayCommand CancelSelectionCommand { get; set; }
        public AsyncRelayCommand ClosePopUpCommand { get; set; }
        public AsyncRelayCommand DoneCommand { get; set; }
        public AsyncRelayCommand UpdateActionCommand { get; set; }
        public AsyncRelayCommand DiscardCommand { get; set; }
        public AsyncRelayCommand ArchiveActionCommand { get; set; }
        public AsyncRelayCommand CancelArchiveActionCommand { get; set; }
        public AsyncRelayCommand CloseCommentPopUpCommand { get; set; }

        /// <summary>
        /// Delegate supplied by the caller and awaited after a successful archive or update; the
        /// update path awaits it before the page is popped, the archive paths after.
        /// </summary>
        private readonly Func<Task> _refreshLists;
        /// <summary>
        /// The action the page was opened for; its fields seed the editable properties and its
        /// ActionDto supplies the id used by the save, comment and archive calls.
        /// </summary>
        private readonly ActionsModel _selectedAction;
        private INavigation _navigation;
        /// <summary>
        /// Null until InitializeData completes; UpdateActionCommandHandler maps category, priority,
        /// employee and status text back to ids through its lists.
        /// </summary>
        private ActionPlanViewFiltersDto _actionPlanViewFiltersDto;

        private bool _relatedAccidentsListVisibility;
        private bool _alertVisibility;

        /// <summary>
        /// Set to true when related accidents load; no code in this class sets it back to false.
        /// </summary>
        public bool RelatedAccidentsListVisibility
        {
            get { return _relatedAccidentsListVisibility; }
            set
            {
                _relatedAccidentsListVisibility = value;
                OnPropertyChanged("RelatedAccidentsListVisibility");
            }
        }

        /// <summary>
        /// True when the related accidents call returns nothing, false when it returns at least one
        /// item.
        /// </summary>
        public bool AlertVisibility
        {
            get { return _alertVisibility; }
            set
            {
                _alertVisibility = value;
                OnPropertyChanged("AlertVisibility");
            }
        }
        public string ActionTitle
        {
            get { return _actionTitle; }
            set
            {
                _actionTitle = value;
                OnPropertyChanged("ActionTitle");
            }
        }

        public string ActionId
        {
            get { return _actionId; }
            set
            {
                _actionId = value;
                OnPropertyChanged("ActionId");
            }
        }

        public string DueFlag
        {
            get { return _dueFlag; }
            set
            {
                _dueFlag = value;
                OnPropertyChanged("DueFlag");
            }
        }

        public string ShortDescription
        {
            get { return _shortDescription; }
            set
            {
                _shortDescription = value;
                OnPropertyChanged("ShortDescription");
            }
        }

        public string CreatedDate
        {
            get { return _createdDate; }
            set
            {
                _createdDate = value;
                OnPropertyChanged("CreatedDate");
            }
        }

        public string ArchiveComment
        {
            get { return _archiveComment; }
            set
            {
                _archiveComment = value;
                OnPropertyChanged("ArchiveComment");

                // Any text with a non-whitespace character shows the archive buttons, while null,
                // an empty string or only spaces hide them.
                if (!string.IsNullOrWhiteSpace(ArchiveComment))
                {
                    IsArchiveButtonsVisible = true;
                }
                else
                {
                    IsArchiveButtonsVisible = false;
                }
            }
        }

        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                OnPropertyChanged("Comment");

                // IsCommnetsAvailable follows the text the same way, so clearing Comment after a
                // post turns it back to false.
                if (string.IsNullOrWhiteSpace(Comment))
                {
                    IsCommnetsAvailable = false;
                }
                else
                {
                    IsCommnetsAvailable = true;
                }
            }
        }

        public string Priority
        {
            get { return _priority; }
            set
            {
                _priority = value;
                OnPropertyChanged("Priority");
            }
        }

        public string HomeName
        {
            get { return _homeName; }
            set
            {
                _homeName = value;
                OnPropertyChanged("HomeName");
            }
        }

        public string Category
        {
            get { return _category; }
            set
            {
                _category = value;
                OnPropertyChanged("Category");
            }
        }

        public string SelectedKloeText
        {
            get { return _selectedKloeText; }
            set
            {
                _selectedKloeText = value;
                OnPropertyChanged("SelectedKloeText");
            }
        }

        public string SelectedOwnerName
        {
            get { return _selectedOwnerName; }
            set
            {
                _selectedOwnerName = value;
                OnPropertyChanged("SelectedOwnerName");

                // The comparison is exact and case sensitive: only the text Not in list sets
                // IsOwnerOutOfList, and any other value, null included, clears it.
                if (SelectedOwnerName == "Not in list")
                {
                    IsOwnerOutOfList = true;
                }
                else
                {
                    IsOwnerOutOfList = false;
                }
            }
        }

        public string OwnerName
        {
            get { return _ownerName; }
            set
            {
                _ownerName = value;
                OnPropertyChanged("OwnerName");

                // Only the Not in list value is forwarded to SelectedOwnerName; any other owner
                // name is stored here alone and leaves the selection and IsOwnerOutOfList
                // unchanged.
                if (OwnerName == "Not in list")
                {
                    SelectedOwnerName = OwnerName;
                }
            }
        }

        public string SelectedResponsibleEmployee
        {
            get { return _selectedResponsibleEmployee; }
            set
            {
                _selectedResponsibleEmployee = value;
                OnPropertyChanged("SelectedResponsibleEmployee");

                // Works like SelectedOwnerName, driving IsEmployeeOutOfList from the exact Not in
                // list text.
                if (SelectedResponsibleEmployee == "Not in list")
                {
                    IsEmployeeOutOfList = true;
                }
                else
                {
                    IsEmployeeOutOfList = false;
                }
            }
        }

        public string ResponsibleEmployee
        {
            get { return _responsibleEmployee; }
            set
            {
                _responsibleEmployee = value;
                OnPropertyChanged("ResponsibleEmployee");

                // As with OwnerName, only the Not in list value is pushed into
                // SelectedResponsibleEmployee; other names are stored here alone.
                if (ResponsibleEmployee == "Not in list")
                {
                    SelectedResponsibleEmployee = ResponsibleEmployee;
                }
            }
        }

        public string ActionStatus
        {
            get { return _actionStatus; }
            set
            {
                _actionStatus = value;
                OnPropertyChanged("ActionStatus");
            }
        }

        public string Tips
        {
            get { return _tips; }
            set
            {
                _tips = value;
                OnPropertyChanged("Tips");
            }
        }

        public string TipUpdatedEmployeeName
        {
            get { return _tipUpdatedEmployeeName; }
            set
            {
                _tipUpdatedEmployeeName = value;
                OnPropertyChanged("TipUpdatedEmployeeName");
            }
        }

        public string KloeSearchText
        {
            get { return _kloeSearchText; }
            set
            {
                _kloeSearchText = value;
                OnPropertyChanged("KloeSearchText");

                // Every change of the search text, including clearing it, rebuilds and refilters
                // the KLOE lists at once.
                SearchCommandHandler();
            }
        }

        /// <summary>
        /// Set by LoadActionComments to 90 for each comment held locally, e.g. 3 comments give 270.
        /// </summary>
        public double ActionCommentsListHeight
        {
            get { return _actionCommentsListHeight; }
            set
            {
                _actionCommentsListHeight = value;
                OnPropertyChanged("ActionCommentsListHeight");
            }
        }

        public bool IsCommnetsAvailable
        {
            get { return _isCommnetsAvailable; }
            set
            {
                _isCommnetsAvailable = value;
                OnPropertyChanged("IsCommnetsAvailable");
            }
        }

        public bool IsCommentPopupVisibility
        {
            get { return _isCommentPopupVisibility; }
            set
            {
                _isCommentPopupVisibility = value;
                OnPropertyChanged("IsCommentPopupVisibility");
            }
        }

        public bool IsArchiveButtonsVisible
        {
            get { return _isArchiveButtonsVisible; }
            set
            {
                _isArchiveButtonsVisible = value;
                OnPropertyChanged("IsArchiveButtonsVisible");
            }
        }

        public bool IsOwnerOutOfList
        {
            get { return _isOwnerOutOfList; }
            set
            {
                _isOwnerOutOfList = value;
                OnPropertyChanged("IsOwnerOutOfList");
            }
        }

        public bool IsEmployeeOutOfList
        {
            get { return _isEmployeeOutOfList; }
            set
            {
                _isEmployeeOutOfList = value;
                OnPropertyChanged("IsEmployeeOutOfList");
            }
        }

        public bool KloeVisibility
        {
            get { return _kloeVisibility; }
            set
            {
                _kloeVisibility = value;
                OnPropertyChanged("KloeVisibility");
            }
        }

        public DateTime DueDate
        {
            get { return _dueDate; }
            set
            {
                _dueDate = value;
                OnPropertyChanged("DueDate");
            }
        }

        public List<ActionTimelineModel> ActionTimeline
        {
            get { return _actionTimelineList; }
            set
            {
                _actionTimelineList = value;
                OnPropertyChanged("ActionTimeline");
            }
        }

        public ObservableCollection<ActionCommentModel> CommentsList
        {
            get { return _commentsList; }
            set
            {
                _commentsList = value;
                OnPropertyChanged("CommentsList");
            }
        }

        public ObservableCollection<AccidentGeneralDetailsModel> RelatedAccidentsList
        {
            get { return _relatedAccidentsList; }
            set
            {
                _relatedAccidentsList = value;
                OnPropertyChanged("RelatedAccidentsList");
            }
        }

        public List<string> PriorityList
        {
            get { return _priorityList; }
            set
            {
                _priorityList = value;
                OnPropertyChanged("PriorityList");
            }
        }

        public List<string> OwnersList
        {
            get { return _ownersList; }
            set
            {
                _ownersList = value;
                OnPropertyChanged("OwnersList");
            }
        }

        public List<string> EmployeesList
        {
            get { return _employeesList; }
            set
            {
                _employeesList = value;
                OnPropertyChanged("EmployeesList");
            }
        }

        public List<string> ActionStatusList
        {
            get { return _actionStatusList; }
            set
            {
                _actionStatusList = value;
                OnPropertyChanged("ActionStatusList");
            }
        }

        public List<string> CategoryList
        {
            get { return _categoryList; }
            set
            {
                _categoryList = value;
                OnPropertyChanged("CategoryList");
            }
        }

        public List<string> HomeList
        {
            get { return _homeList; }
            set
            {
                _homeList = value;
                OnPropertyChanged("HomeList");
            }
        }

        /// <summary>
        /// Current KLOE choice. LoadActionDetails and CancelSelectionCommandHandler empty it, and
        /// SelectAllCommandHandler fills it. DoneCommandHandler reads it for the summary text, and
        /// UpdateActionCommandHandler reads it for the saved links.
        /// </summary>
        public List<AuditKLOE> SelectedKloes
        {
            get { return _selectedKloes; }
            set
            {
                _selectedKloes = value;
                OnPropertyChanged("SelectedKloes");
            }
        }

        public List<SectionKloesModel> RelatedKloeToList
        {
            get { return _relatedKloeList; }
            set
            {
                _relatedKloeList = value;
                OnPropertyChanged("RelatedKloeToList");
            }
        }

        public List<SectionKloesModel> RelatedKloeToListCopy
        {
            get { return _relatedKloeListCopy; }
            set
            {
                _relatedKloeListCopy = value;
                OnPropertyChanged("RelatedKloeToListCopy");
            }
        }
        #endregion

        /// <summary>
        /// Only stores its arguments and creates the commands; loading is queued, so the object is
        /// handed back with empty lists and a null filter snapshot until InitializeData has run.
        /// </summary>
        public ActionsTabbedViewModel(ActionsModel selectedAction, INavigation navigation, Func<Task> refreshLists)
        {
            LoggingManager.Enter("ActionsTabbedViewModel-Constructor", null);

            _refreshLists = refreshLists;
            _selectedAction = selectedAction;
            _navigation = navigation;
            // Starts hidden, matching the empty ArchiveComment.
            IsArchiveButtonsVisible = false;

            AddCommentCommand = new AsyncRelayCommand(AddCommentCommandHandler);
            KloeCommand = new AsyncRelayCommand(KloeCommandHandler);
            SelectAllCommand = new AsyncRelayCommand(SelectAllCommandHandler);
            CancelSelectionCommand = new AsyncRelayCommand(CancelSelectionCommandHandler);
            ClosePopUpCommand = new AsyncRelayCommand(ClosePopUpCommandHandler);
            DoneCommand = new AsyncRelayCommand(DoneCommandHandler);
            UpdateActionCommand = new AsyncRelayCommand(UpdateActionCommandHandler);
            DiscardCommand = new AsyncRelayCommand(DiscardCommandHandler);
            ArchiveActionCommand = new AsyncRelayCommand(ArchiveActionCommandHandler);
            CancelArchiveActionCommand = new AsyncRelayCommand(CancelArchiveActionCommandHandler);
            CloseCommentPopUpCommand = new AsyncRelayCommand(CloseCommentPopUpCommandHandler);

            // BeginInvokeOnMainThread only schedules the lambda, so the constructor returns before
            // any load starts and commands can fire before the data is in place.
            Device.BeginInvokeOnMainThread(async () => await InitializeData());

            LoggingManager.Exit("ActionsTabbedViewModel-Constructor", null);
        }

        #region Command Handlers
        /// <summary>
        /// Completed actions are archived directly by id with no comment; any other status opens
        /// the comment popup, whose ArchiveActionCommand does the archiving.
        /// </summary>
        private async Task DiscardCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(DiscardCommandHandler), null);

                // Either the stored status or the one currently chosen in the picker counts, so
                // switching the picker to Completed without saving is enough to take the direct
                // path.
                if (_selectedAction.Status == "Completed" || ActionStatus == "Completed")
                {
                    var reqObj = new List<int>();
                    // The archive call takes a list of ids; here it holds just this action's id.
                    var actionId = (Convert.ToInt32(_selectedAction.ActionDto.ActionId));
                    reqObj.Add(actionId);

                    // With a connection the server archives the action; without one the local
                    // service archives it instead.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        await HomeVisitService.Instance.ArchiveActions(reqObj);
                    }
                    else
                    {
                        await HomeVisitLocalService.Instance.ArchiveAction(reqObj);
                    }

                    await Helper.InformUser("Action Archived");

                    // After the confirmation the page is popped, and only then is the caller's
                    // refresh delegate awaited.
                    await _navigation.PopAsync(true);

                    await _refreshLists();

                }
                else
                {
                    // For any other status the popup collects ArchiveComment before
                    // ArchiveActionCommandHandler does the archiving.
                    IsCommentPopupVisibility = true;
                }

                LoggingManager.Exit(nameof(DiscardCommandHandler), null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Closes the archive comment popup without archiving; ArchiveComment keeps whatever was
        /// typed, so the archive buttons stay as they were.
        /// </summary>
        private async Task CancelArchiveActionCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(CancelArchiveActionCommandHandler), null);

                IsCommentPopupVisibility = false;

                LoggingManager.Exit(nameof(CancelArchiveActionCommandHandler), null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Ticks every KLOE and makes them the whole selection.
        /// </summary>
        private async Task SelectAllCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(SelectAllCommandHandler), null);

                var kloeList = new List<AuditKLOE>();
                // Walks the unfiltered copy, so KLOEs hidden by the current search are selected
                // too.
                foreach (var kloe in RelatedKloeToListCopy)
                {
                    foreach (var item in kloe)
                    {
                        kloeList.Add(item);
                        item.TickMarkVisibility = true;
                    }
                }

                // Replaces SelectedKloes outright, dropping any earlier picks, and leaves the
                // popup open and SelectedKloeText unchanged until Done.
                SelectedKloes = kloeList;

                LoggingManager.Exit(nameof(SelectAllCommandHandler), null);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Confirms the popup choice: builds a comma-separated name string, writes the summary text
        /// and closes the popup, leaving SelectedKloes itself unchanged.
        /// </summary>
        private async Task DoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(DoneCommandHandler), null);

                _selectedKleoCount = SelectedKloes.Count();

                StringBuilder stringBuilder = new StringBuilder();
                // Each name is prefixed with a comma and the leading one is removed after the
                // loop, e.g. names K1 and K2 build ,K1,K2 and end as K1,K2.
                foreach (var item in SelectedKloes)
                {
                    stringBuilder.Append(",");
                    stringBuilder.Append(item.KLOEname);
                }

                // With no selection nothing is appended, so _relatedKloes keeps its previous
                // value.
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Remove(0, 1);
                    _relatedKloes = stringBuilder.ToString();
                }

                // Counts KLOEs across every section of the unfiltered copy, not just the ones a
                // search shows.
                var totalKloeCount = 0;
                foreach (var kloe in RelatedKloeToListCopy)
                {
                    foreach (var item in kloe)
                    {
                        totalKloeCount++;
                    }
                }

                // e.g. 2 chosen out of 15 in total gives 2 of 15 selected, and zero chosen gives
                // Please select.
                if (_selectedKleoCount > 0)
                {
                    SelectedKloeText = _selectedKleoCount.ToString() + " of " + totalKloeCount.ToString() + " selected";
                }
                else
                {
                    SelectedKloeText = "Please select";
                }

                KloeVisibility = false;

                LoggingManager.Exit(nameof(DoneCommandHandler), null);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Clears every tick and empties the selection while the popup stays open; SelectedKloeText
        /// keeps its last value until Done runs.
        /// </summary>
        private async Task CancelSelectionCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(CancelSelectionCommandHandler), null);

                // Rebuilding from Kloes drops any search filter and resets tick marks, and the
                // shown list and the copy then point to the same list object. If Kloes is null
                // both become null, the loop below throws and the catch logs it.
                RelatedKloeToListCopy = Kloes?.Select(ConvertDtoToModel).ToList();
                RelatedKloeToList = RelatedKloeToListCopy;

                var tempKloeList = new List<AuditKLOE>();
                foreach (var kloe in RelatedKloeToListCopy)
                {
                    foreach (var kloes in kloe)
                    {
                        tempKloeList.Remove(kloes);
                        kloes.TickMarkVisibility = false;
                    }
                }

                // The result is an empty list, so a following Done reports Please select.
                SelectedKloes = tempKloeList;

                LoggingManager.Exit(nameof(CancelSelectionCommandHandler), null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Closes the popup without confirming. The lists are rebuilt from Kloes, which drops the
        /// search filter and clears the tick marks, while SelectedKloes and SelectedKloeText keep
        /// their last values.
        /// </summary>
        private async Task ClosePopUpCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(ClosePopUpCommandHandler), null);

                RelatedKloeToListCopy = Kloes?.Select(ConvertDtoToModel).ToList();
                RelatedKloeToList = RelatedKloeToListCopy;

                KloeVisibility = false;

                LoggingManager.Exit(nameof(ClosePopUpCommandHandler), null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Hides the archive comment popup; unlike the other handlers it has no try block, so any
        /// exception propagates to its caller.
        /// </summary>
        private async Task CloseCommentPopUpCommandHandler()
        {
            LoggingManager.Enter(nameof(ClosePopUpCommandHandler), null);

            IsCommentPopupVisibility = false;

            LoggingManager.Exit(nameof(ClosePopUpCommandHandler), null);
        }

        /// <summary>
        /// Posts Comment to the action, stores it locally and reloads the shown comments; blank
        /// input only shows a prompt.
        /// </summary>
        private async Task AddCommentCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(AddCommentCommandHandler), null);

                if (!string.IsNullOrWhiteSpace(Comment))
                {

                    BusyCounter = 1;

                    // Only a nonzero ActionId is sent to the server; an id of 0 takes the
                    // local-only branch below.
                    if (_selectedAction.ActionDto.ActionId != 0)
                    {
                        ActionCommentDto comment = new ActionCommentDto()
                        {
                            Content = Comment,
                            ActionFK = _selectedAction.ActionDto.ActionId
                        };
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            var response = await HomeVisitService.Instance.AddActionComment(comment);
                            // The guid comes from ApplicationContext.SelectedAction, the same guid
                            // LoadActionComments reads local comments back by, so the new comment
                            // shows after the reload.
                            comment.ActionGuid = ApplicationContext.SelectedAction.ActionDto.ActionGuid;

                            // A non-null response gives the server id and the local copy is saved
                            // with false; a null response saves it with true, the same value the
                            // offline branch passes.
                            if (response != null)
                            {
                                comment.Id = response.Id;
                                await HomeVisitLocalService.Instance.AddCommentToLocal(comment, false);
                            }
                            else
                            {
                                await HomeVisitLocalService.Instance.AddCommentToLocal(comment, true);
                            }
                        }
                        else
                        {
                            comment.ActionGuid = ApplicationContext.SelectedAction.ActionDto.ActionGuid;
                            await HomeVisitLocalService.Instance.AddCommentToLocal(comment, true);
                        }
                    }
                    else
                    {
                        // For an action with id 0 nothing is sent to the server; the comment is
                        // linked only by guid and saved locally with false.
                        ActionCommentDto comment = new ActionCommentDto()
                        {
                            Content = Comment,
                            ActionFK = 0,
                            ActionGuid = ApplicationContext.SelectedAction.ActionDto.ActionGuid
                        };
                        await HomeVisitLocalService.Instance.AddCommentToLocal(comment, false);
                    }

                    // Reloading refills CommentsList from local storage; clearing Comment
                    // afterwards also clears IsCommnetsAvailable through its setter.
                    await LoadActionComments();
                    Comment = string.Empty;

                    BusyCounter = 0;
                }
                else
                {
                    await Helper.InformUser("Please enter comment");
                }

                LoggingManager.Exit(nameof(AddCommentCommandHandler), null);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                BusyCounter = 0;
            }
        }

        /// <summary>
        /// Archives a not-yet-completed action together with the typed ArchiveComment, and works
        /// only with a connection.
        /// </summary>
        private async Task ArchiveActionCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(ArchiveActionCommandHandler), null);
                var networkConnection = NetworkConnectionIdentifier.NetworkConnectionStatus();

                // Offline, nothing is archived or stored locally; the user is told and the popup
                // stays as it is.
                if (!networkConnection)
                {
                    await Helper.InformUser("You cannot archive the selected action without internet");
                    return;
                }

                // ArchiveComment is sent as it stands; this handler does not test it for blank
                // text.
                var actionComment = new ActionCommentDto();
                var actionId = (Convert.ToInt32(_selectedAction.ActionDto.ActionId));
                actionComment.ActionFK = actionId;
                actionComment.Content = ArchiveComment;
                // After the server call the flow matches the completed path in
                // DiscardCommandHandler: confirm, pop the page, then refresh.
                await HomeVisitService.Instance.ArchiveFunction(actionComment);

                await Helper.InformUser("Action Archived");

                await _navigation.PopAsync(true);

                await _refreshLists();

                LoggingManager.Exit(nameof(ArchiveActionCommandHandler), null);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }


        /// <summary>
        /// Opens the KLOE popup; the current tick marks and search results are shown as they were
        /// left.
        /// </summary>
        private async Task KloeCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(KloeCommandHandler), null);

                KloeVisibility = true;

                LoggingManager.Exit(nameof(KloeCommandHandler), null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        #endregion Command Handlers

        #region Helper Methods
        /// <summary>
        /// Runs the loads in order: action details with filters and comments, then the timeline,
        /// then related accidents.
        /// </summary>
        public override async Task InitializeData()
        {
            LoggingManager.Enter(nameof(InitializeData), null);
            await LoadActionDetails();
            // GetActionTimeLine is async void, so this call returns at its first await and the
            // timeline finishes alongside the rest; InitializeData cannot await it.
            GetActionTimeLine();
            await LoadRelatedAccidents();
            // The filters are captured only after the loads finish. UpdateActionCommandHandler
            // needs them to map names back to ids, and asks the user to wait if it runs before
            // this point.
            _actionPlanViewFiltersDto = ApplicationContext.ActionFilters;

            LoggingManager.Exit(nameof(InitializeData), null);
        }

        /// <summary>
        /// Fills the related accidents list for the action held in
        /// ApplicationContext.SelectedAction.
        /// </summary>
        private async Task LoadRelatedAccidents()
        {
            try
            {
                LoggingManager.Enter(nameof(LoadRelatedAccidents), null);

                var response = await HomeVisitService.Instance.GetRelatedAccidentDetails(ApplicationContext.SelectedAction.ActionDto.ActionId);
                // A null or empty response only turns on the alert; RelatedAccidentsListVisibility
                // and any earlier list are left as they were.
                if (response != null && response.Count > 0)
                {
                    RelatedAccidentsList = new ObservableCollection<AccidentGeneralDetailsModel>();
                    RelatedAccidentsList.Clear();
                    foreach (var item in response)
                    {
                        var modelItem = ConvertDtoToModel(item);
                        RelatedAccidentsList.Add(modelItem);
                    }

                    RelatedAccidentsListVisibility = true;
                    AlertVisibility = false;
                }
                else
                {
                    AlertVisibility = true;
                }
                LoggingManager.Exit(nameof(LoadRelatedAccidents), null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Copies the selected action into the bound properties after loading picker lists and
        /// comments, then fetches the section KLOEs. Does nothing when the action or its ActionDto
        /// is null.
        /// </summary>
        private async Task LoadActionDetails()
        {
            try
            {
                LoggingManager.Enter(nameof(LoadActionDetails), null);

                if (_selectedAction != null && _selectedAction.ActionDto != null)
                {
                    BusyCounter += 1;

                    // LoadFilters runs first and appends the action's own owner and responsible
                    // names to the pickers, so the values set below are among the picker items.
                    await LoadFilters();
                    await LoadActionComments();

                    ActionTitle = _selectedAction.Title;
                    ActionId = _selectedAction.Id;
                    CreatedDate = _selectedAction.CreatedDate;
                    // Convert.ToBoolean of the Flagged value chooses between the two flag images.
                    DueFlag = Convert.ToBoolean(_selectedAction.ActionDto.Flagged) ? "redFlag.png" : "flag.png";
                    // The non-greedy pattern removes each HTML tag separately, e.g. <p>Fix
                    // <b>door</b></p> becomes Fix door; a null description makes Regex.Replace
                    // throw and ends the load in the catch.
                    var shortDescription = Regex.Replace(_selectedAction.ActionDto.ActionDescription, "<.*?>", string.Empty);
                    ShortDescription = shortDescription;
                    // A missing tip author shows as N/A.
                    TipUpdatedEmployeeName = _selectedAction.ActionDto.TipAddedByEmployeeName ?? "N/A";

                    Priority = _selectedAction.Priority;
                    // If DateDue is null, Convert.ToDateTime gives DateTime.MinValue rather than
                    // throwing.
                    DueDate = Convert.ToDateTime(_selectedAction.ActionDto.DateDue);
                    Tips = _selectedAction.ActionDto.ActionTipComment;

                    HomeName = _selectedAction.ActionDto.HomeName;
                    Category = _selectedAction.Category;

                    // The KLOE selection starts empty on each load, with Select KLOE as the prompt
                    // text.
                    SelectedKloeText = "Select KLOE";
                    SelectedKloes = new List<AuditKLOE>();

                    // These setters also raise the Not in list flags when the stored name equals
                    // that text.
                    SelectedOwnerName = _selectedAction.ActionDto.ActionOwnerFullName;
                    SelectedResponsibleEmployee = _selectedAction.ActionDto.ActionResponsibleEmpFullName;

                    ActionStatus = _selectedAction.Status;

                    // Both section lists start as the same list object; a later search or rebuild
                    // gives them separate lists.
                    var response = await HomeVisitService.Instance.GetSectionKloes();
                    Kloes = response;
                    RelatedKloeToList = Kloes?.Select(ConvertDtoToModel).ToList();
                    RelatedKloeToListCopy = RelatedKloeToList;

                    BusyCounter -= 1;
                }

                LoggingManager.Exit(nameof(LoadActionDetails), null);
            }
            catch (Exception ex)
            {
                BusyCounter -= 1;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Builds the picker string lists from the shared action filters, the villages and the app
        /// constants. A source that is null or empty leaves its list at its previous value, which
        /// is null on first load.
        /// </summary>
        private async Task LoadFilters()
        {
            try
            {
                LoggingManager.Enter(nameof(LoadFilters), null);

                // The same employee names feed both the responsible and owner pickers.
                if (ApplicationContext.ActionFilters?.Employee != null && ApplicationContext.ActionFilters.Employee.ToList().Count > 0)
                {
                    EmployeesList = new List<string>();
                    OwnersList = new List<string>();

                    EmployeesList.Clear();
                    OwnersList.Clear();
                    foreach (var item in (ApplicationContext.ActionFilters?.Employee))
                    {
                        EmployeesList.Add(item.FullName);
                        OwnersList.Add(item.FullName);
                    }

                    // The action's current names are added when missing, so a person absent from
                    // the filter list can still be shown as selected.
                    if (!EmployeesList.Contains(_selectedAction.ActionDto?.ActionResponsibleEmpFullName))
                    {
                        EmployeesList.Add(_selectedAction.ActionDto?.ActionResponsibleEmpFullName);
                    }

                    if (!OwnersList.Contains(_selectedAction.ActionDto?.ActionOwnerFullName))
                    {
                        OwnersList.Add(_selectedAction.ActionDto?.ActionOwnerFullName);
                    }

                }

                // HomeList holds the names of ApplicationContext.Villages.
                if (ApplicationContext.Villages != null && ApplicationContext.Villages.Count > 0)
                {
                    HomeList = new List<string>();
                    HomeList.Clear();
                    foreach (var item in ApplicationContext.Villages)
                    {
                        HomeList.Add(item.Name);
                    }

                }

                if (ApplicationContext.ActionFilters?.Categories != null && ApplicationContext.ActionFilters.Categories.ToList().Count > 0)
                {
                    CategoryList = new List<string>();
                    CategoryList.Clear();

                    foreach (var item in (ApplicationContext.ActionFilters?.Categories))
                    {
                        CategoryList.Add(item.ActionCategoryDescription);
                    }
                }

                // Statuses and priorities come from app constants and are rebuilt on every call;
                // UpdateActionCommandHandler later matches the chosen text against the filter DTO
                // descriptions, not these constants.
                ActionStatusList = new List<string>();
                ActionStatusList.Clear();

                foreach (var item in AppConstants.ActionStatuses)
                {
                    ActionStatusList.Add(item.Name);
                }

                PriorityList = new List<string>();
                PriorityList.Clear();


                foreach (var item in AppConstants.Priorities)
                {
                    PriorityList.Add(item.Name);
                }


                LoggingManager.Exit(nameof(LoadFilters), null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Builds the timeline list: server entries converted to display text, reversed, followed
        /// by one final entry for the action's creation.
        /// </summary>
        private async void GetActionTimeLine()
        {
            try
            {
                LoggingManager.Enter(nameof(GetActionTimeLine), null);

                BusyCounter += 1;
                // The numeric id is read from _selectedAction.Id after dropping its first four
                // characters, e.g. XXXX57 gives 57; a shorter or non-numeric value throws and the
                // catch ends the load.
                var actionId = Convert.ToInt32(_selectedAction.Id.Remove(0, 4));

                var dtoToModelList = await HomeVisitService.Instance.GetActionTimeLineList(actionId);
                // Entries whose conversion fails come back as null and stay in the list.
                var listOfActionModel = dtoToModelList.Select(ConvertDtoToModel).ToList();

                // The order from the service is reversed before the creation entry is appended at
                // the end.
                listOfActionModel.Reverse();

                var mainActionModel = new ActionTimelineModel();
                // StartDate must have a value; .Value on a null StartDate throws and no timeline
                // is set.
                mainActionModel.DateChanged = _selectedAction.ActionDto.StartDate.Value.ToString("dd/MM/yyyy");
                mainActionModel.TimeChanged = _selectedAction.ActionDto.StartDate.Value.ToString("HH:mm");
                var emp = _selectedAction.ActionDto.CreatedByFullName;

                var currentDateNow = DateTime.Now;
                // The age text is local DateTime.Now minus StartDate, e.g. 3 hours and 10 minutes
                // gives 3 hours.
                var spanTime = currentDateNow.Subtract(_selectedAction.ActionDto.StartDate.Value);
                var finalString = CalculateTimeSpan(spanTime);
                mainActionModel.Description = "Action created " + finalString + " ago by <b>" + emp + "</b>";
                mainActionModel.ImageShown = "cedit.png";
                listOfActionModel.Add(mainActionModel);

                ActionTimeline = listOfActionModel;
                BusyCounter -= 1;

                LoggingManager.Exit(nameof(GetActionTimeLine), null);
            }
            catch (Exception ex)
            {
                BusyCounter -= 1;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Turns one change record into a display date, a time, an HTML-bold description and an
        /// icon name, chosen by the Field text. Returns null on any exception, such as a missing
        /// DateTimeChanged or Employee.
        /// </summary>
        private ActionTimelineModel ConvertDtoToModel(Dtos.ActionTimeline actionTimeline)
        {
            try
            {
                LoggingManager.Enter(nameof(ConvertDtoToModel), null);

                var actionTimelineModel = new ActionTimelineModel();
                actionTimelineModel.ActionTimeline = actionTimeline;
                actionTimelineModel.DateChanged = actionTimeline.DateTimeChanged.Value.ToString("dd/MM/yyyy");
                actionTimelineModel.TimeChanged = actionTimeline.DateTimeChanged.Value.ToString("HH:mm");
                var emp = actionTimeline.Employee.FullName;
                // Three cases by Field: Comment, Short Description, and every other field.
                if (actionTimeline.Field == "Comment")
                {
                    var currentDateNow = DateTime.Now;
                    var spanTime = currentDateNow.Subtract(actionTimeline.DateTimeChanged.Value);
                    var finalString = CalculateTimeSpan(spanTime);

                    actionTimelineModel.Description = "<b>" + emp + "</b>" + " posted comment on action: <b>" + actionTimeline.NewValue + "</b> about " + finalString + " ago";
                    actionTimelineModel.ImageShown = "cmessage.png";
                }
                else if (actionTimeline.Field != "Comment" && actionTimeline.Field != "Short Description")
                {
                    var currentDateNow = DateTime.Now;
                    var spanTime = currentDateNow.Subtract(actionTimeline.DateTimeChanged.Value);
                    var finalString = CalculateTimeSpan(spanTime);

                    // e.g. Field Status, OldValue Open and NewValue Closed, changed two hours ago
                    // by Emp, gives <b>Emp</b> changed Status of action from Open to Closed 2
                    // hours ago.
                    actionTimelineModel.Description = "<b>" + emp + "</b>" + " changed " + actionTimeline.Field + " of action from " + actionTimeline.OldValue + " to " + actionTimeline.NewValue + " " + finalString + " ago";

                    // Only Status, Date Due, Title, Related KLOE and Flagged get an icon; other
                    // fields leave ImageShown unset.
                    if (actionTimeline.Field == "Status")
                    {
                        actionTimelineModel.ImageShown = "cstag.png";
                    }
                    else if (actionTimeline.Field == "Date Due")
                    {
                        actionTimelineModel.ImageShown = "ccalender.png";
                    }
                    else if (actionTimeline.Field == "Title")
                    {
                        actionTimelineModel.ImageShown = "cedit.png";
                    }
                    else if (actionTimeline.Field == "Related KLOE")
                    {
                        actionTimelineModel.ImageShown = "csecure.png";
                    }
                    else if (actionTimeline.Field == "Flagged")
                    {
                        actionTimelineModel.ImageShown = "cflag.png";
                    }
                }
                else if (actionTimeline.Field == "Short Description")
                {
                    var currentDateNow = DateTime.Now;
                    var spanTime = currentDateNow.Subtract(actionTimeline.DateTimeChanged.Value);
                    var finalString = CalculateTimeSpan(spanTime);

                    // Uses the same age text and edit icon as a title change; the description
                    // carries no old or new value.
                    actionTimelineModel.Description = "<b>" + emp + "</b>" + " updated short description" + finalString + " ago";
                    actionTimelineModel.ImageShown = "cedit.png";
                }

                LoggingManager.Exit(nameof(ConvertDtoToModel), null);
                return actionTimelineModel;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }


        }

        /// <summary>
        /// Turns an elapsed span into one whole-number unit, taking the first unit whose total
        /// stays below the next step up; the int cast truncates, so 1.9 hours shows as 1 hours.
        /// </summary>
        private string CalculateTimeSpan(TimeSpan timeSpan)
        {
            try
            {
                LoggingManager.Enter(nameof(CalculateTimeSpan), null);

                var finalString = "";
                var days = timeSpan.TotalDays;
                // Months are counted as 30 days and years as 365.
                var months = timeSpan.TotalDays / 30;
                var years = timeSpan.TotalDays / 365;
                var seconds = timeSpan.TotalSeconds;
                var minutes = timeSpan.TotalMinutes;
                var hours = timeSpan.TotalHours;

                // Worked cases: 45 s gives 45 seconds, 90 s gives 1 minutes, 3 h gives 3 hours, 45
                // days give 1 months, and 400 days skip months at 13.3 and give 1 years. A span of
                // exactly zero matches no branch and returns an empty string, and a negative span
                // such as -3600 s gives -3600 seconds.
                if (seconds != 0 && seconds < 60)
                {
                    finalString = ((int)seconds).ToString() + " seconds";
                }
                else if (minutes != 0 && minutes < 60)
                {
                    finalString = ((int)minutes).ToString() + " minutes";
                }
                else if (hours != 0 && hours < 24)
                {
                    finalString = ((int)hours).ToString() + " hours";
                }
                else if (days != 0 && days < 30)
                {
                    finalString = ((int)days).ToString() + " days";
                }
                else if (months != 0 && months < 12)
                {
                    finalString = ((int)months).ToString() + " months";
                }
                else if (years != 0)
                {
                    // Reached from 360 days up, since months must reach 12 first; e.g. 364 days
                    // give 0 years because 364/365 truncates to 0.
                    finalString = ((int)years).ToString() + " years";
                }
                LoggingManager.Exit(nameof(CalculateTimeSpan), null);
                return finalString;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Copies the server's comments into local storage when online, then shows what the local
        /// store holds for the action guid, so comments saved offline are listed too.
        /// </summary>
        private async Task LoadActionComments()
        {
            try
            {
                LoggingManager.Enter(nameof(LoadActionComments), null);

                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var commentList = await HomeVisitService.Instance.GetSelectedActionComments(Convert.ToInt32(_selectedAction.ActionDto.ActionId));
                    // Nothing from the server is written when its list is null or empty.
                    if (commentList != null && commentList.Count > 0)
                    {
                        await HomeVisitLocalService.Instance.LoadActionCommentsInLocal(commentList);
                    }
                }

                var localCommentList = await HomeVisitLocalService.Instance.GetActionComments(ApplicationContext.SelectedAction.ActionDto.ActionGuid);

                // When the local store has no comments, CommentsList and its height keep their
                // previous values.
                if (localCommentList != null && localCommentList.Count > 0)
                {
                    CommentsList = new ObservableCollection<ActionCommentModel>();
                    CommentsList.Clear();

                    foreach (var item in localCommentList)
                    {
                        var convertedModel = ConvertCommentDtoToModel(item);
                        if (convertedModel != null)
                        {
                            CommentsList.Add(convertedModel);
                        }
                    }

                    // The height counts every local comment, including any that failed to convert
                    // and were skipped.
                    ActionCommentsListHeight = localCommentList.Count * 90;
                }

                LoggingManager.Exit(nameof(LoadActionComments), null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Copies a comment DTO to the display model and adds the author name and a commented line
        /// built with Formatter; returns null on failure, and LoadActionComments skips nulls.
        /// </summary>
        private ActionCommentModel ConvertCommentDtoToModel(ActionCommentDto actionComment)
        {
            try
            {
                LoggingManager.Enter(nameof(ConvertCommentDtoToModel), null);

                var formatHandler = new Formatter();
                var date = formatHandler.Format(Convert.ToDateTime(actionComment.DateTimeCreated));
                LoggingManager.Exit(nameof(ConvertCommentDtoToModel), null);
                return new ActionCommentModel
                {
                    Id = actionComment.Id,
                    ActionFK = actionComment.ActionFK,
                    EmployeeFK = actionComment.EmployeeFK,
                    Content = actionComment.Content,
                    DateTimeCreated = actionComment.DateTimeCreated,
                    NewDateTime = actionComment.NewDateTime,
                    Employee = actionComment.Employee,
                    Action = actionComment.Action,

                    CommentedBy = actionComment.Employee?.FullName,
                    CommentedTimeDetails = "- commented " + date,
                };
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }

        }

        /// <summary>
        /// Builds one KLOE link for the update request from the KLOE's section and id plus this
        /// action's id; a null KLOE yields a link with default values.
        /// </summary>
        private ActionsRelatedKloes ConvertDtoToActionsRelatedKloes(AuditKLOE auditKLOE)
        {
            try
            {
                LoggingManager.Enter(nameof(ConvertDtoToActionsRelatedKloes), null);

                var relatedKloe = new ActionsRelatedKloes();

                if (auditKLOE != null)
                {
                    relatedKloe.SectionId = auditKLOE.SectionId;
                    relatedKloe.KloeId = auditKLOE.Id;
                    var actionId = (Convert.ToInt32(_selectedAction.ActionDto.ActionId));
                    relatedKloe.ActionId = actionId;
                }

                LoggingManager.Exit(nameof(ConvertDtoToActionsRelatedKloes), null);
                return relatedKloe;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Copies a section DTO into a SectionKloesModel, resetting each KLOE's tick on the way; a
        /// null or empty Kloes gives an empty section, and any exception returns null.
        /// </summary>
        private SectionKloesModel ConvertDtoToModel(SectionKloesDto totalList)
        {
            try
            {
                LoggingManager.Enter(nameof(ConvertDtoToModel), null);

                var listVar = new SectionKloesModel();
                if (totalList.Kloes != null && totalList.Kloes.Any())
                {
                    foreach (var item in totalList.Kloes)
                    {
                        item.TickMarkVisibility = false;
                        listVar.Add(item);
                    }
                }

                listVar.SectionId = totalList.SectionId;
                listVar.SectionName = totalList.SectionName;
                LoggingManager.Exit(nameof(ConvertDtoToModel), null);
                return listVar;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Runs on every change of KloeSearchText. It rebuilds the unfiltered copy, then sets the
        /// shown list to the sections whose KLOE names start with the text.
        /// </summary>
        private void SearchCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(SearchCommandHandler), null);

                // The rebuild resets every tick mark before filtering.
                RelatedKloeToListCopy = Kloes?.Select(ConvertDtoToModel).ToList();

                if (!string.IsNullOrWhiteSpace(KloeSearchText))
                {
                    var _filteredListKloe = new List<SectionKloesModel>();
                    List<AuditKLOE> filteredList = new List<AuditKLOE>();
                    foreach (var kloeList in RelatedKloeToListCopy)
                    {
                        // Prefix match ignoring case, e.g. ab matches Abc and ABd but not cab; a
                        // null KLOEname throws and the search stops with the copy already rebuilt.
                        filteredList = kloeList.Where(x => x.KLOEname.ToLower().StartsWith(KloeSearchText.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                        // Sections with no match are left out entirely.
                        if (filteredList == null || filteredList.Count == 0)
                            continue;
                        var list = new SectionKloesModel();
                        foreach (var kloe in filteredList)
                        {
                            list.Add(kloe);
                        }
                        list.SectionId = kloeList.SectionId;
                        list.SectionName = kloeList.SectionName;
                        _filteredListKloe.Add(list);
                    }
                    // The previous shown list is emptied before being replaced.
                    RelatedKloeToList?.Clear();
                    RelatedKloeToList = _filteredListKloe;
                }
                else
                {
                    // Blank text shows the full rebuilt copy, the same list object.
                    RelatedKloeToList = RelatedKloeToListCopy;
                }

                LoggingManager.Exit(nameof(SearchCommandHandler), null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the edited action: builds an Actions DTO, maps display text to ids, sends it to
        /// the server when online and writes it locally, then refreshes, confirms and pops the
        /// page.
        /// </summary>
        private async Task UpdateActionCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(UpdateActionCommandHandler), null);

                if (_actionPlanViewFiltersDto == null)
                {
                    await Helper.InformUser("Please wait until the action has finished loading");
                    return;
                }

                BusyCounter += 1;

                var updatedSaveAction = new Evsavik.Dtos.Actions();
                updatedSaveAction.ActionDescription = ShortDescription;
                // The saved KLOE links come from SelectedKloes, which LoadActionDetails empties,
                // so unless KLOEs are picked on this page the update carries an empty list.
                updatedSaveAction.ActionsRelatedKloes = SelectedKloes?.Select(ConvertDtoToActionsRelatedKloes).ToList();
                // ConnectedAudits is sent as an empty collection.
                updatedSaveAction.ConnectedAudits = new Collection<AuditAction>();
                updatedSaveAction.ActionTipComment = Tips;
                updatedSaveAction.ActionTitle = ActionTitle;

                // Each lookup matches display text exactly; no match gives a null foreign key
                // rather than an error.
                var category = _actionPlanViewFiltersDto.Categories.FirstOrDefault(x => x.ActionCategoryDescription == Category);
                updatedSaveAction.CategoryFk = category?.Id;

                var priority = _actionPlanViewFiltersDto.Priorities.FirstOrDefault(x => x.ActionPriorityDescription == (Priority));
                updatedSaveAction.PriorityFK = priority?.Id;

                // The home comes from ApplicationContext.CurrentHomeId, not from HomeName.
                updatedSaveAction.HomeId = ApplicationContext.CurrentHomeId;
                updatedSaveAction.IsArchived = false;
                updatedSaveAction.DateDue = DueDate;
                updatedSaveAction.ResponsibleString = SelectedResponsibleEmployee;
                updatedSaveAction.OwnerString = SelectedOwnerName;

                // A Not in list choice matches no employee, so its id is null and only OwnerString
                // or ResponsibleString carries that text.
                var owner = _actionPlanViewFiltersDto.Employee.FirstOrDefault(x => x.FullName == SelectedOwnerName);
                updatedSaveAction.OwnerFK = owner?.Id;

                var responsible = _actionPlanViewFiltersDto.Employee.FirstOrDefault(x => x.FullName == SelectedResponsibleEmployee);
                updatedSaveAction.EmployeeFk = responsible?.Id;

                // Statuses are matched by ActionStatusDescription from the filter DTO.
                var status = _actionPlanViewFiltersDto.Statuses.FirstOrDefault(x => x.ActionStatusDescription == ActionStatus);
                updatedSaveAction.StatusFk = status?.Id;

                // When the matched status id is 4, the request also sets an end date in local
                // time, clears the flag and records the clearing time in UTC.
                if (updatedSaveAction.StatusFk == 4)
                {
                    updatedSaveAction.EndDate = DateTime.Now;
                    updatedSaveAction.Flagged = false;
                    updatedSaveAction.FlagClearedDate = DateTime.UtcNow;
                    updatedSaveAction.FlagSetDate = null;
                }

                // Id and guid come from the action the page was opened with.
                var id = (Convert.ToInt32(_selectedAction.ActionDto.ActionId));
                updatedSaveAction.Id = id;
                updatedSaveAction.NewReportGuid = _selectedAction.ActionDto.ActionGuid;

                bool onlineMethodTriggered;
                // Online, the server update runs first and the local write gets false; offline,
                // only the local write runs and gets true.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await HomeVisitService.Instance.UpdateAction(updatedSaveAction);
                    onlineMethodTriggered = false;
                }
                else
                {
                    onlineMethodTriggered = true;

                }

                await HomeVisitLocalService.Instance.UpdateAction(updatedSaveAction, onlineMethodTriggered);

                // Refresh runs before the confirmation and the pop, unlike the archive paths.
                await _refreshLists();
                await Helper.InformUser("Action Updated");

                await _navigation.PopAsync(true);

                BusyCounter -= 1;

                LoggingManager.Exit(nameof(UpdateActionCommandHandler), null);
            }
            catch (Exception ex)
            {
                BusyCounter -= 1;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Field-for-field copy of an accident DTO with display extras; it has no try block, so a
        /// null Home throws into LoadRelatedAccidents, which logs it and keeps the items already
        /// added.
        /// </summary>
        private AccidentGeneralDetailsModel ConvertDtoToModel(AccidentGeneralDetailsDto actionGeneralDetails)
        {
            // If DateCreated or DatePublished is null, Convert.ToDateTime gives DateTime.MinValue,
            // so that date shows as 01-01-0001.
            return new AccidentGeneralDetailsModel
            {
                Id = actionGeneralDetails.Id,
                LogNo = actionGeneralDetails.LogNo,
                HomeId = actionGeneralDetails.HomeId,
                Date = actionGeneralDetails.Date,
                Time = actionGeneralDetails.Time,
                ShiftId = actionGeneralDetails.ShiftId,
                AreaId = actionGeneralDetails.AreaId,
                LocationId = actionGeneralDetails.LocationId,
                PersonTypeId = actionGeneralDetails.PersonTypeId,
                PersonInvolvedName = actionGeneralDetails.PersonInvolvedName,
                RoomNumber = actionGeneralDetails.RoomNumber,
                DateOfBirth = actionGeneralDetails.DateOfBirth,
                KinInformed = actionGeneralDetails.KinInformed,
                CreatorId = actionGeneralDetails.CreatorId,
                DateCreated = actionGeneralDetails.DateCreated,
                DatePublished = actionGeneralDetails.DatePublished,
                LastUpdated = actionGeneralDetails.LastUpdated,
                LastUpdatedById = actionGeneralDetails.LastUpdatedById,
                IsActive = actionGeneralDetails.IsActive,
                AccidentTypeId = actionGeneralDetails.AccidentTypeId,
                Closed = actionGeneralDetails.Closed,
                ClosedDate = actionGeneralDetails.ClosedDate,
                Home = actionGeneralDetails.Home,
                Shift = actionGeneralDetails.Shift,
                Area = actionGeneralDetails.Area,
                Location = actionGeneralDetails.Location,
                PersonType = actionGeneralDetails.PersonType,
                Creator = actionGeneralDetails.Creator,
                LastUpdatedBy = actionGeneralDetails.LastUpdatedBy,
                AccidentActions = actionGeneralDetails.AccidentActions,
                HomeName = actionGeneralDetails.Home.Name,
                CreatedBy = actionGeneralDetails.Creator?.FullName,
                AccidentCreatedDate = Convert.ToDateTime(actionGeneralDetails.DateCreated).ToString("dd-MM-yyyy"),
                AccidentPublishedDate = Convert.ToDateTime(actionGeneralDetails.DatePublished).ToString("dd-MM-yyyy")
            };
        }
        #endregion Helper Methods
    }
}
