/*
 * Backs the screen for editing an existing audit action. It loads the action's fields, lookup
 * lists, related KLOEs and comments, lets the user change them, and then saves or archives the
 * action. The constructor copies values from the given ActionOverviewModel into bindable
 * properties, creates the commands, and starts InitializeData without awaiting it. InitializeData
 * reads filters, levels, KLOEs, mandatory-field settings and comments from the server when a
 * connection is reported, and from local storage otherwise. Many property setters derive UI state
 * from the value they receive, so one assignment can change colours, visibility flags or picker
 * titles. Saving validates the form, builds an Actions object, writes it to the server and local
 * storage, records changed fields as timeline entries and pops the page.
 */
using Evsavik.Controls;
using Evsavik.Dal.Entities;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Dtos.HomeVisit;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.HomeVisit;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using Newtonsoft.Json;
using Plugin.Toasts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Evsavik.ViewModel.Audit
{
    /// <summary>
    /// View model for the edit-action page. OnPropertyChanged, BusyCounter, EmployeesLabelString
    /// and LoadConfiguredSoftLabels are used here but inherited from ViewModelBase, so every
    /// property change goes through the base class notification.
    /// </summary>
    public class EditActionViewModel:ViewModelBase
    {
        /// <summary>
        /// Holds the statuses, categories, priorities, employees and levels once InitializeData
        /// assigns it partway through loading. Saving and the level setter look up ids and settings
        /// by name here, so those lookups find nothing until it is set.
        /// </summary>
        ActionPlanViewFiltersDto _actionPlanViewFiltersDto;
        /// <summary>
        /// Navigation stack used after a save or an archive to remove the action details page and
        /// pop this one.
        /// </summary>
        readonly INavigation _navigation;

        private string _action;
        /// <summary>
        /// Setting the title also drives the 50-character counter. Empty or whitespace text turns
        /// the label red and shows "Characters: 0 / 50". Text of up to 50 characters turns it black
        /// and shows its length, so a 12-character title shows "Characters: 12 / 50". At 50 or more
        /// characters TitleExceededVisibility turns on. Above 50, neither colour branch runs, so
        /// the counter and colour keep their last values.
        /// </summary>
        public string Action
        {
            get { return _action; }
            set
            {
                _action = value; OnPropertyChanged("Action");
                // At exactly 50 characters this flag turns on, and the counter branch below still
                // runs because 50 is within its limit.
                if (!string.IsNullOrWhiteSpace(Action) && Action.Length >= 50)
                {
                    TitleExceededVisibility = true;
                }
                else
                {
                    TitleExceededVisibility = false;
                }
                if (string.IsNullOrWhiteSpace(Action))
                {
                    ActionTitleTextColour = Color.Red;
                    TotalCharactersText = "Characters: 0 / 50";
                }
                else if (Action.Length <= 50)
                {
                    ActionTitleTextColour = Color.Black;
                    TotalCharactersText = "Characters: " + Action.Length.ToString() + " / 50";
                }
            }
        }
        private string _description;

        /// <summary>
        /// Any non-whitespace description turns its label black. Null, empty or whitespace turns it
        /// red. The IsNullOrWhiteSpace test already covers the IsNullOrEmpty case.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value; OnPropertyChanged("Description");
                if (!string.IsNullOrEmpty(Description) && !string.IsNullOrWhiteSpace(Description))
                {
                    ShortDescriptionTextColor = Color.Black;
                }
                else
                {
                    ShortDescriptionTextColor = Color.Red;
                }
            }
        }
        private string _numberOfEmp;

        public string NumberOfEmp
        {
            get { return _numberOfEmp; }
            set { _numberOfEmp = value; OnPropertyChanged("NumberOfEmp"); }
        }
        private string _update;

        public string Update
        {
            get { return _update; }
            set { _update = value; OnPropertyChanged("Update"); }
        }
        private string _comment;

        /// <summary>
        /// IsCommnetsAvailable follows the comment box and is true only when the box holds
        /// non-whitespace text. AddCommentCommandHandler empties the box after posting, which sets
        /// the flag back to false.
        /// </summary>
        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment = value; OnPropertyChanged("Comment");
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

        /// <summary>
        /// Raw section and KLOE data loaded for this action. Each rebuild of the picker lists
        /// (first load, close, cancel, search) runs ConvertDtoToModel over this list, and those
        /// rebuilds reuse its AuditKLOE objects.
        /// </summary>
        public List<SectionKloesDto> Kloes { get; set; }
        private string _totalCharactersText;

        public string TotalCharactersText
        {
            get { return _totalCharactersText; }
            set { _totalCharactersText = value; OnPropertyChanged("TotalCharactersText"); }
        }
        private string _lessonsLearnt;

        public string LessonsLearnt
        {
            get
            {
                return _lessonsLearnt;
            }

            set
            {
                _lessonsLearnt = value; OnPropertyChanged("LessonsLearnt");
            }
        }

        private string _validatedComment;

        /// <summary>
        /// Sent with the update as ValidatedComment. Within this class only the binding and the
        /// save read or write it.
        /// </summary>
        public string ValidatedComments
        {
            get { return _validatedComment; }
            set { _validatedComment = value; OnPropertyChanged("ValidatedComments"); }
        }
        private string _validatedOutcomes;

        /// <summary>
        /// Sent with the update as Outcomes.
        /// </summary>
        public string OutComes
        {
            get { return _validatedOutcomes; }
            set { _validatedOutcomes = value; OnPropertyChanged("OutComes"); }
        }
        bool _isCommnetsAvailable;
        /// <summary>
        /// True only for the first build of the KLOE lists in InitializeData. While it is true,
        /// ConvertDtoToModel ticks the KLOEs named in the action's stored RelatedKloes and adds
        /// them to SelectedKloes. Close, cancel and search set it to false before they rebuild.
        /// </summary>
        bool _isLoadingSelectedKloesOnActionCreation;

        double _height;
        List<string> _categories;
        List<string> _relatedAudits;

        List<string> _priorities;
        /// <summary>
        /// Backing list for SelectedKloes, which holds the KLOEs the user has chosen. The
        /// constructor starts it empty, and close, cancel, select-all and the first load replace or
        /// extend it.
        /// </summary>
        public List<AuditKLOE> _selectedKloes;
        List<ActionUpdatesModel> _updates;
        string _kloeSearchText;
        List<EmpModel> _employees;
        List<string> RelatedKloeSelectedList;
        /// <summary>
        /// Number of distinct names in the action's comma-separated RelatedKloes, set in the
        /// constructor. ConvertDtoToModel ticks nothing while it is zero, and InitializeData uses
        /// it as the "Selected" count in the summary text.
        /// </summary>
        public int selectedRelatedKloe;
        bool _relatedKloeControlVisibility;
        List<string> _ownerNames;
        List<string> _responsibleNames;
        List<string> _actionStatus;
        List<string> _actionLevels;
        /// <summary>
        /// Comma-joined names of the confirmed selection, built by DoneCommandHandler.
        /// </summary>
        string _relatedKloes;
        /// <summary>
        /// Count of selected KLOEs when DoneCommandHandler last ran, used in the summary text.
        /// </summary>
        int _selectedKleoCount;
        string _selectedKloeText;
        string _tips;
        string _category;
        string _actionStatusSelected;
        private string _tipUpdatedEmployeeName;


        private bool _isEmployeeOutOfList;
        private bool _isCommentPopupVisibility;
        private bool _isOwnerFromOutOfList;
        private bool _isResponsibleEmployeeFromOutOfList;

        private bool _isEmployeePickerEnable;
        private bool _isResponsiblePersonMadatory;
        private bool _isOwnerMandatory;
        private bool _isArchieveVisible;
        private bool _titleExceededVisibility;
        private bool _isKloesVisible;
        private bool _isOwnerNameVisible;
        private bool _isResponsibleEmployeeVisible;
        private bool _isCqcBreachEnabled;
        private bool _isPermittedForCQCBreach;
        private bool _isLessonsLearntEditable;
        private bool _isValidated;

        /// <summary>
        /// List of sections with all their child kloes
        /// </summary>
        private List<SectionKloesModel> _relatedKloeList;

        /// <summary>
        /// List of sections with all their child kloes, by searching the sections/kloes
        /// these sections and kloes this one will collect all the sections and the kloes.
        /// based on the conditions.
        /// </summary>
        private List<SectionKloesModel> _relatedKloeListCopy;

        private List<int> _relatedKloeList1;


        /// <summary>
        /// The section list the picker displays. After a non-empty search it holds only sections
        /// with matches. Otherwise it is the same list object as RelatedKloeToListCopy, so a change
        /// to one shows in the other.
        /// </summary>
        public List<SectionKloesModel> RelatedKloeToList
        {
            get
            {
                return _relatedKloeList;
            }
            set
            {
                _relatedKloeList = value;
                OnPropertyChanged("RelatedKloeToList");
            }
        }

        public List<int> RelatedKloeToList1
        {
            get
            {
                return _relatedKloeList1;
            }
            set
            {
                _relatedKloeList1 = value;
                OnPropertyChanged("RelatedKloeToList1");
            }
        }


        /// <summary>
        /// List of sections with all their child kloes, by searching the sections/kloes
        /// these sections and kloes this one will collect all the sections and the kloes.
        /// based on the conditions.
        /// </summary>
        public List<SectionKloesModel> RelatedKloeToListCopy
        {
            get
            {
                return _relatedKloeListCopy;
            }
            set
            {
                _relatedKloeListCopy = value;
                OnPropertyChanged("RelatedKloeToListCopy");
            }
        }

        /// <summary>
        /// Height given to the comments list: 90 per loaded comment.
        /// </summary>
        private double _actionCommentsListHeight;
        private ObservableCollection<ActionCommentModel> _commentsList;

        ActionOverviewModel _actionOverviewModel;
        DateTime _dueDate;
        string _priority;
        string _homeName;
        private string _selectedOwnerName;
        private string _responsibleEmployee;
        private string _ownerName;
        private string _selectedResponsibleEmployee;
        /// <summary>
        /// Server requests stored in these fields start early in InitializeData and are awaited
        /// later, so they run while other loading continues. They stay null when offline or when
        /// levels are unavailable. The code that awaits them checks the network again, or checks
        /// for null, before doing so.
        /// </summary>
        private Task<List<ActionLevelEntity>> _actionLevelsListResponse;
        Task<List<SectionKloesDto>> _sectionKloeTask;
        private Task<List<MandatoryFieldsConfigDto>> _mandatoryFieldsConfigTask;
        private Task<List<ActionCommentDto>> _actionCommentsTask;
        private string _actionId;
        Action<int> _selectedCategory;
        int _selectedCategoryIndex;
        private bool _isOwnerOutOfList;
        private string _selectedActionLevel;
        private string _archiveComment;
        private bool _isArchiveButtonsVisible;
        private bool _isActionLevelsVisible;
        private bool _isPriorityVisible;
        private bool _isTipRequired;
        /// <summary>
        /// Starts true so the form counts as editable until a chosen level with a permission list
        /// says otherwise.
        /// </summary>
        private bool _hasEditLevelPermission = true;
        private string _selectedOwnerNameOutOfList;
        private string _selectedResponsibleNameOutOfList;
        private string _selectedResponsibleNameOutOfListPlaceholder;
        private string __selectedOwnerNameOutOfListPlaceholder;


        private string _employeePickerTitle;
        /// <summary>
        /// Page name passed to every Enter and Exit logging call in this class.
        /// </summary>
        private string _currentPage = "EditActionViewModel";
        private string _previouslySelectedEmployee; //used for retain exisitng the data in the Actions
        /// <summary>
        /// Owner full name as loaded with the action. If the picker still shows this name at save
        /// time, only the owner id is sent, with OwnerString null, and the name is put back
        /// afterwards for the timeline and the local copy.
        /// </summary>
        private string _previouslySelectedOwner;


        /// <summary>
        /// Choosing a level looks it up by name in the filters' UserLevels and copies three
        /// settings. ShowLevelSelector sets IsPriorityVisible, ShowTipsBox sets IsTipRequired, and
        /// an "edit" permission, compared without case, sets HasEditLevelPermission. When the
        /// filters or the level are missing, the first two fall back to false and edit permission
        /// to true. Null or whitespace values leave all three unchanged.
        /// </summary>
        public string SelectedActionLevel
        {
            get { return _selectedActionLevel; }
            set
            {
                _selectedActionLevel = value;
                OnPropertyChanged("SelectedActionLevel");
                if (SelectedActionLevel != null && !string.IsNullOrWhiteSpace(SelectedActionLevel))
                {
                    IsPriorityVisible = _actionPlanViewFiltersDto?.UserLevels?.FirstOrDefault(x => x.Name == SelectedActionLevel)?.ShowLevelSelector ?? false;
                    IsTipRequired = _actionPlanViewFiltersDto?.UserLevels?.FirstOrDefault(x => x.Name == SelectedActionLevel)?.ShowTipsBox ?? false;
                    HasEditLevelPermission = _actionPlanViewFiltersDto?.UserLevels?.FirstOrDefault(x => x.Name == SelectedActionLevel)?.Permissions?.Any(x => x.ToLower() == "edit") ?? true; ;
                }
            }
        }

        /// <summary>
        /// Shown only when the mandatory-field settings contain an "Owner Name" entry for the
        /// manage-actions form.
        /// </summary>
        public bool IsOwnerNameVisible
        {
            get
            {
                return _isOwnerNameVisible;
            }

            set
            {
                _isOwnerNameVisible = value; OnPropertyChanged("IsOwnerNameVisible");
            }
        }

        /// <summary>
        /// Shown only when the mandatory-field settings contain a "Responsible person" entry for
        /// the manage-actions form.
        /// </summary>
        public bool IsResponsibleEmployeeVisible
        {
            get
            {
                return _isResponsibleEmployeeVisible;
            }

            set
            {
                _isResponsibleEmployeeVisible = value; OnPropertyChanged("IsResponsibleEmployeeVisible");
            }
        }


        /// <summary>
        /// Set in InitializeData: false when the loaded status is Validated, compared without case,
        /// and true otherwise.
        /// </summary>
        public bool IsLessonsLearntEditable
        {
            get { return _isLessonsLearntEditable; }
            set { _isLessonsLearntEditable = value; OnPropertyChanged("IsLessonsLearntEditable"); }
        }



        public string ActionId
        {
            get { return _actionId; }
            set { _actionId = value; OnPropertyChanged("ActionId"); }
        }


        /// <summary>
        /// Whether the related-KLOE picker is offered. Set near the end of InitializeData from the
        /// "associate-actions-with-kloes" setting.
        /// </summary>
        public bool IsKloesVisible
        {
            get
            {
                return _isKloesVisible;
            }

            set
            {
                _isKloesVisible = value; OnPropertyChanged("IsKloesVisible");
            }
        }

        public AsyncRelayCommand CloseCommentPopUpCommand { get; set; }
        public AsyncRelayCommand ArchiveActionCommand { get; set; }
        public AsyncRelayCommand ClosePopUpCommand { get; set; }
        public AsyncRelayCommand AddCommentCommand { get; set; }
        public RelayCommand KloeCommand { get; set; }

        public RelayCommand SelectAllCommand { get; set; }

        public RelayCommand DoneCommand { get; set; }

        public RelayCommand CancelSelectionCommand { get; set; }

        public AsyncRelayCommand ArcheiveCommand { get; set; }

        public AsyncRelayCommand CancelArchiveActionCommand { get; set; }




        /// <summary>
        /// False when the page was opened from the audits tab or with isFromValvodex set; true
        /// otherwise.
        /// </summary>
        public bool IsArchieveVisible
        {
            get
            {
                return _isArchieveVisible;
            }

            set { _isArchieveVisible = value; OnPropertyChanged("IsArchieveVisible"); }
        }



        /// <summary>
        /// True while the title is 50 characters or longer. Set only by the Action setter.
        /// </summary>
        public bool TitleExceededVisibility
        {
            get
            {
                return _titleExceededVisibility;
            }

            set { _titleExceededVisibility = value; OnPropertyChanged("TitleExceededVisibility"); }
        }

        /// <summary>
        /// Shared by the owner and responsible pickers. Whichever of OwnerNames or ResponsibleNames
        /// is assigned last decides its value.
        /// </summary>
        public bool IsEmployeePickerEnable
        {
            get
            {
                return _isEmployeePickerEnable;
            }

            set { _isEmployeePickerEnable = value; OnPropertyChanged("IsEmployeePickerEnable"); }
        }


        /// <summary>
        /// "Select &lt;label&gt;" when names exist and "No &lt;label&gt; Available" when none
        /// exist. The label comes from EmployeesLabelString.
        /// </summary>
        public string EmployeePickerTitle
        {
            get { return _employeePickerTitle; }
            set { _employeePickerTitle = value; OnPropertyChanged("EmployeePickerTitle"); }
        }

        /// <summary>
        /// Placeholder for the typed-in responsible name. Set only when the loaded action stored
        /// the literal text "Not in List".
        /// </summary>
        public string SelectedResponsibleEmployeeNameOutOfListPlaceholder
        {
            get { return _selectedResponsibleNameOutOfListPlaceholder; }
            set { _selectedResponsibleNameOutOfListPlaceholder = value; OnPropertyChanged("SelectedResponsibleEmployeeNameOutOfListPlaceholder"); }
        }
        /// <summary>
        /// Placeholder for the typed-in owner name. Set only when the loaded action stored the
        /// literal text "Not in List".
        /// </summary>
        public string SelectedOwnerNameOutOfListPlaceholder
        {
            get { return __selectedOwnerNameOutOfListPlaceholder; }
            set { __selectedOwnerNameOutOfListPlaceholder = value; OnPropertyChanged("SelectedOwnerNameOutOfListPlaceholder"); }
        }

        /// <summary>
        /// True when the loaded action has a typed-in responsible name and no linked employee. At
        /// save time it decides whether SelectedResponsibleEmployeeNameOutOfList or
        /// ResponsibleEmployee supplies the name. Picking "Not in list" resets it to false.
        /// </summary>
        public bool IsResponsibleEmployeeFromOutOfList
        {
            get
            {
                return _isResponsibleEmployeeFromOutOfList;
            }

            set
            {
                _isResponsibleEmployeeFromOutOfList = value; OnPropertyChanged("IsResponsibleEmployeeFromOutOfList");
            }
        }

        /// <summary>
        /// Typed-in owner text. At save time it is used as OwnerString when IsOwnerFromOutOfList is
        /// set.
        /// </summary>
        public string SelectedOwnerNameOutOfList
        {
            get { return _selectedOwnerNameOutOfList; }
            set { _selectedOwnerNameOutOfList = value; OnPropertyChanged("SelectedOwnerNameOutOfList"); }
        }
        public string SelectedResponsibleEmployeeNameOutOfList
        {
            get { return _selectedResponsibleNameOutOfList; }
            set { _selectedResponsibleNameOutOfList = value; OnPropertyChanged("SelectedResponsibleEmployeeNameOutOfList"); }
        }

        /// <summary>
        /// Shown beside the tips box. It reads "N/A" when the loaded action has no name for whoever
        /// added the tip.
        /// </summary>
        public string TipUpdatedEmployeeName
        {
            get { return _tipUpdatedEmployeeName; }
            set { _tipUpdatedEmployeeName = value; OnPropertyChanged("TipUpdatedEmployeeName"); }
        }



        public bool IsArchiveButtonsVisible
        {
            get
            {
                return _isArchiveButtonsVisible;
            }

            set
            {
                _isArchiveButtonsVisible = value; OnPropertyChanged("IsArchiveButtonsVisible");
            }
        }



        /// <summary>
        /// The archive confirmation buttons appear only while this comment holds non-whitespace
        /// text.
        /// </summary>
        public string ArchiveComment
        {
            get
            {
                return _archiveComment;
            }

            set
            {
                _archiveComment = value;
                OnPropertyChanged("ArchiveComment");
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
        /// <summary>
        /// Follows the owner picker: true while it shows "Not in list", so the free-text owner
        /// entry is visible.
        /// </summary>
        public bool IsOwnerOutOfList
        {
            get
            {
                return _isOwnerOutOfList;
            }

            set { _isOwnerOutOfList = value; OnPropertyChanged("IsOwnerOutOfList"); }
        }

        public bool IsCommentPopupVisibility
        {
            get
            {
                return _isCommentPopupVisibility;
            }

            set
            {
                _isCommentPopupVisibility = value;
                OnPropertyChanged("IsCommentPopupVisibility");
            }
        }

        /// <summary>
        /// Priority description. It is mapped back to an id by exact match at save time, and an
        /// empty value sends a null priority id.
        /// </summary>
        public string Priority
        {
            get { return _priority; }
            set { _priority = value; OnPropertyChanged("Priority"); }
        }

        public string HomeName
        {
            get { return _homeName; }
            set { _homeName = value; OnPropertyChanged("HomeName"); }
        }
        public string Category
        {
            get { return _category; }
            set { _category = value; OnPropertyChanged("Category"); }
        }




        /// <summary>
        /// Picking "Not in list" shows the free-text owner entry and clears IsOwnerFromOutOfList.
        /// Any other value hides that entry.
        /// </summary>
        public string SelectedOwnerName
        {
            get { return _selectedOwnerName; }
            set
            {
                _selectedOwnerName = value; OnPropertyChanged("SelectedOwnerName");
                if (SelectedOwnerName == "Not in list")
                {
                    IsOwnerOutOfList = true;
                    IsOwnerFromOutOfList = false;
                }
                else
                {
                    IsOwnerOutOfList = false;
                }


            }
        }
        /// <summary>
        /// Assigning exactly "Not in list" also copies it into SelectedOwnerName, which runs that
        /// setter's visibility logic. The save falls back to this value for the owner name when
        /// IsOwnerFromOutOfList is false.
        /// </summary>
        public string OwnerName
        {
            get { return _ownerName; }
            set
            {
                _ownerName = value;
                OnPropertyChanged("OwnerName");
                if (OwnerName == "Not in list")
                {
                    SelectedOwnerName = OwnerName;
                }

            }
        }

        /// <summary>
        /// Same rule as SelectedOwnerName for the responsible person: "Not in list" shows the
        /// free-text entry and clears IsResponsibleEmployeeFromOutOfList.
        /// </summary>
        public string SelectedResponsibleEmployee
        {
            get { return _selectedResponsibleEmployee; }
            set
            {

                _selectedResponsibleEmployee = value;
                OnPropertyChanged("SelectedResponsibleEmployee");
                if (SelectedResponsibleEmployee == "Not in list")
                {
                    IsEmployeeOutOfList = true;
                    IsResponsibleEmployeeFromOutOfList = false;
                }
                else
                {
                    IsEmployeeOutOfList = false;
                }


            }
        }
        /// <summary>
        /// Follows the responsible picker: true while it shows "Not in list".
        /// </summary>
        public bool IsEmployeeOutOfList
        {
            get
            {
                return _isEmployeeOutOfList;
            }

            set { _isEmployeeOutOfList = value; OnPropertyChanged("IsEmployeeOutOfList"); }
        }
        /// <summary>
        /// Assigning exactly "Not in list" also copies it into SelectedResponsibleEmployee. The
        /// save falls back to this value for the name when IsResponsibleEmployeeFromOutOfList is
        /// false.
        /// </summary>
        public string ResponsibleEmployee
        {
            get { return _responsibleEmployee; }
            set
            {
                _responsibleEmployee = value;
                OnPropertyChanged("ResponsibleEmployee");
                if (ResponsibleEmployee == "Not in list")
                {
                    SelectedResponsibleEmployee = ResponsibleEmployee;
                }

            }
        }
        /// <summary>
        /// IsValidated becomes true only for the exact text "Validated"; any other value, including
        /// null, sets it to false.
        /// </summary>
        public string ActionStatus
        {
            get { return _actionStatusSelected; }
            set
            {
                _actionStatusSelected = value; OnPropertyChanged("ActionStatus");
                if (!string.IsNullOrEmpty(ActionStatus) && ActionStatus == "Validated")
                {
                    IsValidated = true;
                }
                else
                {
                    IsValidated = false;
                }

            }
        }
        /// <summary>
        /// Sent as DateDue. Only its date part is compared when deciding whether to record a
        /// deadline timeline entry.
        /// </summary>
        public DateTime DueDate
        {
            get { return _dueDate; }
            set { _dueDate = value; OnPropertyChanged("DueDate"); }
        }
        /// <summary>
        /// Replaced with a new collection each time LoadActionComments gets at least one comment.
        /// </summary>
        public ObservableCollection<ActionCommentModel> CommentsList
        {
            get { return _commentsList; }
            set { _commentsList = value; OnPropertyChanged("CommentsList"); }
        }



        public bool IsCommnetsAvailable
        {
            get
            {
                return _isCommnetsAvailable;
            }

            set
            {
                _isCommnetsAvailable = value; OnPropertyChanged("IsCommnetsAvailable");
            }
        }
        public double ActionCommentsListHeight
        {
            get
            {
                return _actionCommentsListHeight;
            }

            set { _actionCommentsListHeight = value; OnPropertyChanged("ActionCommentsListHeight"); }
        }

        /// <summary>
        /// Each change reruns SearchCommandHandler, so the KLOE list filters as the user types.
        /// </summary>
        public string KloeSearchText
        {
            get
            {
                return _kloeSearchText;
            }

            set
            {
                _kloeSearchText = value; OnPropertyChanged("KloeSearchText");
                SearchCommandHandler();
            }
        }
        public List<AuditKLOE> SelectedKloes
        {
            get
            {
                return _selectedKloes;
            }

            set
            {
                _selectedKloes = value;
                OnPropertyChanged("SelectedKloes");
            }
        }
        public List<string> ActionStatuses
        {
            get
            {
                return _actionStatus;
            }
            set
            {
                _actionStatus = value;
                OnPropertyChanged("ActionStatuses");
            }
        }

        /// <summary>
        /// A non-empty list enables the employee picker with the title "Select &lt;label&gt;". Null
        /// or empty disables it with "No &lt;label&gt; Available".
        /// </summary>
        public List<string> OwnerNames
        {
            get
            {
                return _ownerNames;
            }
            set
            {
                _ownerNames = value;
                OnPropertyChanged("OwnerNames");
                if (OwnerNames != null && OwnerNames.Count > 0)
                {
                    IsEmployeePickerEnable = true;
                    EmployeePickerTitle = "Select " + EmployeesLabelString;
                }
                else
                {
                    IsEmployeePickerEnable = false;
                    EmployeePickerTitle = "No " + EmployeesLabelString + " Available";
                }
            }
        }

        /// <summary>
        /// Same picker enable and title logic as OwnerNames, written to the same two properties.
        /// </summary>
        public List<string> ResponsibleNames
        {
            get
            {
                return _responsibleNames;
            }
            set
            {
                _responsibleNames = value;
                OnPropertyChanged("ResponsibleNames");
                if (ResponsibleNames != null && ResponsibleNames.Count > 0)
                {
                    IsEmployeePickerEnable = true;
                    EmployeePickerTitle = "Select " + EmployeesLabelString;
                }
                else
                {
                    IsEmployeePickerEnable = false;
                    EmployeePickerTitle = "No " + EmployeesLabelString + " Available";
                }
            }
        }

        /// <summary>
        /// True while the KLOE selection popup is open. KloeCommandHandler opens it; Done and Close
        /// close it.
        /// </summary>
        public bool RelatedKloeControlVisibility
        {
            get
            {
                return _relatedKloeControlVisibility;
            }
            set
            {
                _relatedKloeControlVisibility = value;
                OnPropertyChanged("RelatedKloeControlVisibility");
            }
        }

        /// <summary>
        /// Summary shown on the KLOE field. InitializeData writes "Selected: n Out of total",
        /// DoneCommandHandler writes "n of total selected", and both write "Please select" when
        /// nothing is chosen.
        /// </summary>
        public string SelectedKloeText
        {
            get
            {
                return _selectedKloeText;
            }
            set
            {
                _selectedKloeText = value;
                OnPropertyChanged("SelectedKloeText");
            }
        }

        public bool IsPriorityVisible
        {
            get
            {
                return _isPriorityVisible;
            }
            set
            {
                _isPriorityVisible = value;
                OnPropertyChanged("IsPriorityVisible");
            }
        }

        public bool IsTipRequired
        {
            get
            {
                return _isTipRequired;
            }
            set
            {
                _isTipRequired = value;
                OnPropertyChanged("IsTipRequired");
            }
        }

        public bool HasEditLevelPermission
        {
            get
            {
                return _hasEditLevelPermission;
            }
            set
            {
                _hasEditLevelPermission = value;
                OnPropertyChanged("HasEditLevelPermission");
            }
        }


        /// <summary>
        /// Sent as ActionTipComment on save.
        /// </summary>
        public string Tips
        {
            get
            {
                return _tips;
            }

            set
            {
                _tips = value; OnPropertyChanged("Tips");
            }
        }

        /// <summary>
        /// Not assigned inside this class; only the binding sets it.
        /// </summary>
        public int SelectedCategoryIndex
        {
            get { return _selectedCategoryIndex; }
            set { _selectedCategoryIndex = value; OnPropertyChanged("SelectedCategoryIndex"); }
        }

        public List<ActionUpdatesModel> Updates
        {
            get
            {
                return _updates;
            }


            set
            {
                _updates = value;
                OnPropertyChanged("Updates");
            }
        }

        public List<EmpModel> Employees
        {
            get
            {
                return _employees;
            }

            set
            {
                _employees = value;
                OnPropertyChanged("Employees");
            }
        }

        /// <summary>
        /// Category descriptions from the filters, sorted alphabetically.
        /// </summary>
        public List<string> Categories
        {
            get
            {
                return _categories;
            }

            set
            {
                _categories = value;
                OnPropertyChanged("Categories");
            }
        }

        public List<string> RelatedAudits
        {
            get
            {
                return _relatedAudits;
            }

            set
            {
                _relatedAudits = value;
                OnPropertyChanged("RelatedAudits");
            }
        }

        public List<string> Priorities
        {
            get
            {
                return _priorities;
            }

            set
            {
                _priorities = value;
                OnPropertyChanged("Priorities");
            }
        }

        public List<string> ActionLevels
        {
            get
            {
                return _actionLevels;
            }

            set
            {
                _actionLevels = value;
                OnPropertyChanged("ActionLevels");
            }
        }


        public double Height
        {
            get
            {
                return _height;
            }

            set
            {
                _height = value; OnPropertyChanged("Height");
            }
        }

        /// <summary>
        /// True when the loaded action has a typed-in owner and no linked owner. At save time it
        /// decides whether SelectedOwnerNameOutOfList or OwnerName supplies the name. Picking "Not
        /// in list" resets it to false.
        /// </summary>
        public bool IsOwnerFromOutOfList
        {
            get
            {
                return _isOwnerFromOutOfList;
            }

            set { _isOwnerFromOutOfList = value; OnPropertyChanged("IsOwnerFromOutOfList"); }
        }

        /// <summary>
        /// Shown only when the action-level list loads with at least one entry. While shown, the
        /// save requires a selected level.
        /// </summary>
        public bool IsActionLevelsVisible
        {
            get
            {
                return _isActionLevelsVisible;
            }

            set
            {
                _isActionLevelsVisible = value; OnPropertyChanged("IsActionLevelsVisible");
            }
        }
        /// <summary>
        /// Mirrors _isResponsiblePersonMadatory, which the save checks. MadatoryFieldsInformation
        /// sets both together.
        /// </summary>
        public bool IsResponsiblePersonMandatory
        {
            get
            {
                return _isResponsiblePersonMadatory;
            }

            set
            {
                _isResponsiblePersonMadatory = value; OnPropertyChanged("IsResponsiblePersonMandatory");
            }
        }

        public bool IsOwnerMandatory
        {
            get
            {
                return _isOwnerMandatory;
            }

            set { _isOwnerMandatory = value; OnPropertyChanged("IsOwnerMandatory"); }
        }

        /// <summary>
        /// Sent as IsCqcBreach on save. Loaded from the action in the constructor.
        /// </summary>
        public bool IsCqcBreachEnabled
        {
            get => _isCqcBreachEnabled;
            set
            {
                _isCqcBreachEnabled = value;
                OnPropertyChanged("IsCqcBreachEnabled");
            }
        }

        /// <summary>
        /// Result of the CanSetCQCBreach feature check made in InitializeData.
        /// </summary>
        public bool IsPermittedForCQCBreach
        {
            get => _isPermittedForCQCBreach;
            set
            {
                _isPermittedForCQCBreach = value;
                OnPropertyChanged("IsPermittedForCQCBreach");
            }
        }

        private Color _actionTitleTextcolor;
        private Color _shortDescriptiontextColor;

        /// <summary>
        /// Red while the title is empty and black while it has up to 50 characters, as set by the
        /// Action setter.
        /// </summary>
        public Color ActionTitleTextColour
        {
            get { return _actionTitleTextcolor; }
            set
            {
                _actionTitleTextcolor = value;
                OnPropertyChanged("ActionTitleTextColour");
            }
        }
        public Color ShortDescriptionTextColor
        {
            get { return _shortDescriptiontextColor; }
            set
            {
                _shortDescriptiontextColor = value;
                OnPropertyChanged("ShortDescriptionTextColor");
            }
        }

        public bool IsValidated
        {
            get { return _isValidated; }
            set
            {
                _isValidated = value;
                OnPropertyChanged("IsValidated");
            }
        }
        /// <summary>
        /// Timeline entries build up here until a save or a comment post sends them, after which
        /// the list is cleared so that each entry is sent only once.
        /// </summary>
        List<ActionTimeline> actionTimelines = new List<ActionTimeline>();

        /// <summary>
        /// loadSelectedItem is kept in _selectedCategory. isFromValvodex and isFromAuditsTab only
        /// decide whether archiving is offered. Any exception is logged and not rethrown, so a
        /// failure leaves a partly filled view model.
        /// </summary>
        public EditActionViewModel(ActionOverviewModel actionOverviewModel, INavigation navigation,
            Action<int> loadSelectedItem = null, bool isFromValvodex = false, bool isFromAuditsTab = false)
        {
            try
            {
                LoggingManager.Enter("EditActionViewModel-Constructor", _currentPage);

                // The archive option is hidden when the screen is opened from the audits tab or
                // when the isFromValvodex flag is set.
                if (isFromAuditsTab | isFromValvodex)
                {
                    IsArchieveVisible = false;
                }
                else
                {
                    IsArchieveVisible = true;
                }
                _selectedCategory = loadSelectedItem;
                _navigation = navigation;
                // Assigned through properties rather than fields so the setters run: the title
                // counter and colours, and the description colour, are set immediately.
                Action = actionOverviewModel.ActionTitle;
                ActionId = actionOverviewModel.ActionId.ToString();
                _actionOverviewModel = actionOverviewModel;
                Description = actionOverviewModel.ActionDescription;
                LessonsLearnt = actionOverviewModel.LessonsLearnt;
                IsCqcBreachEnabled = actionOverviewModel.IsCqcBreach;
                SelectedKloes = new List<AuditKLOE>();
                IsOwnerFromOutOfList = false;
                IsResponsibleEmployeeFromOutOfList = false;
                HomeName = _actionOverviewModel.HomeName;

                Tips = _actionOverviewModel.ActionTipComment;
                TipUpdatedEmployeeName = _actionOverviewModel.TipAddedByEmployeeName ?? "N/A";

                Priority = _actionOverviewModel.PriorityDesc;
                // DateDue is nullable, and Convert.ToDateTime turns a null value into
                // DateTime.MinValue rather than throwing.
                DueDate = Convert.ToDateTime(_actionOverviewModel.DateDue);

                // The commands exist before InitializeData finishes. The filters that the save and
                // level logic depend on are only assigned partway through that method.
                AddCommentCommand = new AsyncRelayCommand(AddCommentCommandHandler);
                SelectAllCommand = new RelayCommand(SelectAllCommandHandler);
                DoneCommand = new RelayCommand(DoneCommandHandler);
                CancelSelectionCommand = new RelayCommand(CancelSelectionCommandHandler);
                KloeCommand = new RelayCommand(KloeCommandHandler);
                ArchiveActionCommand = new AsyncRelayCommand(ArchiveActionCommandHandler);
                ArcheiveCommand = new AsyncRelayCommand(ArchiveCompletedActionCommandHandler);
                ClosePopUpCommand = new AsyncRelayCommand(ClosePopUpCommandHandler);
                CancelArchiveActionCommand = new AsyncRelayCommand(CancelArchiveActionCommandHandler);
                CloseCommentPopUpCommand = new AsyncRelayCommand(CloseCommentPopUpCommandHandler);
                AddEmployeeCommand = new AsyncRelayCommand(AddEmployeeCommandHandler);
                SaveChangedActionCommand = new AsyncRelayCommand(UpdateActionCommandHandler);

                // A typed-in owner is stored as OwnerString with no linked full name. In that case
                // the free-text owner field is shown with the stored text, or with a placeholder
                // when the stored text is the literal "Not in List".
                if (_actionOverviewModel.ActionOwnerFullName == null && _actionOverviewModel.OwnerString != null)
                {
                    IsOwnerFromOutOfList = true;
                    if (_actionOverviewModel.OwnerString == "Not in List")
                    {
                        SelectedOwnerNameOutOfListPlaceholder = "Enter Owner.....";
                    }
                    else
                    {
                        SelectedOwnerNameOutOfList = _actionOverviewModel.OwnerString;
                    }

                }
                // Same handling for a typed-in responsible person stored in ResponsibleString.
                if (_actionOverviewModel.ActionResponsibleEmpFullName == null && _actionOverviewModel.ResponsibleString != null)
                {
                    IsResponsibleEmployeeFromOutOfList = true;
                    if (_actionOverviewModel.ResponsibleString == "Not in List")
                    {
                        SelectedResponsibleEmployeeNameOutOfListPlaceholder = "Enter responsible.....";
                    }
                    else
                    {
                        SelectedResponsibleEmployeeNameOutOfList = _actionOverviewModel.ResponsibleString;
                    }
                }
                if (_actionOverviewModel.RelatedKloes != null)
                {
                    // Counts distinct names. For example, "A,B,A" splits into three items,
                    // Distinct leaves A and B, so the count is 2. Names are not trimmed, so "A, B"
                    // counts "A" and " B" as different names.
                    selectedRelatedKloe = _actionOverviewModel.RelatedKloes?.Split(',')?.Distinct()?.Count() ?? 0;

                }

                else if (_actionOverviewModel.RelatedKloes == null)
                {
                    selectedRelatedKloe = 0;
                }

                // InitializeData is async void, so the constructor returns before loading ends.
                // Its exceptions are caught inside it, not by the catch here.
                InitializeData();
                LoggingManager.Exit("EditActionViewModel-Constructor", _currentPage);
            }

            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Loads everything the screen needs, in this order: the KLOE setting, soft labels, the
        /// CQC-breach permission, action levels, filters and employees, KLOEs, mandatory-field
        /// settings and comments. When online it starts the server requests first and awaits them
        /// later; offline it reads local copies. BusyCounter goes up at the start and down after
        /// comments load.
        /// </summary>
        private async void InitializeData()
        {
            try
            {
                LoggingManager.Enter("InitializeData", _currentPage);
                BusyCounter = BusyCounter + 1;
                // Started without awaiting and awaited near the end. Its string result decides
                // whether the KLOE picker is shown.
                var response = Evsavik.Services.Local.AuditLocalServices.GenericAuditLocalServices.Instance
                     .GetSelectedKeyDetailsFromServer("associate-actions-with-kloes");


                await LoadConfiguredSoftLabels();
                IsPermittedForCQCBreach = await PermissionsService.Instance.IsUserAccessableToTheFeature("CanSetCQCBreach");
                var filters = new ActionPlanViewFiltersDto();

                // The level-list request starts only when levels are reported available. Otherwise
                // _actionLevelsListResponse stays null and the level picker is hidden below.
                if (await GenericAuditService.Instance.CheckForActionLevelsAvaiability())
                {
                    _actionLevelsListResponse = GenericAuditService.Instance.GetActionLevelsList();
                }



                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    // All four requests start here before any is awaited, so they run at the same
                    // time.
                    Task<ActionPlanViewFiltersDto> filtersTask = GenericAuditService.Instance.GetAllFiltersForAuditActions();
                    _sectionKloeTask = GenericAuditService.Instance.GetSectionKloesForExistedActions(_actionOverviewModel.ActionId);
                    _actionCommentsTask = GenericAuditService.Instance.GetSelectedActionComments(_actionOverviewModel.ActionId); ;
                    _mandatoryFieldsConfigTask = GenericAuditService.Instance.GetManditaryFielddetails();


                    filters = await filtersTask;
                    // Fresh filters are copied to local storage on a background task that is not
                    // awaited, so storing them does not delay the screen. Offline loads read this
                    // stored copy.
                    if (filters != null)
                        _ = Task.Run(async () =>
                          await HomeVisitLocalService.Instance.LoadActionFiltersToLocal(filters));
                }
                else
                {
                    filters = await HomeVisitLocalService.Instance.GetFiltersFromLocal();
                }

                // Starts as an empty list so that, when no level request was made, the branch
                // below hides the level picker.
                List<ActionLevelEntity> actionLevelEntities = new List<ActionLevelEntity>();

                if (_actionLevelsListResponse != null)
                {
                    actionLevelEntities = await _actionLevelsListResponse;
                }


                if (actionLevelEntities != null && actionLevelEntities.Count > 0)
                {
                    ActionLevels = actionLevelEntities.Select(x => x.Name).ToList();

                    if (filters != null)
                    {
                        // The filters' UserLevels are replaced with the converted level entities.
                        // Every later level lookup by name or id uses this list.
                        filters.UserLevels = actionLevelEntities.Select(ConvertActionLevelEntityToDto).ToList();
                        if (filters.UserLevels?.ToList().Count > 0)
                        {
                            // Sets an empty string only when no level is selected yet. The next
                            // line then picks the action's level by LevelId, which leaves the
                            // value null when no level has that id.
                            SelectedActionLevel ??= string.Empty;
                            SelectedActionLevel = filters.UserLevels.FirstOrDefault(x => x.Id == _actionOverviewModel.LevelId)?.Name;
                        }
                    }



                    IsActionLevelsVisible = true;
                }
                else
                {
                    IsActionLevelsVisible = false;
                }

                // Stored on this view model and in ApplicationContext.ActionFilters, even when
                // null.
                _actionPlanViewFiltersDto = filters;
                ApplicationContext.ActionFilters = filters;

                if (filters != null)
                {
                    // Statuses, Categories, Priorities and Employee are read without null checks,
                    // so loaded filters must contain all four lists.
                    ActionStatuses = filters.Statuses.Select(x => x.ActionStatusDescription).ToList();
                    // Assigning the status also sets IsValidated through the ActionStatus setter.
                    ActionStatus = _actionOverviewModel.StatusDescription;

                    Categories = filters.Categories.Select(x => x.ActionCategoryDescription).ToList();
                    Categories = Categories.OrderBy(x => x).ToList();
                    Category = _actionOverviewModel.CategoryDesc;

                    Priorities = filters.Priorities.Select(x => x.ActionPriorityDescription).ToList();
                    Priority = _actionOverviewModel.PriorityDesc;

                    // Lessons learnt become read-only once the loaded status is Validated,
                    // compared without case.
                    if (ActionStatus?.ToLower() == "Validated".ToLower())
                    {
                        IsLessonsLearntEditable = false;
                    }
                    else
                    {
                        IsLessonsLearntEditable = true;
                    }

                    // Employee names are converted to sentence case in place. Picker text and the
                    // save's name lookups therefore compare against that form.
                    filters.Employee.ForEach(x => x.FullName = Helper.ConvertStringToSentanceCase(x.FullName));
                    ResponsibleNames = filters.Employee.Select(x => x.FullName).ToList();
                    ResponsibleNames = ResponsibleNames.OrderBy(x => x).ToList();
                    // The ResponsibleNames and OwnerNames setters both set the picker enable flag
                    // and title, so this last assignment decides them.
                    OwnerNames = filters.Employee.Select(x => x.FullName).ToList();
                }
                // The ?. keeps a null list null when filters could not be loaded, instead of
                // throwing.
                OwnerNames = OwnerNames?.OrderBy(x => x).ToList();
                // With no linked responsible employee, the picker shows "Not in List". Otherwise
                // the name is found by EmployeeFk among the filter employees and sentence-cased,
                // falling back to "Not in List" when the id is not there. The loaded full name is
                // kept to detect an unchanged choice at save time.
                if (string.IsNullOrEmpty(_actionOverviewModel.ActionResponsibleEmpFullName) || string.IsNullOrWhiteSpace(_actionOverviewModel.ActionResponsibleEmpFullName))
                {
                    SelectedResponsibleEmployee = "Not in List";
                }
                else
                {
                    string empName = filters?.Employee?.FirstOrDefault(x => x.Id == _actionOverviewModel.EmployeeFk)?.FullName;
                    SelectedResponsibleEmployee = Helper.ConvertStringToSentanceCase(empName ?? "Not in List");
                    _previouslySelectedEmployee = _actionOverviewModel.ActionResponsibleEmpFullName;
                }
                // Same selection logic for the owner, using OwnerFk and the owner full name.
                if (string.IsNullOrWhiteSpace(_actionOverviewModel.ActionOwnerFullName) || string.IsNullOrEmpty(_actionOverviewModel.ActionOwnerFullName))
                {
                    SelectedOwnerName = "Not in List";
                }
                else
                {
                    string empName = filters?.Employee?.FirstOrDefault(x => x.Id == _actionOverviewModel.OwnerFk)?.FullName;
                    SelectedOwnerName = Helper.ConvertStringToSentanceCase(empName ?? "Not in List");
                    _previouslySelectedOwner = _actionOverviewModel.ActionOwnerFullName;
                }

                List<SectionKloesDto> kloesForExistedAction = new List<SectionKloesDto>();

                // Only a saved action (ActionId not 0) has its KLOEs fetched from the server while
                // online, and the result is also stored locally. A new or offline action reads its
                // KLOEs from local storage by ActionGuid.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _actionOverviewModel.ActionId != 0)
                {
                    //fetching kloes of a existed kloes under the action
                    kloesForExistedAction = await _sectionKloeTask;

                    await Evsavik.Services.Local.AuditLocalServices.GenericAuditLocalServices.Instance
                   .LoadSelectedActionRelatedKloesInLocal(kloesForExistedAction, _actionOverviewModel);

                }
                else
                {
                    kloesForExistedAction = await Evsavik.Services.Local.AuditLocalServices.GenericAuditLocalServices.Instance
                        .GetKloesFromLocal(_actionOverviewModel.ActionGuid);
                }

                Kloes = kloesForExistedAction;
                // Set before the conversion so ConvertDtoToModel ticks the KLOEs already linked to
                // the action and adds them to SelectedKloes.
                _isLoadingSelectedKloesOnActionCreation = true;
                RelatedKloeToList = Kloes?.Select(ConvertDtoToModel)?.ToList();
                // Both properties now point to the same list object.
                RelatedKloeToListCopy = RelatedKloeToList;

                // The summary compares the stored KLOE count with the total in all sections. For
                // example, RelatedKloes "A,B" with sections of 3 and 4 KLOEs shows "Selected: 2
                // Out of 7".
                if (string.IsNullOrEmpty(_actionOverviewModel.RelatedKloes) || string.IsNullOrWhiteSpace(_actionOverviewModel.RelatedKloes))
                {
                    SelectedKloeText = "Please select";
                }
                else
                {
                    if (selectedRelatedKloe == 0)
                    {
                        SelectedKloeText = "Please select";
                    }
                    else
                    {
                        int totalNumberOfKLOEs = 0;

                        if (kloesForExistedAction != null)
                        {
                            foreach (var item in kloesForExistedAction)
                            {
                                // Each section's Kloes list must be non-null here, because Count
                                // is read directly.
                                totalNumberOfKLOEs = totalNumberOfKLOEs + item.Kloes.Count;
                            }

                            SelectedKloeText = "Selected: " + selectedRelatedKloe.ToString() + " Out of " + totalNumberOfKLOEs.ToString();
                        }


                    }
                }

                // MadatoryFieldsInformation is async void and not awaited, so the mandatory and
                // visibility flags may be set after this method has moved on.
                MadatoryFieldsInformation();

                string listEntries = await response;
                // Convert.ToBoolean accepts "true" or "false" in any case. "true" shows the KLOE
                // picker, a null setting also shows it, and "false" leaves IsKloesVisible at its
                // current value. Other non-null text throws FormatException, and the outer catch
                // logs it, skipping the rest of this method.
                if (listEntries != null && !string.IsNullOrWhiteSpace(listEntries) && Convert.ToBoolean(listEntries))
                {
                    IsKloesVisible = true;
                }
                else if (Convert.ToBoolean(listEntries))
                {
                    IsKloesVisible = false;
                }
                if (listEntries == null)
                {
                    IsKloesVisible = true;
                }

                // Recomputed here because the SelectedActionLevel assignment above ran before
                // _actionPlanViewFiltersDto was set, when the setter could not find the level.
                HasEditLevelPermission = _actionPlanViewFiltersDto?.UserLevels?.FirstOrDefault(x => x.Name == SelectedActionLevel)?.Permissions?.Any(x => x.ToLower() == "edit") ?? true; ;

                // Comments load last, and the busy counter drops only after they arrive.
                await LoadActionComments();
                BusyCounter = BusyCounter - 1;
                LoggingManager.Exit("InitializeData", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);

            }
        }

        /// <summary>
        /// Reads the "Manage Actions Form" settings for "Responsible person" and "Owner Name",
        /// matched without case. A found entry shows that field and makes it required when
        /// IsMandatory is true, with null counting as false. A missing entry hides the field and
        /// makes it optional. Online it awaits the request InitializeData started and stores the
        /// result locally; offline it reads the stored copy. An empty or null result changes no
        /// flags.
        /// </summary>
        private async void MadatoryFieldsInformation()
        {
            try
            {
                LoggingManager.Enter("MadatoryFieldsInformation", _currentPage);
                List<MandatoryFieldsConfigDto> details = new List<MandatoryFieldsConfigDto>();
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var manditoryFieldDetailsFromServer = await _mandatoryFieldsConfigTask;
                    await GenericAuidtInstanceLocalService.Instance.LoadManditoryFieldDetailsInLocal(manditoryFieldDetailsFromServer);
                    details = manditoryFieldDetailsFromServer;
                }
                else
                {
                    details = await GenericAuidtInstanceLocalService.Instance.GetMandataryFieldsDetailsFromLocal();
                }
                if (details != null && details.Count > 0)
                {
                    MandatoryFieldsConfigDto ResponsiblePersonDetails = details.FirstOrDefault(x => x.FormName.ToLower() == "Manage Actions Form".ToLower() && x.FieldName.ToLower() == "Responsible person".ToLower());
                    if (ResponsiblePersonDetails != null)
                    {
                        // The private field drives the save-time check, and the property drives
                        // the UI marker.
                        _isResponsiblePersonMadatory = ResponsiblePersonDetails.IsMandatory.GetValueOrDefault();
                        IsResponsiblePersonMandatory = _isResponsiblePersonMadatory;
                        IsResponsibleEmployeeVisible = true;
                    }
                    else
                    {
                        _isResponsiblePersonMadatory = false;
                        IsResponsibleEmployeeVisible = false;
                    }
                    MandatoryFieldsConfigDto OwnerDetails = details.FirstOrDefault(x => x.FormName.ToLower() == "Manage Actions Form".ToLower() && x.FieldName.ToLower() == "Owner Name".ToLower());
                    if (OwnerDetails != null)
                    {
                        _isOwnerMandatory = OwnerDetails.IsMandatory.GetValueOrDefault();
                        IsOwnerMandatory = _isOwnerMandatory;
                        IsOwnerNameVisible = true;
                    }
                    else
                    {
                        _isOwnerMandatory = false;
                        IsOwnerNameVisible = false;
                    }

                }
                LoggingManager.Exit("MadatoryFieldsInformation", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Permissions are stored as a JSON array string. For example, ["edit","complete"] becomes
        /// a two-item list. A blank string gives an empty list, so level permission checks see an
        /// empty list rather than null for levels converted here.
        /// </summary>
        private ActionLevel ConvertActionLevelEntityToDto(ActionLevelEntity actionLevelEntity)
        {
            return new ActionLevel()
            {
                Id = actionLevelEntity.Id,
                Name = actionLevelEntity.Name,
                ShowTipsBox = actionLevelEntity.ShowTipsBox,
                ShowLevelSelector = actionLevelEntity.ShowLevelSelector,
                Permissions = !string.IsNullOrWhiteSpace(actionLevelEntity.PermissionsString) ? JsonConvert.DeserializeObject<List<string>>(actionLevelEntity.PermissionsString) : new List<string>()
            };
        }
        /// <summary>
        /// Closes the KLOE popup and keeps the ticked items. It collects each ticked KLOE across
        /// the displayed sections into a new SelectedKloes, rebuilds both lists from Kloes, removes
        /// duplicate names and refreshes the summary through DoneCommandHandler. Items still
        /// flagged IsKloeSelected have their tick cleared first, so they are not collected.
        /// </summary>
        private async Task ClosePopUpCommandHandler()
        {
            try
            {
                LoggingManager.Enter("ClosePopUpCommandHandler", _currentPage);
                SelectedKloes = new List<AuditKLOE>();
                foreach (var item in RelatedKloeToList)
                {
                    RelatedKloeToList[RelatedKloeToList.IndexOf(item)].Where(x => x.IsKloeSelected).ForEach(x => x.TickMarkVisibility = false);
                    SelectedKloes.AddRange(RelatedKloeToList[RelatedKloeToList.IndexOf(item)].Where(x => x.TickMarkVisibility).ToList());

                }

                _isLoadingSelectedKloesOnActionCreation = false;
                // With the first-load flag now false, ConvertDtoToModel ticks KLOEs whose names
                // are in SelectedKloes, provided the action had related KLOEs when opened.
                RelatedKloeToListCopy = Kloes?.Select(ConvertDtoToModel)?.ToList();
                RelatedKloeToList = RelatedKloeToListCopy;
                RelatedKloeToList.ForEach(x => x.ForEach(y => y.IsKloeSelected = false));

                // Keeps the first KLOE for each name, so a name found in two sections counts once.
                SelectedKloes = SelectedKloes.GroupBy(x => x.KLOEname).Select(x => x.FirstOrDefault()).ToList();
                DoneCommandHandler();
                RelatedKloeControlVisibility = false;

                LoggingManager.Exit("ClosePopUpCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);

            }
        }

        /// <summary>
        /// Hides the comment popup without archiving or clearing ArchiveComment.
        /// </summary>
        private async Task CancelArchiveActionCommandHandler()
        {
            try
            {
                LoggingManager.Enter("CancelArchiveActionCommandHandler", _currentPage);
                IsCommentPopupVisibility = false;
                LoggingManager.Exit("CancelArchiveActionCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);

            }
        }

        /// <summary>
        /// Only opens the KLOE popup. The lists are already built by InitializeData or by an
        /// earlier close, cancel or search.
        /// </summary>
        private void KloeCommandHandler()
        {
            try
            {
                LoggingManager.Enter("KloeCommandHandler", null);
                RelatedKloeControlVisibility = true;
                LoggingManager.Exit("KloeCommandHandler", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Confirms the selection. It clears IsKloeSelected on the shown items, joins the selected
        /// names into _relatedKloes and writes the summary. For example, 2 selected out of sections
        /// with 3 and 4 KLOEs gives "2 of 7 selected"; nothing selected gives "Please select". Then
        /// it closes the popup.
        /// </summary>
        private void DoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter("DoneCommandHandler", _currentPage);
                RelatedKloeToList.ForEach(x => x.ForEach(y => y.IsKloeSelected = false));

                int count = SelectedKloes.Count();
                _selectedKleoCount = count;
                StringBuilder sb = new StringBuilder();
                foreach (var item in SelectedKloes)
                {
                    // A comma goes before each name and the leading one is removed below, so A and
                    // B give "A,B". With nothing selected the builder stays empty and
                    // _relatedKloes keeps its previous value.
                    sb.Append(",");
                    sb.Append(item.KLOEname);
                }
                if (sb.Length > 0)
                {
                    sb.Remove(0, 1);
                    _relatedKloes = sb.ToString();
                }

                int totalNumberOfKLOEs = 0;

                // Counts from the full copy, not the possibly filtered display list, so an active
                // search does not change the total.
                foreach (var item in RelatedKloeToListCopy)
                {
                    foreach (var x in item)
                    {
                        totalNumberOfKLOEs++;
                    }
                }

                if (count > 0)
                {
                    SelectedKloeText = _selectedKleoCount.ToString() + " of " + totalNumberOfKLOEs.ToString() + " selected";
                }
                else
                {
                    SelectedKloeText = "Please select";
                }
                RelatedKloeControlVisibility = false;
                LoggingManager.Exit("DoneCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        public AsyncRelayCommand AddEmployeeCommand { get; set; }
        public AsyncRelayCommand SaveChangedActionCommand { get; set; }
        /// <summary>
        /// Validates the form, builds an Actions object and saves it. Checks run in this order:
        /// required text fields and level, priority when shown, owner and responsible person when
        /// configured as mandatory, then the level's validate or complete permission. Each failed
        /// check shows a message and returns without saving. When online, an existing action goes
        /// to the server and a background task records timeline entries. Every path that passes
        /// validation then writes the action locally, shows "Action Updated" and pops the page.
        /// </summary>
        private async Task UpdateActionCommandHandler()
        {
            try
            {
                LoggingManager.Enter("UpdateActionCommandHandler", _currentPage);

                // Title, description, category and status must be filled in, and a level is also
                // required while the level picker is shown.
                if (string.IsNullOrWhiteSpace(Action) || string.IsNullOrWhiteSpace(Description) ||
                     string.IsNullOrWhiteSpace(DueDate.ToString()) || string.IsNullOrWhiteSpace(Category) || string.IsNullOrWhiteSpace(ActionStatus) ||
                    (IsActionLevelsVisible && string.IsNullOrWhiteSpace(SelectedActionLevel)))
                {
                    await Helper.InformUser("Fill all mandatory fileds to update the action");
                    return;
                }
                // Priority is required only while the chosen level shows the priority selector.
                if (IsPriorityVisible && string.IsNullOrWhiteSpace(Priority))
                {
                    await Helper.InformUser("Fill all mandatory fields to update the action");
                    return;
                }

                // When both people are mandatory and both are empty or "Not in list", one combined
                // message is shown. If only one is missing, the separate checks below catch it.
                if (_isOwnerMandatory && _isResponsiblePersonMadatory)
                {
                    if (string.IsNullOrWhiteSpace(SelectedOwnerName) || SelectedOwnerName.ToLower() == "Not in list".ToLower())
                    {
                        if (string.IsNullOrWhiteSpace(SelectedResponsibleEmployee) || SelectedResponsibleEmployee.ToLower() == "Not in list".ToLower())
                        {
                            await Helper.InformUser("Owner name and Responsible " + EmployeesLabelString + " are mandatory to update this action.");
                            return;
                        }
                    }

                }



                if (_isOwnerMandatory || _isResponsiblePersonMadatory)
                {
                    if (_isOwnerMandatory)
                    {
                        if (string.IsNullOrEmpty(SelectedOwnerName) || string.IsNullOrWhiteSpace(SelectedOwnerName) || (SelectedOwnerName.ToLower() == "Not in list".ToLower()))
                        {
                            await Helper.InformUser(OwnerName + " is mandatory to update this action.");
                            return;
                        }
                    }
                    if (_isResponsiblePersonMadatory)
                    {
                        if (string.IsNullOrEmpty(SelectedResponsibleEmployee) || string.IsNullOrWhiteSpace(SelectedResponsibleEmployee) || (SelectedResponsibleEmployee.ToLower() == "Not in list".ToLower()))
                        {
                            await Helper.InformUser("Responsible " + EmployeesLabelString + " is mandatory to update this action.");
                            return;
                        }
                    }

                }

                // With a level chosen, Validated needs a "validate" permission and Completed a
                // "complete" permission on that level, compared without case. Without a level, the
                // user needs the ValidateAnAction feature whatever the status. ActionStatus is
                // non-empty here because of the first check.
                if (!string.IsNullOrWhiteSpace(SelectedActionLevel))
                {
                    var actionLevel = _actionPlanViewFiltersDto.UserLevels?.FirstOrDefault(x => x.Name == SelectedActionLevel);
                    if (actionLevel != null)
                    {
                        if (ActionStatus.ToLower() == "Validated".ToLower())
                        {
                            if (!actionLevel.Permissions.Any(x => x.ToLower() == "validate"))
                            {
                                await Helper.InformUser("Sorry, the selected level is not permitted to validate an action");
                                return;
                            }
                        }
                        else if (ActionStatus.ToLower() == "Completed".ToLower())
                        {
                            if (!actionLevel.Permissions.Any(x => x.ToLower() == "complete"))
                            {
                                await Helper.InformUser("Sorry, the selected level is not permitted to complete an action");
                                return;
                            }
                        }
                    }
                }
                else
                {
                    BusyCounter++;
                    if (!await PermissionsService.Instance.IsUserAccessableToTheFeature("ValidateAnAction"))
                    {
                        await Helper.InformUser("Sorry, you don't have permission to validated an action");
                        BusyCounter--;
                        return;
                    }
                }
                BusyCounter++;
                var actionsDto = new Actions
                {
                    ActionDescription = Description,
                    ActionIdView = _actionOverviewModel.ActionIdView,
                    LessonsLearnt = LessonsLearnt,
                    IsCqcBreach = IsCqcBreachEnabled
                };
                // Each selected KLOE becomes an ActionsRelatedKloes linked to this action's id. A
                // null KLOE gives an empty object, and a failed conversion gives null.
                var actionsRelatedKloes = SelectedKloes?.Select(ConvertDtoToActionsRelatedKloes)?.ToList();



                // Builds a comma-joined name list: KLOEs A and B give "A,B," and then the trailing
                // comma is removed. LevelId is also set only inside this block, so it stays unset
                // if the KLOE list is null.
                var str = string.Empty;
                if (actionsRelatedKloes != null)
                {
                    foreach (var kloes in actionsRelatedKloes)
                    {
                        str = str + kloes?.kloeName + ",";
                    }
                    if (str != string.Empty)
                    {
                        str = str.Remove(str.Length - 1);
                    }

                    if (!string.IsNullOrWhiteSpace(SelectedActionLevel))
                    {
                        actionsDto.LevelId = _actionPlanViewFiltersDto.UserLevels.FirstOrDefault(x => x.Name == SelectedActionLevel)?.Id;
                    }

                    actionsDto.RelatedKloes = str;
                    actionsDto.ActionsRelatedKloes = actionsRelatedKloes;
                }
                var reports = new Collection<AuditAction>();
                
                // An empty collection is always sent as ConnectedAudits.
                actionsDto.ConnectedAudits = reports;
                actionsDto.ActionTipComment = Tips;
                actionsDto.ActionTitle = Action;

                // Category and priority text are mapped back to ids by exact description match. No
                // match leaves the id null.
                var category = _actionPlanViewFiltersDto.Categories.FirstOrDefault(x => x.ActionCategoryDescription == Category);
                actionsDto.CategoryFk = category?.Id;

                if (!string.IsNullOrEmpty(Priority))
                {
                    var priority = _actionPlanViewFiltersDto.Priorities.FirstOrDefault(x => x.ActionPriorityDescription == Priority);
                    actionsDto.PriorityFK = priority?.Id;
                }
                else
                {
                    actionsDto.PriorityFK = null;
                }


                // HomeId comes from the loaded action, and IsArchived is always false for an
                // update.
                actionsDto.HomeId = _actionOverviewModel.HomeId;
                actionsDto.IsArchived = false;
                actionsDto.DateDue = DueDate;

                //1.if the user chnaged it to the owner from out of list
                if (SelectedOwnerName?.ToLower() == "Not in list".ToLower())
                {
                    // For "Not in list", the typed owner name is used when IsOwnerFromOutOfList is
                    // set, otherwise OwnerName. The id is filled only if that text equals an
                    // employee full name, ignoring case, and the text is always sent as
                    // OwnerString.
                    SelectedOwnerName = IsOwnerFromOutOfList ? SelectedOwnerNameOutOfList : OwnerName;

                    var employeeData = _actionPlanViewFiltersDto.Employee.FirstOrDefault(x => x.FullName.ToLower() == SelectedOwnerName?.ToLower());
                    actionsDto.OwnerFK = employeeData?.Id;
                    actionsDto.OwnerString = SelectedOwnerName;
                }
                else //2. if the from enter manually or retain with the same value.
                            if (!string.IsNullOrEmpty(_previouslySelectedOwner) && _previouslySelectedOwner.ToLower() == SelectedOwnerName.ToLower())
                {
                    // The owner is unchanged from the loaded value, so only the id is sent and
                    // OwnerString is null.
                    var employeeData = _actionPlanViewFiltersDto.Employee.FirstOrDefault(x => x.FullName.ToLower() == _previouslySelectedOwner?.ToLower());
                    actionsDto.OwnerFK = employeeData?.Id;
                    actionsDto.OwnerString = null;
                }
                else
                {
                    // A different owner was picked from the list, so both the matched id and the
                    // name are sent.
                    SelectedOwnerName = SelectedOwnerName;
                    var ownerData = _actionPlanViewFiltersDto.Employee.FirstOrDefault(x => x.FullName.ToLower() == SelectedOwnerName?.ToLower());
                    actionsDto.OwnerFK = ownerData?.Id;
                    actionsDto.OwnerString = SelectedOwnerName;
                }



                if (SelectedResponsibleEmployee?.ToLower() == "Not in list".ToLower())
                {
                    // Same rule for the responsible person: the typed name or ResponsibleEmployee,
                    // matched to an employee id ignoring case, and sent as text.
                    SelectedResponsibleEmployee = IsResponsibleEmployeeFromOutOfList ? SelectedResponsibleEmployeeNameOutOfList : ResponsibleEmployee;
                    var employeeData = _actionPlanViewFiltersDto.Employee.FirstOrDefault(x => x.FullName.ToLower() == SelectedResponsibleEmployee?.ToLower());
                    actionsDto.EmployeeFk = employeeData?.Id;
                    actionsDto.ResponsibleString = SelectedResponsibleEmployee;
                }
                else   //2. if the from enter manually or retain with the same value.
                            if (!string.IsNullOrEmpty(_previouslySelectedEmployee) && _previouslySelectedEmployee.ToLower() == SelectedResponsibleEmployee.ToLower())
                {
                    // The responsible person is unchanged, so only the id is sent and
                    // ResponsibleString is null.
                    var employeeData = _actionPlanViewFiltersDto.Employee.FirstOrDefault(x => x.FullName.ToLower() == _previouslySelectedEmployee?.ToLower());
                    actionsDto.EmployeeFk = employeeData?.Id;
                    actionsDto.ResponsibleString = null;
                }
                else
                {
                    // A different responsible person was picked from the list, so both the id and
                    // the name are sent.
                    SelectedResponsibleEmployee = SelectedResponsibleEmployee;
                    var employeeData = _actionPlanViewFiltersDto.Employee.FirstOrDefault(x => x.FullName.ToLower() == SelectedResponsibleEmployee?.ToLower());
                    actionsDto.EmployeeFk = employeeData?.Id;
                    actionsDto.ResponsibleString = SelectedResponsibleEmployee;
                }


                // The status description is mapped to its id by exact match. For status id 4,
                // EndDate is set to local now, the flag is cleared with a UTC timestamp and
                // FlagSetDate is emptied.
                var status = _actionPlanViewFiltersDto.Statuses.FirstOrDefault(x => x.ActionStatusDescription == ActionStatus);
                actionsDto.StatusFk = status?.Id;
                if (actionsDto.StatusFk == 4)                                                         
                {
                    actionsDto.EndDate = DateTime.Now;
                    actionsDto.Flagged = false;
                    actionsDto.FlagClearedDate = DateTime.UtcNow;
                    actionsDto.FlagSetDate = null;
                }
                actionsDto.Id = _actionOverviewModel.ActionId;
                actionsDto.ValidatedComment = ValidatedComments;
                actionsDto.Outcomes = OutComes;
                // Only a saved action is sent to the server, and only while online. In every other
                // case just the local copy below is updated.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && (_actionOverviewModel.ActionId != 0))
                {
                    var response = await GenericAuditService.Instance.UpdateAction(actionsDto);
                    // After the server call, OwnerString and ResponsibleString are filled with
                    // display names again, including an unchanged name sent as null above. The
                    // timeline entries and the local copy therefore record names. Errors here are
                    // logged and do not stop the save.
                    try
                    {
                        if (!string.IsNullOrEmpty(_previouslySelectedEmployee) && _previouslySelectedEmployee.ToLower() == SelectedResponsibleEmployee.ToLower())
                        {
                            actionsDto.ResponsibleString = _previouslySelectedEmployee;
                        }
                        else
                        {
                            actionsDto.ResponsibleString = SelectedResponsibleEmployee;
                        }
                        if (!string.IsNullOrEmpty(_previouslySelectedOwner) && _previouslySelectedOwner.ToLower() == SelectedOwnerName.ToLower())
                        {
                            actionsDto.OwnerString = _previouslySelectedOwner;
                        }
                        else
                        {
                            actionsDto.OwnerString = SelectedOwnerName;
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggingManager.Error(ex);
                    }
                    // Works out the timeline changes on a background task that is not awaited, so
                    // the page can close before it finishes. Each changed field adds one entry
                    // with its old and new values. Entries are posted only when the update
                    // response is non-empty, and the shared list is cleared either way.
                    _ = Task.Factory.StartNew(async () =>
                    {
                        try
                        {
                            // A level change is logged with both level names, looked up from the
                            // ids, and only when a level is currently selected.
                            if (_actionOverviewModel.LevelId != actionsDto.LevelId)
                            {
                                if (!string.IsNullOrEmpty(SelectedActionLevel))
                                {
                                    GetNewActionTimeLines(_actionPlanViewFiltersDto.UserLevels.FirstOrDefault(x => x.Id == _actionOverviewModel.LevelId)?.Name.ToString(),
                                   _actionPlanViewFiltersDto.UserLevels.FirstOrDefault(x => x.Name == SelectedActionLevel)?.Name.ToString(), "Level");
                                }
                            }
                            if (_actionOverviewModel.ActionTitle != actionsDto.ActionTitle)
                            {
                                GetNewActionTimeLines(_actionOverviewModel.ActionTitle, Action, "Title");
                            }
                            if (_actionOverviewModel.ActionDescription != actionsDto.ActionDescription)
                            {
                                GetNewActionTimeLines(_actionOverviewModel.ActionDescription, actionsDto.ActionDescription, "Short Description");
                            }
                            // Priority, category and status entries log raw ids as text, for
                            // example "2" to "3". A null id becomes an empty string, because a
                            // nullable int with no value formats as "".
                            if (_actionOverviewModel.PriorityFK != actionsDto.PriorityFK)
                            {
                                GetNewActionTimeLines(_actionOverviewModel.PriorityFK.ToString(), actionsDto.PriorityFK.ToString(), "Priority");
                            }
                            if (_actionOverviewModel.CategoryFk != actionsDto.CategoryFk)
                            {
                                GetNewActionTimeLines(_actionOverviewModel.CategoryFk.ToString(), actionsDto.CategoryFk.ToString(), "Category");
                            }
                            // Owner and responsible changes are detected by id but logged with the
                            // text fields refilled above.
                            if (_actionOverviewModel.OwnerFk != actionsDto.OwnerFK)
                            {
                                GetNewActionTimeLines(_actionOverviewModel.OwnerString, actionsDto.OwnerString, "Owner");
                            }
                            if (_actionOverviewModel.EmployeeFk != actionsDto.EmployeeFk)
                            {
                                GetNewActionTimeLines(_actionOverviewModel.ResponsibleString, actionsDto.ResponsibleString, "Responsible Employee");
                            }
                            if (_actionOverviewModel.StatusFk != actionsDto.StatusFk)
                            {
                                GetNewActionTimeLines(_actionOverviewModel.StatusFk.ToString(), actionsDto.StatusFk.ToString(), "Status");
                            }
                            // Only the date part is compared, so changing just the time of day
                            // adds no entry.
                            if (_actionOverviewModel.DateDue?.Date != actionsDto.DateDue?.Date)
                            {
                                GetNewActionTimeLines(Convert.ToDateTime(_actionOverviewModel.DateDue).Date.ToString(), actionsDto.DateDue?.Date.ToString(), "Deadline");
                            }
                            if (!string.IsNullOrEmpty(response) && actionTimelines?.Count > 0)
                            {
                                await GenericAuditService.Instance.NewActionTimeLine(actionTimelines);
                            }
                            actionTimelines.Clear();
                        }
                        catch (Exception ex)
                        {
                            LoggingManager.Error(ex);
                        }
                    });
                }

                // These values are copied from the loaded action only for the local write, after
                // any server request has been made.
                actionsDto.QuestionInstanceGuid = _actionOverviewModel.QuestionInstanceGuid;
                actionsDto.QuestionInstanceId = _actionOverviewModel.QuestionInstanceId;
                actionsDto.StartDate = _actionOverviewModel.StartDate;
                // Writes the action to local storage by ActionGuid on every path that passed
                // validation, online or offline.
                await GenericAuditLocalServices.Instance.UpdateActionInLocal(actionsDto, _actionOverviewModel.ActionGuid, _actionOverviewModel.GenericTypeId);
                await Helper.InformUser("Action Updated");

                try
                {
                    // Waits two seconds, then removes the action details page beneath this one, so
                    // the pop below skips past it. An error here is logged and the pop still
                    // happens.
                    await Task.Delay(2000);
                    if (ApplicationContext.ActionDetailsView != null)
                    {
                        _navigation.RemovePage(ApplicationContext.ActionDetailsView);
                    }
                }
                catch (Exception ex)
                {
                    LoggingManager.Error(ex);
                }
                await _navigation.PopAsync(true);
                BusyCounter--;
                LoggingManager.Exit("UpdateActionCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter--;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Maps one selected KLOE to the link object saved with the action, stamped with this
        /// action's id. A failure is logged and gives null.
        /// </summary>
        private ActionsRelatedKloes ConvertDtoToActionsRelatedKloes(AuditKLOE auditKloe)
        {
            try
            {
                ActionsRelatedKloes obj = new ActionsRelatedKloes();
                if (auditKloe != null)
                {
                    obj.SectionId = auditKloe.SectionId;
                    obj.KloeId = auditKloe.Id;
                    obj.kloeName = auditKloe.KLOEname;

                    var id = Convert.ToInt32(_actionOverviewModel.ActionId);
                    obj.ActionId = id;
                }

                return obj;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
        /// <summary>
        /// Online it requests the comments again; offline it reads them by ActionGuid. A non-empty
        /// result replaces CommentsList and sets the list height at 90 per comment, so 4 comments
        /// give 360. A null or empty result leaves the previous list and height in place.
        /// </summary>
        private async Task LoadActionComments()
        {
            try
            {
                List<ActionCommentDto> comments = new List<ActionCommentDto>();
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    _actionCommentsTask = GenericAuditService.Instance.GetSelectedActionComments(_actionOverviewModel.ActionId);
                    comments = await _actionCommentsTask;
                }
                else
                {
                    comments = await GenericAuditLocalServices
                        .Instance.GetActionComments(_actionOverviewModel.ActionGuid);
                }
                if (comments != null && comments.Count > 0)
                {
                    CommentsList = new ObservableCollection<ActionCommentModel>();
                    CommentsList.Clear();
                    foreach (var comment in comments)
                    {
                        ActionCommentModel commentToAdd = ConvertCommentDtoToModel(comment);

                        // ConvertCommentDtoToModel returns null for a comment it cannot convert,
                        // and such rows are skipped. The height still counts every returned
                        // comment.
                        if (commentToAdd != null)
                        {
                            CommentsList.Add(commentToAdd);
                        }
                    }
                    ActionCommentsListHeight = comments.Count * 90;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private async Task AddEmployeeCommandHandler()
        {
            try
            {
                LoggingManager.Enter("AddEmployeeCommandHandler", null);
                LoggingManager.Exit("AddEmployeeCommandHandler", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Shows a "Success" toast saying "Audit Actions Updated !" through the IToastNotificator
        /// from the dependency service, scheduled one second ahead. Failures are logged.
        /// </summary>
        private async Task ShowToaster()
        {
            try
            {
                var notificator = DependencyService.Get<IToastNotificator>();
                var options = new NotificationOptions()
                {
                    Title = "Success",
                    Description = "Audit Actions Updated !",
                    DelayUntil = System.DateTime.Now.AddSeconds(1),
                };
                await notificator.Notify(options);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Rebuilds the full copy from Kloes, clears every tick on it and sets SelectedKloes to an
        /// empty list. ConvertDtoToModel reuses the AuditKLOE objects, so the displayed list, built
        /// from the same objects, loses its ticks too.
        /// </summary>
        private void CancelSelectionCommandHandler()
        {
            try
            {
                _isLoadingSelectedKloesOnActionCreation = false;
                RelatedKloeToListCopy = Kloes?.Select(ConvertDtoToModel)?.ToList();
                var list = new List<AuditKLOE>();
                foreach (var item in RelatedKloeToListCopy)
                {
                    foreach (var x in item)
                    {
                        list.Remove(x);
                        x.TickMarkVisibility = false;
                    }
                }

                SelectedKloes = list;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Archives the action with a comment. An empty comment is refused, and a saved action
        /// cannot be archived while offline. Otherwise the comment goes to the server through
        /// ArchiveFunction, the local copy is removed, the details page is taken off the stack and
        /// this page is popped.
        /// </summary>
        private async Task ArchiveActionCommandHandler()
        {
            try
            {
                LoggingManager.Enter("ArchiveActionCommandHandler", _currentPage);

                if (string.IsNullOrWhiteSpace(ArchiveComment))
                {
                    await Helper.InformUser("Comment should not be empty");
                    return;
                }
                if (!NetworkConnectionIdentifier.NetworkConnectionStatus() && _actionOverviewModel.ActionId != 0)
                {
                    await Helper.InformUser("You cannot archive the action.");
                }
                else
                {
                    var content = new ActionCommentDto();
                    var id = Convert.ToInt32(_actionOverviewModel.ActionId);
                    content.ActionFK = id;
                    content.Content = ArchiveComment;
                    await GenericAuditService.Instance.ArchiveFunction(content);
                    await Helper.InformUser("Action Archived.");
                    await GenericAuditLocalServices.Instance.RemoveActionFromLocal(_actionOverviewModel.ActionGuid);
                    if (ApplicationContext.ActionDetailsView != null)
                    {
                        _navigation.RemovePage(ApplicationContext.ActionDetailsView);
                    }
                    await _navigation.PopAsync(true);
                }
                LoggingManager.Exit("ArchiveActionCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);

            }
        }

        /// <summary>
        /// Bound to ArcheiveCommand and works only while online. An action whose stored or
        /// currently chosen status is "Completed" is archived directly by id and the page is
        /// popped. Any other status opens the comment popup instead.
        /// </summary>
        private async Task ArchiveCompletedActionCommandHandler()
        {
            try
            {
                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helper.InformUser("You can not archive the action as long as you are in offline.");
                    return;
                }

                if (_actionOverviewModel.StatusDescription == "Completed" || ActionStatus == "Completed")
                {
                    var selectedActions = new List<int>();
                    var id = Convert.ToInt32(_actionOverviewModel.ActionId);
                    selectedActions.Add(id);
                    await HomeVisitService.Instance.ArchiveActions(selectedActions);
                    await Helper.InformUser("Action Archived");
                    await _navigation.PopAsync(true);

                }
                else
                {
                    IsCommentPopupVisibility = true;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Same branching as ArchiveCompletedActionCommandHandler but without the offline check: a
        /// Completed action is archived by id, otherwise the comment popup opens.
        /// </summary>
        private async Task DiscardCommandHandler()
        {
            try
            {
                LoggingManager.Enter("DiscardCommandHandler", _currentPage);
                if (_actionOverviewModel.StatusDescription == "Completed" || ActionStatus == "Completed")
                {
                    var selectedActions = new List<int>();
                    var id = Convert.ToInt32(_actionOverviewModel.ActionId);
                    selectedActions.Add(id);
                    await HomeVisitService.Instance.ArchiveActions(selectedActions);
                    await Helper.InformUser("Action Archived");
                    await _navigation.PopAsync(true);

                }
                else
                {
                    IsCommentPopupVisibility = true;
                }
                LoggingManager.Exit("DiscardCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private async Task CloseCommentPopUpCommandHandler()
        {
            try
            {
                IsCommentPopupVisibility = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Wraps one section's KLOEs in a SectionKloesModel and sets each tick. Nothing is ticked
        /// when the action had no related KLOEs. Otherwise, a KLOE named in RelatedKloes and not
        /// yet in SelectedKloes is ticked only on first load, and then added to SelectedKloes. When
        /// SelectedKloes is non-empty, other KLOEs are ticked if it holds the same name; when it is
        /// empty, their tick is left as it was. The AuditKLOE objects are reused, not copied, so
        /// ticks set here show in every list built from Kloes. Returns null after logging on
        /// failure.
        /// </summary>
        private SectionKloesModel ConvertDtoToModel(SectionKloesDto totalList)
        {
            try
            {
                SectionKloesModel list = new SectionKloesModel();
                if (totalList.Kloes != null && totalList.Kloes.Any())
                {
                    foreach (var kloes in totalList.Kloes)
                    {
                        if (selectedRelatedKloe > 0)
                        {
                            // Contains tests the comma-joined RelatedKloes string for the name as
                            // a substring, not as a separate list item.
                            if (_actionOverviewModel.RelatedKloes.Contains(kloes.KLOEname) && SelectedKloes.FirstOrDefault(x => x.KLOEname == kloes.KLOEname) == null)
                            {
                                kloes.TickMarkVisibility = _isLoadingSelectedKloesOnActionCreation == true ? true : false;
                                kloes.Id = kloes.Id;
                                kloes.SectionId = kloes.SectionId;
                                kloes.KLOEname = kloes?.KLOEname;
                                kloes.KloePrompts = kloes?.KloePrompts;
                                if (kloes.TickMarkVisibility)
                                {
                                    SelectedKloes.Add(kloes);
                                }
                            }

                            else if (SelectedKloes.Count > 0)
                            {
                                AuditKLOE rel = SelectedKloes.FirstOrDefault(x => x.KLOEname == kloes.KLOEname);
                                kloes.TickMarkVisibility = rel == null ? false : true;
                                kloes.Id = kloes.Id;
                                kloes.SectionId = kloes.SectionId;
                                kloes.KLOEname = kloes?.KLOEname;
                                kloes.KloePrompts = kloes?.KloePrompts;

                            }

                        }
                        else
                        {
                            kloes.TickMarkVisibility = false;

                        }
                        list.Add(kloes);
                    }

                }

                list.SectionId = totalList.SectionId;
                list.SectionName = totalList.SectionName;
                return list;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }


        /// <summary>
        /// Marks every kloe in all sections as selected.
        /// </summary>
        private void SelectAllCommandHandler()
        {
            try
            {
                RelatedKloeToList.ForEach(x => x.ForEach(y => y.IsKloeSelected = true));
                RelatedKloeToListCopy.ForEach(x => x.ForEach(y => y.IsKloeSelected = true));

                // Both lists are flagged because the display list may be a filtered search result.
                // SelectedKloes is built from the full copy, so KLOEs hidden by the search are
                // selected too.
                var list = new List<AuditKLOE>();
                foreach (var item in RelatedKloeToListCopy)
                {
                    foreach (var x in item)
                    {
                        list.Add(x);
                        x.TickMarkVisibility = true;

                    }
                }

                SelectedKloes = list;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);

            }
        }

        /// <summary>
        /// Appends one entry for this action to the shared actionTimelines list and returns that
        /// list; the callers here ignore the return value. For example, ("Old", "New", "Title")
        /// adds an entry whose Field is "Title". Nothing is sent until the save's background task
        /// or a comment post sends the list.
        /// </summary>
        private List<Dtos.ActionTimeline> GetNewActionTimeLines(string oldValue, string newValue, string fieldName)
        {
            try
            {
                ActionTimeline timeline = new ActionTimeline()
                {
                    ActionFk = _actionOverviewModel.ActionId,
                    OldValue = oldValue,
                    NewValue = newValue,
                    Field = fieldName
                };
                actionTimelines.Add(timeline);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            return actionTimelines;
        }



        /// <summary>
        /// when user searchs in a search box we filter the record.
        /// </summary>
        private void SearchCommandHandler()
        {
            try
            {
                // Rebuilds the full copy from Kloes on each change of the search text, with
                // first-load ticking switched off.
                _isLoadingSelectedKloesOnActionCreation = false;
                RelatedKloeToListCopy = Kloes?.Select(ConvertDtoToModel)?.ToList();

                if (!string.IsNullOrWhiteSpace(KloeSearchText))
                {
                    List<SectionKloesModel> kloesList = new List<SectionKloesModel>();
                    List<AuditKLOE> auditKloes = new List<AuditKLOE>();
                    foreach (SectionKloesModel items in RelatedKloeToListCopy)
                    {
                        // Prefix match ignoring case: "saf" matches "Safe 1" but not "Is it safe".
                        // Only sections with at least one match are kept, each copied into a new
                        // SectionKloesModel with the original section id and name.
                        auditKloes = items.Where(x => x.KLOEname.ToLower().StartsWith(KloeSearchText.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                        bool selectedKelo = false;
                        if (auditKloes != null && auditKloes.Count != 0)
                        {
                            SectionKloesModel sectionKlosModel = new SectionKloesModel();
                            foreach (var eachKelo in auditKloes)
                            {
                                AuditKLOE val = SelectedKloes.FirstOrDefault(x => x.KLOEname == eachKelo.KLOEname);
                                if (!string.IsNullOrEmpty(_actionOverviewModel.RelatedKloes))
                                {
                                    selectedKelo = _actionOverviewModel.RelatedKloes.Contains(eachKelo.KLOEname);
                                }
                                // A match is ticked when SelectedKloes holds the same name or when
                                // the name appears in the action's stored RelatedKloes text.
                                eachKelo.TickMarkVisibility = val != null || selectedKelo ? true : false;
                                sectionKlosModel.Add(eachKelo);
                            }
                            sectionKlosModel.SectionId = items.SectionId;
                            sectionKlosModel.SectionName = items.SectionName;
                            kloesList.Add(sectionKlosModel);
                        }
                    }
                    RelatedKloeToList?.Clear();
                    RelatedKloeToList = kloesList;
                }
                else
                {
                    // An empty search shows the full rebuilt copy, so both properties point to the
                    // same list again.
                    RelatedKloeToList = RelatedKloeToListCopy;
                }

            }

            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Builds one display row. CommentedBy is the employee's full name, and
        /// CommentedTimeDetails is "- commented " followed by the Formatter's text for the creation
        /// time. A null creation time is converted to DateTime.MinValue before formatting. Returns
        /// null after logging on failure.
        /// </summary>
        private ActionCommentModel ConvertCommentDtoToModel(ActionCommentDto actionComment)
        {
            try
            {
                Controls.Formatter formatter = new Controls.Formatter();
                var commentedTime = formatter.Format(Convert.ToDateTime(actionComment.DateTimeCreated));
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
                    CommentedTimeDetails = "- commented " + commentedTime
                };
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Posts the comment box text. Online it sends the comment to the server, adds a "Comment"
        /// entry to the shared timeline list, posts every pending entry when the response is not
        /// null, and then clears the list. Offline it stores the comment locally by ActionGuid.
        /// Both paths reload the comments and empty the box. BusyCounter is set to 1 and back to 0
        /// rather than incremented.
        /// </summary>
        private async Task AddCommentCommandHandler()
        {
            try
            {
                LoggingManager.Enter("AddCommentCommandHandler", _currentPage);
                if (!string.IsNullOrWhiteSpace(Comment))
                {
                    BusyCounter = 1;
                    var dto = new ActionCommentDto
                    {
                        Content = Comment,
                        ActionFK = _actionOverviewModel.ActionId
                    };
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        var response = await HomeVisitService.Instance.AddActionComment(dto);
                        if (!string.IsNullOrEmpty(Comment))
                        {
                            ActionTimeline timeline = new ActionTimeline()
                            {
                                ActionFk = _actionOverviewModel.ActionId,
                                NewValue = Comment,
                                Field = "Comment"
                            };
                            // This goes into the same shared timeline list the save uses.
                            actionTimelines.Add(timeline);
                        }
                        // Any entries still waiting in the shared list are posted together with
                        // this comment's entry before the list is cleared.
                        if (response != null && actionTimelines?.Count > 0)
                        {
                            await GenericAuditService.Instance.NewActionTimeLine(actionTimelines);
                        }
                        actionTimelines.Clear();
                    }
                    else
                    {
                        await GenericAuditLocalServices.Instance
                        .AddCommentToLocal(dto, true, _actionOverviewModel.ActionGuid);
                    }

                    await LoadActionComments();
                    // Emptying the box through the property also sets IsCommnetsAvailable to
                    // false.
                    Comment = string.Empty;
                    BusyCounter = 0;
                }
                else
                {
                    await Helper.InformUser("Please enter comment");
                }
                LoggingManager.Exit("AddCommentCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                BusyCounter = 0;
            }
        }
    }
}
