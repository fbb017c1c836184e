/*
 * Backs a page for creating a home-visit action. It fills pickers from
 * ApplicationContext.ActionFilters and loads a list of sections with their KLOEs. The user picks
 * and searches KLOEs in a popup. On insert it builds a Dtos.Actions record, sends it to the server
 * when a connection exists, and then stores it locally. The constructor starts InitializeData on a
 * background task, so the pickers and KLOE lists stay null until that task finishes. The popup
 * uses two lists: RelatedKloeToListCopy holds every section and RelatedKloeToList holds what is
 * shown. Both are rebuilt from Kloes by ConvertDtoToModel, which reuses the same AuditKLOE
 * objects.
 */
using Evsavik.Controls;
using Evsavik.Dtos;
using Evsavik.Dtos.HomeVisit;
using Evsavik.Helpers;
using Evsavik.Models.HomeVisit;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Evsavik.ViewModel.HomeVisit
{
    /// <summary>
    /// Each async handler raises the inherited BusyCounter on entry and lowers it on both the
    /// success path and the error path, so the count returns to its start after either outcome.
    /// </summary>
    public class CreateNewActionViewModel : ViewModelBase
    {
        /// <summary>
        /// Filter set captured in InitializeData; InsertActionCommandHandler maps the chosen
        /// descriptions back to their ids through it.
        /// </summary>
        private ActionPlanViewFiltersDto _actionPlanViewFiltersDto;
        private ReportInfoModel _reportInfoModel;
        private string _actionTitle;
        private string _kloeSearchText;
        private string _responsibleNameEntered;
        private string _ownerNameEntered;
        private string _ownerName;
        private string _responsibleName;
        private string _selectedKloesText;
        private string _actionStatus;
        private string _shortDescription;
        private string _priority;
        private string _category;
        /// <summary>
        /// Comma-joined KLOE names, for example "K1,K2", copied into the new action as
        /// RelatedKloes.
        /// </summary>
        private string _relatedKloes;
        private Color _insertButtonColour;
        /// <summary>
        /// Number of selected KLOEs at the last DoneCommandHandler run, used in the "x of y
        /// selected" text.
        /// </summary>
        private int _selectedKleoCount;
        private bool _isOwnerEntryVisible;
        private bool _isResponsibleEntryVisble;
        private bool _kloeVisibility;
        private bool _isInsertButtonEnabled;

        private DateTime? _dueDate;
        private List<string> _priorities;
        private List<string> _categories;
        private List<string> _ownerNames;
        private List<string> _responsibleNames;
        private List<string> _actionStatuses;

        private readonly Func<Task> _refreshLists;
        private List<SectionKloesModel> _relatedKloeList;
        /// <summary>
        /// Full, unfiltered section list; search results and the select-all count are always taken
        /// from this list, never from the shown one.
        /// </summary>
        private List<SectionKloesModel> _relatedKloeListCopy;
        private List<AuditKLOE> _selectedKloes;
        /// <summary>
        /// Awaited after a successful insert so the calling page reloads its actions before this
        /// page is popped.
        /// </summary>
        private readonly Func<Task> _refreshActions;
        private INavigation _navigation;

        public CreateNewActionViewModel(ReportInfoModel reportInfoModel, INavigation navigation, Func<Task> refreshLists)
        {
            LoggingManager.Enter("CreateNewActionViewModel-Constructor");
            _refreshLists = refreshLists;
            _navigation = navigation;
            _reportInfoModel = reportInfoModel;
            // _refreshActions receives the same delegate as _refreshLists; the insert handler
            // awaits _refreshActions.
            _refreshActions = refreshLists;
            IsOwnerEntryVisible = false;
            IsResponsibleEntryVisble = false;
            KloeVisibility = false;
            IsInsertButtonEnabled = false;
            // Placeholder that DoneCommandHandler puts back whenever no KLOE is selected.
            SelectedKloeText = "Please select";
            // Starts as an empty list rather than null, so Done and Insert can enumerate it before
            // any selection is made.
            SelectedKloes = new List<AuditKLOE>();
            InsertActionCommand = new RelayCommand(InsertActionCommandHandler);
            KloeCommand = new RelayCommand(KloeCommandHandler);
            SelectAllCommand = new RelayCommand(SelectAllCommandHandler);
            DiscardCommand = new RelayCommand(DiscardCommandHandler);
            DoneCommand = new RelayCommand(DoneCommandHandler);
            CancelSelectionCommand = new RelayCommand(CancelSelectionCommandHandler);
            ClosePopUpCommand = new RelayCommand(ClosePopUpCommandHandler);
            // Not awaited. The constructor returns before data is loaded, and InitializeData runs
            // on a thread-pool thread, so the list properties are set and their change
            // notifications are raised off the UI thread.
            Task.Run(InitializeData);
            LoggingManager.Exit("CreateNewActionViewModel-Constructor");
        }

        /// <summary>
        /// Source sections from the server or the local store. Every rebuild of the popup lists
        /// starts from here, and this property raises no change notification.
        /// </summary>
        public List<SectionKloesDto> Kloes { get; set; }

        public List<string> Priorities
        {
            get { return _priorities; }
            set
            {
                _priorities = value;
                OnPropertyChanged(nameof(Priorities));
            }
        }

        public bool IsInsertButtonEnabled
        {
            get { return _isInsertButtonEnabled; }
            set
            {
                _isInsertButtonEnabled = value;
                OnPropertyChanged(nameof(IsInsertButtonEnabled));
            }
        }

        public List<string> ActionStatuses
        {
            get { return _actionStatuses; }
            set
            {
                _actionStatuses = value;
                OnPropertyChanged(nameof(ActionStatuses));
            }
        }

        public List<string> OwnerNames
        {
            get { return _ownerNames; }
            set
            {
                _ownerNames = value;
                OnPropertyChanged(nameof(OwnerNames));
            }
        }

        public List<string> ResponsibleNames
        {
            get { return _responsibleNames; }
            set
            {
                _responsibleNames = value;
                OnPropertyChanged(nameof(ResponsibleNames));
            }
        }

        public List<string> Categories
        {
            get { return _categories; }
            set
            {
                _categories = value;
                OnPropertyChanged(nameof(Categories));
            }
        }

        public List<AuditKLOE> SelectedKloes
        {
            get { return _selectedKloes; }
            set
            {
                _selectedKloes = value;
                OnPropertyChanged(nameof(SelectedKloes));
            }
        }

        public List<SectionKloesModel> RelatedKloeToList
        {
            get { return _relatedKloeList; }
            set
            {
                _relatedKloeList = value;
                OnPropertyChanged(nameof(RelatedKloeToList));
            }
        }

        public List<SectionKloesModel> RelatedKloeToListCopy
        {
            get { return _relatedKloeListCopy; }
            set
            {
                _relatedKloeListCopy = value;
                OnPropertyChanged(nameof(RelatedKloeToListCopy));
            }
        }

        private Color InsertButtonColour
        {
            get { return _insertButtonColour; }
            set
            {
                _insertButtonColour = value;
                OnPropertyChanged(nameof(InsertButtonColour));
            }
        }

        public string ActionTitle
        {
            get { return _actionTitle; }
            set
            {
                _actionTitle = value;
                OnPropertyChanged(nameof(ActionTitle));
                // The setters for ActionTitle, ShortDescription, Priority, Category, DueDate and
                // ActionStatus each re-run IsRequiredValuesEntered, so the insert button follows
                // every required field as it changes.
                IsRequiredValuesEntered();
            }
        }

        public string Priority
        {
            get { return _priority; }
            set
            {
                _priority = value;
                OnPropertyChanged(nameof(Priority));
                IsRequiredValuesEntered();
            }
        }

        public string Category
        {
            get { return _category; }
            set
            {
                _category = value;
                OnPropertyChanged(nameof(Category));
                IsRequiredValuesEntered();
            }
        }

        public string SelectedKloeText
        {
            get { return _selectedKloesText; }
            set
            {
                _selectedKloesText = value;
                OnPropertyChanged(nameof(SelectedKloeText));
            }
        }

        public string ShortDescription
        {
            get { return _shortDescription; }
            set
            {
                _shortDescription = value;
                OnPropertyChanged(nameof(ShortDescription));
                IsRequiredValuesEntered();
            }
        }

        public bool IsOwnerEntryVisible
        {
            get { return _isOwnerEntryVisible; }
            set
            {
                _isOwnerEntryVisible = value;
                OnPropertyChanged(nameof(IsOwnerEntryVisible));
            }
        }

        public bool KloeVisibility
        {
            get { return _kloeVisibility; }
            set
            {
                _kloeVisibility = value;
                OnPropertyChanged(nameof(KloeVisibility));
            }
        }

        public bool IsResponsibleEntryVisble
        {
            get { return _isResponsibleEntryVisble; }
            set
            {
                _isResponsibleEntryVisble = value;
                OnPropertyChanged(nameof(IsResponsibleEntryVisble));
            }
        }

        public DateTime? DueDate
        {
            get { return _dueDate; }
            set
            {
                _dueDate = value;
                OnPropertyChanged(nameof(DueDate));
                IsRequiredValuesEntered();
            }
        }

        public string KloeSearchText
        {
            get { return _kloeSearchText; }
            set
            {
                _kloeSearchText = value;
                OnPropertyChanged(nameof(KloeSearchText));
                // Filtering runs on every assignment, so each keystroke rebuilds the shown list.
                SearchCommandHandler();
            }
        }

        public string ActionStatus
        {
            get { return _actionStatus; }
            set
            {
                _actionStatus = value;
                OnPropertyChanged(nameof(ActionStatus));
                IsRequiredValuesEntered();
            }
        }

        public string OwnerName
        {
            get { return _ownerName; }
            set
            {
                _ownerName = value;
                OnPropertyChanged(nameof(OwnerName));
                // "Not in list" is a marker value: it reveals a free-text entry, and any other
                // value hides that entry again. InsertActionCommandHandler later swaps the marker
                // for the typed name.
                if (OwnerName == "Not in list")
                {
                    IsOwnerEntryVisible = true;
                    return;
                }
                IsOwnerEntryVisible = false;
            }
        }

        public string ResponsibleName
        {
            get { return _responsibleName; }
            set
            {
                _responsibleName = value;
                OnPropertyChanged(nameof(ResponsibleName));
                // Same "Not in list" rule as OwnerName, applied to the responsible-person entry.
                if (ResponsibleName == "Not in list")
                {
                    IsResponsibleEntryVisble = true;
                    return;
                }
                IsResponsibleEntryVisble = false;
            }
        }

        public string ResponsibleNameEntered
        {
            get { return _responsibleNameEntered; }
            set
            {
                _responsibleNameEntered = value;
                // Typing a name leaves the KLOE lists and tick marks as they are.
                OnPropertyChanged(nameof(ResponsibleNameEntered));
            }
        }

        public string OwnerNameEntered
        {
            get { return _ownerNameEntered; }
            set
            {
                _ownerNameEntered = value;
                OnPropertyChanged(nameof(OwnerNameEntered));
            }
        }

        public RelayCommand InsertActionCommand { get; set; }
        public RelayCommand KloeCommand { get; set; }
        public RelayCommand SelectAllCommand { get; set; }
        public RelayCommand CancelSelectionCommand { get; set; }
        public RelayCommand DoneCommand { get; set; }
        public RelayCommand ClosePopUpCommand { get; set; }
        public RelayCommand DiscardCommand { get; set; }

        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter("InitializeData");
                BusyCounter++;
                _actionPlanViewFiltersDto = ApplicationContext.ActionFilters;
                // Each picker holds the description strings only; the ids stay in
                // _actionPlanViewFiltersDto for lookup at insert time.
                ActionStatuses = ApplicationContext.ActionFilters.Statuses.Select(x => x.ActionStatusDescription).ToList();
                Categories = ApplicationContext.ActionFilters.Categories.Select(x => x.ActionCategoryDescription).ToList();
                Priorities = ApplicationContext.ActionFilters.Priorities.Select(x => x.ActionPriorityDescription).ToList();
                OwnerNames = ApplicationContext.ActionFilters.Employee.Select(x => x.FullName).ToList();
                ResponsibleNames = ApplicationContext.ActionFilters.Employee.Select(x => x.FullName).ToList();

                // Online, sections come from the server and each one is also written to the local
                // store, one at a time, before Kloes is set. Offline, the locally stored sections
                // are used instead.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var relatedKloeList = await HomeVisitService.Instance.GetSectionKloes();
                    foreach (var item in relatedKloeList)
                    {
                        await HomeVisitLocalService.Instance.LoadRelatedKloeToLocal(item);

                    }
                    Kloes = relatedKloeList;
                }
                else
                {
                    var listTemp = await HomeVisitLocalService.Instance.GetKloeFromLocal();
                    Kloes = listTemp;
                }
                // If Kloes is null, the null-conditional operator leaves both popup lists null.
                RelatedKloeToList = Kloes?.Select(ConvertDtoToModel).ToList();
                // Both properties point at the same list instance until a search or a rebuild
                // gives them separate lists.
                RelatedKloeToListCopy = RelatedKloeToList;
                BusyCounter--;
                LoggingManager.Exit("InitializeData");
            }
            catch (Exception ex)
            {
                BusyCounter--;
                LoggingManager.Error(ex);
            }
        }

        private async void DiscardCommandHandler()
        {
            try
            {
                LoggingManager.Enter("DiscardCommandHandler");
                await _navigation.PopAsync(true);
                LoggingManager.Exit("DiscardCommandHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private async void InsertActionCommandHandler()
        {
            try
            {
                LoggingManager.Enter("InsertActionCommandHandler");
                BusyCounter++;
                var actions = new Dtos.Actions();
                actions.ActionDescription = ShortDescription;
                actions.ActionTitle = ActionTitle;
                // The marker is replaced by the typed text before the employee lookup. Assigning
                // OwnerName also runs its setter, which hides the entry. A typed name that matches
                // no employee FullName leaves OwnerFK null, but the name is still sent as
                // OwnerString.
                if (OwnerName == "Not in list")
                {
                    OwnerName = OwnerNameEntered;
                }
                if (ResponsibleName == "Not in list")
                {
                    ResponsibleName = ResponsibleNameEntered;
                }
                // Lookups match on FullName, so when two employees share a name the first one in
                // the filter list wins.
                var employeeObject = _actionPlanViewFiltersDto.Employee.FirstOrDefault(x => x.FullName == OwnerName);
                actions.OwnerFK = employeeObject?.Id;
                var responsibleObject = _actionPlanViewFiltersDto.Employee.FirstOrDefault(x => x.FullName == ResponsibleName);
                actions.EmployeeFk = responsibleObject?.Id;
                actions.HomeId = _reportInfoModel.ReportInfo.HomeId;
                // Priority, status and category are matched by description against the same
                // filters the pickers were built from. If any lookup finds nothing, reading Id
                // throws and the catch block ends the handler with nothing saved.
                var selectedPriority = _actionPlanViewFiltersDto.Priorities.FirstOrDefault(x => x.ActionPriorityDescription == Priority);
                actions.PriorityFK = selectedPriority.Id;
                var selectedStatus = _actionPlanViewFiltersDto.Statuses.FirstOrDefault(x => x.ActionStatusDescription == ActionStatus);
                actions.StatusFk = selectedStatus.Id;
                var selectedCategory = _actionPlanViewFiltersDto.Categories.FirstOrDefault(x => x.ActionCategoryDescription == Category);
                actions.CategoryFk = selectedCategory.Id;
                actions.DateDue = DueDate;
                // StartDate is the insert moment in UTC, while DateDue is the picked value as it
                // stands.
                actions.StartDate = DateTime.UtcNow;
                actions.ManagerHomeVisitReport_Id = _reportInfoModel.ReportInfo.Id;
                actions.CreatedByFk = _reportInfoModel.ReportInfo.CreatorUserId;
                var audit = new Collection<AuditAction>() { };
                // Each selected KLOE becomes a section-id and KLOE-id pair. The deferred Select is
                // materialised on the next line, so it runs only once.
                var sectionKloes = SelectedKloes.Select(ConvertDtoToActionsRelatedKloes);
                var sectionKloesDtos = sectionKloes.ToList();
                actions.ActionsRelatedKloes = sectionKloesDtos;
                actions.ConnectedAudits = audit;
                actions.ResponsibleString = ResponsibleName;
                actions.OwnerString = OwnerName;
                // Set only by DoneCommandHandler. With no selection confirmed it is null.
                actions.RelatedKloes = _relatedKloes;
                actions.ActionTipComment = " ";
                // A server id is taken only when online and when the call returns one. Otherwise
                // Id keeps its default, and the local copy is told apart by the new NewReportGuid.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var actionId = await HomeVisitService.Instance.CreateNewAction(actions);
                    if (actionId != null) actions.Id = Convert.ToInt32(actionId);
                }
                actions.NewReportGuid = Guid.NewGuid().ToString();
                actions.HomeVisitReportGuid = _reportInfoModel.ReportInfo?.Guid;
                // The local save happens on both the online and the offline path. After it come
                // the message, the caller's refresh, and finally the pop back.
                await HomeVisitLocalService.Instance.CreateNewActionInLocal(actions);
                await Helper.InformUser("Action Created..!");
                await _refreshActions();
                await _navigation.PopAsync(true);
                BusyCounter--;
                LoggingManager.Exit("InsertActionCommandHandler");
            }
            catch (Exception ex)
            {
                // On any exception the page stays open with the entered values, so the user can
                // try again.
                BusyCounter--;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Enables insert only when the title, description, priority, due date, category and status
        /// are all filled. A null DueDate turns into an empty string through ToString and so fails
        /// the check. Owner and responsible are not required: a form with every field except owner
        /// still enables the button.
        /// </summary>
        private void IsRequiredValuesEntered()
        {
            LoggingManager.Enter("IsRequiredValuesEntered");
            if (!string.IsNullOrWhiteSpace(ActionTitle) && !string.IsNullOrWhiteSpace(ShortDescription) && !string.IsNullOrWhiteSpace(Priority)
                && !string.IsNullOrWhiteSpace(DueDate.ToString()) && !string.IsNullOrWhiteSpace(Category) && !string.IsNullOrWhiteSpace(ActionStatus))
            {
                IsInsertButtonEnabled = true;
            }
            else
            {
                IsInsertButtonEnabled = false;
            }
            LoggingManager.Exit("IsRequiredValuesEntered");
        }

        /// <summary>
        /// Opening the popup only sets KloeVisibility; the KLOE lists are left as they are.
        /// </summary>
        private void KloeCommandHandler()
        {
            try
            {
                LoggingManager.Enter("KloeCommandHandler");
                KloeVisibility = true;
                LoggingManager.Exit("KloeCommandHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Marks every KLOE in both lists with IsKloeSelected and collects them from the full copy.
        /// The selection therefore also includes KLOEs that a search is hiding: three sections of
        /// four KLOEs give twelve selected. ClosePopUpCommandHandler uses IsKloeSelected to undo
        /// these marks.
        /// </summary>
        private void SelectAllCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SelectAllCommandHandler");
                RelatedKloeToList.ForEach(x =>
                {
                    x.ForEach(y =>
                    {
                        y.IsKloeSelected = true;
                    });
                });
                RelatedKloeToListCopy.ForEach(x =>
                {
                    x.ForEach(y =>
                    {
                        y.IsKloeSelected = true;
                    });
                });
                var selectedKloesVar = new List<AuditKLOE>();
                foreach (var item in RelatedKloeToListCopy)
                {
                    foreach (var i in item)
                    {
                        selectedKloesVar.Add(i);
                        // The tick is set on the shared AuditKLOE objects, so the shown list shows
                        // it too, even when that list is filtered.
                        i.TickMarkVisibility = true;
                    }
                }
                SelectedKloes = selectedKloesVar;
                LoggingManager.Exit("SelectAllCommandHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Confirms the popup selection. It rebuilds the summary string and the count text from
        /// SelectedKloes, then hides the popup. ClosePopUpCommandHandler also calls it to refresh
        /// those values.
        /// </summary>
        private void DoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter("DoneCommandHandler");
                // Only KLOEs in the shown list lose IsKloeSelected; those hidden by an active
                // search keep the flag.
                RelatedKloeToList.ForEach(x =>
                {
                    x.ForEach(y =>
                    {
                        y.IsKloeSelected = false;
                    });
                });

                var kloeCount = SelectedKloes.Count();
                _selectedKleoCount = kloeCount;
                var builder = new StringBuilder();

                foreach (var item in SelectedKloes)
                {
                    // A comma goes before every name and the first character is removed
                    // afterwards. For example, "K1" and "K2" become ",K1,K2" and then "K1,K2".
                    builder.Append(",");
                    builder.Append(item.KLOEname);
                }

                if (builder.Length > 0)
                {
                    builder.Remove(0, 1);
                    _relatedKloes = builder.ToString();
                }
                else
                {
                    _relatedKloes = null;
                }
                var preSelect = 0;
                // Counts every KLOE in the full copy, not the filtered view. Two selected out of
                // ten in total gives "2 of 10 selected".
                foreach (var item in RelatedKloeToListCopy)
                {
                    foreach (var i in item)
                    {
                        preSelect++;
                    }
                }

                if (kloeCount > 0)
                {
                    SelectedKloeText = _selectedKleoCount + " of " + preSelect + " selected";
                }
                else
                {
                    SelectedKloeText = "Please select";
                }
                KloeVisibility = false;
                LoggingManager.Exit("DoneCommandHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Clears the selection. Rebuilding from Kloes resets every tick mark on the shared
        /// objects, and SelectedKloes ends up as an empty list. The popup stays open, and
        /// _relatedKloes and SelectedKloeText keep their old values until Done runs.
        /// </summary>
        private void CancelSelectionCommandHandler()
        {
            try
            {
                LoggingManager.Enter("CancelSelectionCommandHandler");
                RelatedKloeToListCopy = Kloes?.Select(ConvertDtoToModel).ToList();
                RelatedKloeToList = RelatedKloeToListCopy;
                var selectedKloesVar = new List<AuditKLOE>();
                foreach (var item in RelatedKloeToListCopy)
                {
                    foreach (var i in item)
                    {
                        selectedKloesVar.Remove(i);
                        i.TickMarkVisibility = false;
                    }
                }
                SelectedKloes = selectedKloesVar;

                LoggingManager.Exit("CancelSelectionCommandHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Closing the popup keeps only ticks that were not marked by IsKloeSelected. A KLOE with a
        /// tick but no IsKloeSelected flag is kept, while one with both loses its tick and is
        /// dropped. After a select-all, every KLOE has the flag, so nothing is kept. Only the shown
        /// list is walked, so KLOEs hidden by a search are not collected.
        /// </summary>
        private void ClosePopUpCommandHandler()
        {
            try
            {
                LoggingManager.Enter("ClosePopUpCommandHandler");
                SelectedKloes = new List<AuditKLOE>();
                foreach (var item in RelatedKloeToList)
                {
                    // IndexOf returns the position of the current section, so each pass works on
                    // that section's KLOEs.
                    RelatedKloeToList[RelatedKloeToList.IndexOf(item)].Where(x => x.IsKloeSelected).ForEach(x => { x.TickMarkVisibility = false; });
                    SelectedKloes.AddRange(RelatedKloeToList[RelatedKloeToList.IndexOf(item)].Where(x => x.TickMarkVisibility).ToList());
                }
                // This rebuild sets TickMarkVisibility to false on every shared object, including
                // the ones just collected into SelectedKloes.
                RelatedKloeToListCopy = Kloes?.Select(ConvertDtoToModel).ToList();
                RelatedKloeToList = RelatedKloeToListCopy;
                RelatedKloeToList.ForEach(x =>
                {
                    x.ForEach(y =>
                    {
                        y.IsKloeSelected = false;
                    });
                });
                // Keeps the first KLOE of each name, so two KLOEs that share a name in different
                // sections collapse into one entry.
                SelectedKloes = SelectedKloes.GroupBy(x => x.KLOEname).Select(x => x.FirstOrDefault()).ToList();
                // Recomputes _relatedKloes and the count text from the deduplicated list, and
                // hides the popup.
                DoneCommandHandler();
                KloeVisibility = false;
                LoggingManager.Exit("ClosePopUpCommandHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Case-insensitive prefix match on KLOE names: "saf" matches "Safe care" but not "Is it
        /// safe". Each section with at least one match becomes a new SectionKloesModel that holds
        /// the same AuditKLOE objects. Sections with no match are left out.
        /// </summary>
        private void SearchCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SearchCommandHandler");
                // Runs on every search keystroke.
                // Each run rebuilds the copy from Kloes, which clears every tick mark.
                RelatedKloeToListCopy = Kloes?.Select(ConvertDtoToModel).ToList();
                if (!string.IsNullOrWhiteSpace(KloeSearchText))
                {
                    var relatedKloeTemp = new List<SectionKloesModel>();
                    var kloeTemp = new List<AuditKLOE>();
                    foreach (var item in RelatedKloeToListCopy)
                    {
                        kloeTemp = item.Where(x => x.KLOEname.ToLower().StartsWith(KloeSearchText.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                        if (kloeTemp != null && kloeTemp.Count != 0)
                        {
                            var relatedKloeToListTemp = new SectionKloesModel();
                            foreach (var p in kloeTemp)
                            {
                                relatedKloeToListTemp.Add(p);
                            }
                            relatedKloeToListTemp.SectionId = item.SectionId;
                            relatedKloeToListTemp.SectionName = item.SectionName;

                            relatedKloeTemp.Add(relatedKloeToListTemp);
                        }
                    }
                    // The previously shown list instance is emptied before it is replaced.
                    RelatedKloeToList?.Clear();
                    RelatedKloeToList = relatedKloeTemp;
                }
                else
                {
                    // Empty or whitespace text shows the freshly rebuilt full list, which is now
                    // the same instance as the copy.
                    RelatedKloeToList = RelatedKloeToListCopy;
                }
                LoggingManager.Exit("SearchCommandHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Maps a selected KLOE to the pair stored on the action. A null KLOE yields an object with
        /// default ids, and an exception yields a null element in the list.
        /// </summary>
        private ActionsRelatedKloes ConvertDtoToActionsRelatedKloes(AuditKLOE auditKLOE)
        {
            try
            {
                LoggingManager.Enter("ConvertDtoToActionsRelatedKloes");
                var auditActionRelatedKloes = new ActionsRelatedKloes();
                if (auditKLOE != null)
                {
                    auditActionRelatedKloes.SectionId = auditKLOE.SectionId;
                    auditActionRelatedKloes.KloeId = auditKLOE.Id;
                }
                LoggingManager.Exit("ConvertDtoToActionsRelatedKloes");
                return auditActionRelatedKloes;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the DTO's own KLOE objects with TickMarkVisibility set to true. It returns an
        /// empty list when the section has no KLOEs, and null on an exception.
        /// </summary>
        private List<AuditKLOE> ConvertDtoToModelForSelectAll(SectionKloesDto totalList)
        {
            try
            {
                LoggingManager.Enter("ConvertDtoToModelForSelectAll");
                var tempKloes = new List<AuditKLOE>();
                if (totalList.Kloes != null && totalList.Kloes.Any())
                {
                    foreach (var i in totalList.Kloes)
                    {
                        i.TickMarkVisibility = true;
                        tempKloes.Add(i);
                    }
                }
                LoggingManager.Exit("ConvertDtoToModelForSelectAll");
                return tempKloes;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Builds a display section from a DTO by adding the DTO's own AuditKLOE objects and
        /// setting their TickMarkVisibility to false. That is why every rebuild from Kloes clears
        /// the ticks on objects held elsewhere, such as SelectedKloes. A section with null or no
        /// KLOEs still keeps its id and name.
        /// </summary>
        private SectionKloesModel ConvertDtoToModel(SectionKloesDto totalList)
        {
            try
            {
                LoggingManager.Enter("ConvertDtoToModel");
                var tempSectionKloes = new SectionKloesModel();
                if (totalList.Kloes != null && totalList.Kloes.Any())
                {
                    foreach (var i in totalList.Kloes)
                    {
                        i.TickMarkVisibility = false;
                        tempSectionKloes.Add(i);
                    }
                }
                tempSectionKloes.SectionId = totalList.SectionId;
                tempSectionKloes.SectionName = totalList.SectionName;
                LoggingManager.Exit("ConvertDtoToModel");
                return tempSectionKloes;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // A failed conversion puts a null entry into the caller's list rather than leaving
                // the section out.
                return null;
            }
        }
    }
}
//End of Class
//End of Namespace
