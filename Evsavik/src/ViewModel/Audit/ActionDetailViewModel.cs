/*
 * Builds the detail page for a single action, which has three tabs: details, related accidents and
 * timeline. The constructor copies the display fields from the ActionOverviewModel it receives and
 * wires the commands. It then starts InitializeData on a background task without awaiting it, and
 * that call loads soft labels and then the timeline from GenericAuditService. The tab handlers
 * switch which panel is visible and which header is highlighted; the accidents and timeline tabs
 * need a network connection, and without one they fall back to details and tell the user. Every
 * command handler catches and logs its own exceptions through LoggingManager instead of letting
 * them escape.
 */
using Evsavik.Controls;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Models.HomeVisit;
using Evsavik.Services;
using Evsavik.ViewModel.Base;
using Evsavik.Views.Audit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Audit
{
    /// <summary>
    /// Draws all of its data from the ActionOverviewModel passed in, plus two service calls keyed
    /// by that model's ActionId.
    /// </summary>
    public class ActionDetailViewModel : ViewModelBase
    {
        #region Private Properties

        /// <summary>
        /// Supplies every display field, the ActionId for both service calls, and the StartDate and
        /// creator name for the synthetic "created" timeline entry. It is also handed unchanged to
        /// EditActionView.
        /// </summary>
        private readonly ActionOverviewModel _tasksEntity;
        /// <summary>
        /// Used only when navigating to the edit page; the update and discard handlers pop pages
        /// through Helper.PopNItems instead.
        /// </summary>
        private readonly INavigation _navigation;
        private string _action;
        private string _management;
        private string _priorityLabel;
        private string _dueDays;
        private string _status;
        private string _flag;
        private string _description;
        private string _relatedAudit;
        private string _dueDate;
        private string _createdBy;
        private string _createdDate;
        private string _createdByImage;
        private string _imageOne;
        private string _imageTwo;
        private string _imageThree;
        private string _remainingImagesCount;
        private string _update;
        private string _priorityLabelColor;
        private string _dueDaysColor;
        private string _actionDetailsColor;
        private string _relatedAccidentsColor;
        private string _actionTimelineColor;
        private string _responsibleEmployeeName;
        /// <summary>
        /// Set in RelatedAccidentsCommandHandler from the number of accidents currently held.
        /// </summary>
        private decimal _relatedAccidentsGridHeight;
        private bool _imageOneVisibility;
        private bool _imageTwoVisibility;
        private bool _imageThreeVisibility;
        private bool _remainingImagesVisibility;
        private bool _relatedAccidentsVisibility;
        /// <summary>
        /// Backs DesigniVisibility, which controls whether the action details panel is shown.
        /// </summary>
        private bool _design1Visibility;
        private bool _actionTimeLineVisibility;
        private bool _alertVisibility;
        private bool _assignedEmployeeDetailsVisibility;
        private bool _priorityVisibility;
        private List<ActionUpdatesModel> _updates;
        private List<ActionTimelineModel> _actionTimeLineList;
        private List<RelatedAccidentsModel> _relatedAccidentsList;
        private bool _relatedAccidentsListVisibility;
        /// <summary>
        /// Read from ApplicationContext.SelectedAction once, at construction, so a later
        /// reassignment of that context value does not change this field.
        /// </summary>
        private readonly ActionsModel _selectedAction;
        /// <summary>
        /// Passed to every LoggingManager call as the page tag.
        /// </summary>
        private readonly string _currentPage = nameof(ActionDetailViewModel);
        #endregion

        #region Constructors

        /// <summary>
        /// Expects a non-null tasksEntity. A null one throws at the first property read, and the
        /// catch below then leaves the remaining properties and all six commands unset.
        /// </summary>
        public ActionDetailViewModel(ActionOverviewModel tasksEntity, INavigation navigation)
        {
            try
            {
                LoggingManager.Enter("ActionDetailViewModel-Constructor", _currentPage);

                // Raising and lowering BusyCounter here covers only the synchronous setup. The
                // background timeline load raises and resets BusyCounter on its own.
                BusyCounter = 1;
                ActionTitle = tasksEntity.ActionTitle;
                Management = tasksEntity.CategoryDesc;
                Status = tasksEntity.StatusDescription;
                Description = tasksEntity.ActionDescription;
                // The page opens on the details tab, with the accidents and timeline panels hidden
                // and the "no related accidents" alert off.
                DesigniVisibility = true;
                RelatedAccidentsVisibility = false;
                ActionTimeLineVisibility = false;
                AlertVisibility = false;
                _selectedAction = ApplicationContext.SelectedAction;
                _tasksEntity = tasksEntity;
                _navigation = navigation;
                PriorityVisibility = tasksEntity.PriorityVisibility;
                PriorityLabel = tasksEntity.PriorityLabel;
                PriorityLabelColor = tasksEntity.PriorityLabelColor;
                DueDays = tasksEntity.DueDays;
                DueDaysColor = tasksEntity.DueDaysColor;
                FlagImage = tasksEntity.FlagImage;
                // DateDue goes through Convert.ToDateTime before formatting, so a null value
                // becomes DateTime.MinValue and shows as 01/01/0001.
                DueDate = Convert.ToDateTime(tasksEntity.DateDue).ToString("dd/MM/yyyy");
                CreatedBy = tasksEntity.CreatedByFullName;
                // The creator image is a fixed file name and is not taken from tasksEntity.
                CreatedByImage = "download1.jpg";
                // Assigning this also sets AssignedEmployeeDetailsVisibility through the property
                // setter.
                ResponsibleEmployeeName = tasksEntity.ActionResponsibleEmpFullName;
                // "#17a8f1" marks the active tab header and "Transparent" marks the inactive ones;
                // the tab handlers keep exactly one of the three colours highlighted.
                ActionDetailsColor = "#17a8f1";
                RelatedAccidentsColor = "Transparent";
                ActionTimelineColor = "Transparent";

                // Edit uses AsyncRelayCommand. The other five commands wrap handlers that are void
                // or async void, so the async ones keep running after the command returns and must
                // catch their own exceptions.
                EditActionCommand = new AsyncRelayCommand(EditActionCommandHandler);
                RelatedAccidentsCommand = new RelayCommand(RelatedAccidentsCommandHandler);
                ActionDetailsCommand = new RelayCommand(ActionsDetailsCommandHandler);
                ActionTimelineCommand = new RelayCommand(ActionTimelineCommandHandler);
                UpdateActionCommand = new RelayCommand(UpdateActionCommandHandler);
                DiscardActionCommand = new RelayCommand(DiscardActionCommandHandler);
                // This call is not awaited, so the constructor returns before the timeline exists.
                // InitializeData logs its own exceptions instead of faulting the discarded task.
                Task.Run(InitializeData);

                BusyCounter = 0;
                LoggingManager.Exit("ActionDetailViewModel-Constructor", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Runs the two loads one after the other. If LoadConfiguredSoftLabels throws, the catch
        /// below skips the timeline load entirely, which leaves ActionTimeLine null.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                await LoadConfiguredSoftLabels();
                LoggingManager.Enter(nameof(InitializeData), _currentPage);

                // LoadActionTimeLineList catches its own errors, so a failure there still reaches
                // the Exit log line.
                await LoadActionTimeLineList().ConfigureAwait(true);
                LoggingManager.Exit(nameof(InitializeData), _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Bound to the edit button; the handler checks the "EditAnAction" permission before
        /// navigating.
        /// </summary>
        public AsyncRelayCommand EditActionCommand { get; set; }

        public RelayCommand RelatedAccidentsCommand { get; set; }

        public RelayCommand ActionDetailsCommand { get; set; }

        public RelayCommand ActionTimelineCommand { get; set; }

        public RelayCommand UpdateActionCommand { get; set; }

        public RelayCommand DiscardActionCommand { get; set; }

        /// <summary>
        /// The setter keeps AssignedEmployeeDetailsVisibility in step with the name: a null, empty
        /// or whitespace name hides the assigned-employee block, and any other value shows it.
        /// </summary>
        public string ResponsibleEmployeeName
        {
            get => _responsibleEmployeeName;
            set
            {
                _responsibleEmployeeName = value;
                OnPropertyChanged(nameof(ResponsibleEmployeeName));
                if (string.IsNullOrWhiteSpace(_responsibleEmployeeName))
                {
                    AssignedEmployeeDetailsVisibility = false;
                    return;
                }
                AssignedEmployeeDetailsVisibility = true;
            }
        }

        public string ActionTitle
        {
            get => _action;
            set
            {
                _action = value;
                OnPropertyChanged(nameof(ActionTitle));
            }
        }

        public string Management
        {
            get => _management;
            set
            {
                _management = value;
                OnPropertyChanged(nameof(Management));
            }
        }

        public string PriorityLabel
        {
            get => _priorityLabel;
            set
            {
                _priorityLabel = value;
                OnPropertyChanged(nameof(PriorityLabel));
            }
        }

        public string PriorityLabelColor
        {
            get => _priorityLabelColor;
            set
            {
                _priorityLabelColor = value;
                OnPropertyChanged(nameof(PriorityLabelColor));
            }
        }

        public string DueDaysColor
        {
            get => _dueDaysColor;
            set
            {
                _dueDaysColor = value;
                OnPropertyChanged(nameof(DueDaysColor));
            }
        }

        public string DueDays
        {
            get => _dueDays;
            set
            {
                _dueDays = value;
                OnPropertyChanged(nameof(DueDays));
            }
        }

        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        public string FlagImage
        {
            get => _flag;
            set
            {
                _flag = value;
                OnPropertyChanged(nameof(FlagImage));
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public string RelatedAudit
        {
            get => _relatedAudit;
            set
            {
                _relatedAudit = value;
                OnPropertyChanged(nameof(RelatedAudit));
            }
        }

        public string DueDate
        {
            get => _dueDate;
            set
            {
                _dueDate = value;
                OnPropertyChanged(nameof(DueDate));
            }
        }

        public string CreatedBy
        {
            get => _createdBy;
            set
            {
                _createdBy = value;
                OnPropertyChanged(nameof(CreatedBy));
            }
        }

        public string CreatedDate
        {
            get => _createdDate;
            set
            {
                _createdDate = value;
                OnPropertyChanged(nameof(CreatedDate));
            }
        }

        public string CreatedByImage
        {
            get => _createdByImage;
            set
            {
                _createdByImage = value;
                OnPropertyChanged(nameof(CreatedByImage));
            }
        }

        public string ImageOne
        {
            get => _imageOne;
            set
            {
                _imageOne = value;
                OnPropertyChanged(nameof(ImageOne));
            }
        }

        public string ImageTwo
        {
            get => _imageTwo;
            set
            {
                _imageTwo = value;
                OnPropertyChanged(nameof(ImageTwo));
            }
        }

        public string ImageThree
        {
            get => _imageThree;
            set
            {
                _imageThree = value;
                OnPropertyChanged(nameof(ImageThree));
            }
        }

        public string RemainingImagesCount
        {
            get => _remainingImagesCount;
            set
            {
                _remainingImagesCount = value;
                OnPropertyChanged(nameof(RemainingImagesCount));
            }
        }

        public string Update
        {
            get => _update;
            set
            {
                _update = value;
                OnPropertyChanged(nameof(Update));
            }
        }

        public string ActionDetailsColor
        {
            get => _actionDetailsColor;
            set
            {
                _actionDetailsColor = value;
                OnPropertyChanged(nameof(ActionDetailsColor));
            }
        }

        public string RelatedAccidentsColor
        {
            get => _relatedAccidentsColor;
            set
            {
                _relatedAccidentsColor = value;
                OnPropertyChanged(nameof(RelatedAccidentsColor));
            }
        }

        public string ActionTimelineColor
        {
            get => _actionTimelineColor;
            set
            {
                _actionTimelineColor = value;
                OnPropertyChanged(nameof(ActionTimelineColor));
            }
        }

        /// <summary>
        /// Measured in the same units the view binds to; see RelatedAccidentsCommandHandler for how
        /// it is derived.
        /// </summary>
        public decimal RelatedAccidentsGridHeight
        {
            get => _relatedAccidentsGridHeight;
            set
            {
                _relatedAccidentsGridHeight = value;
                OnPropertyChanged(nameof(RelatedAccidentsGridHeight));
            }
        }

        public bool AssignedEmployeeDetailsVisibility
        {
            get => _assignedEmployeeDetailsVisibility;
            set
            {
                _assignedEmployeeDetailsVisibility = value;
                OnPropertyChanged(nameof(AssignedEmployeeDetailsVisibility));
            }
        }

        /// <summary>
        /// Shows the details panel. The three tab handlers set this and the two other panel flags
        /// so that exactly one of them is true.
        /// </summary>
        public bool DesigniVisibility
        {
            get => _design1Visibility;
            set
            {
                _design1Visibility = value;
                OnPropertyChanged(nameof(DesigniVisibility));
            }
        }

        public bool RelatedAccidentsVisibility
        {
            get => _relatedAccidentsVisibility;
            set
            {
                _relatedAccidentsVisibility = value;
                OnPropertyChanged(nameof(RelatedAccidentsVisibility));
            }
        }

        public bool IsRemainingImagesVisibility
        {
            get => _remainingImagesVisibility;
            set
            {
                _remainingImagesVisibility = value;
                OnPropertyChanged(nameof(IsRemainingImagesVisibility));
            }
        }

        public bool IsImageThreeVisibility
        {
            get => _imageThreeVisibility;
            set
            {
                _imageThreeVisibility = value;
                OnPropertyChanged(nameof(IsImageThreeVisibility));
            }
        }

        public bool IsImageTwoVisibility
        {
            get => _imageTwoVisibility;
            set
            {
                _imageTwoVisibility = value;
                OnPropertyChanged(nameof(IsImageTwoVisibility));
            }
        }

        public bool IsImageOneVisibility
        {
            get => _imageOneVisibility;
            set
            {
                _imageOneVisibility = value;
                OnPropertyChanged(nameof(IsImageOneVisibility));
            }
        }

        public bool ActionTimeLineVisibility
        {
            get => _actionTimeLineVisibility;
            set
            {
                _actionTimeLineVisibility = value;
                OnPropertyChanged(nameof(ActionTimeLineVisibility));
            }
        }

        /// <summary>
        /// Shown when the accidents service returns an empty list, and cleared when it returns at
        /// least one accident.
        /// </summary>
        public bool AlertVisibility
        {
            get => _alertVisibility;
            set
            {
                _alertVisibility = value;
                OnPropertyChanged(nameof(AlertVisibility));
            }
        }

        public List<ActionUpdatesModel> Updates
        {
            get => _updates;
            set
            {
                _updates = value;
                OnPropertyChanged(nameof(Updates));
            }
        }

        public bool RelatedAccidentsListVisibility
        {
            get => _relatedAccidentsListVisibility;
            set
            {
                _relatedAccidentsListVisibility = value;
                OnPropertyChanged(nameof(RelatedAccidentsListVisibility));
            }
        }

        public bool PriorityVisibility
        {
            get => _priorityVisibility;
            set
            {
                _priorityVisibility = value;
                OnPropertyChanged(nameof(PriorityVisibility));
            }
        }

        /// <summary>
        /// Replaced only when the service returns at least one accident, so an empty result keeps
        /// whatever list was loaded before.
        /// </summary>
        public List<RelatedAccidentsModel> RelatedAccidentsList
        {
            get => _relatedAccidentsList;
            set
            {
                _relatedAccidentsList = value;
                OnPropertyChanged(nameof(RelatedAccidentsList));
            }
        }

        /// <summary>
        /// Filled once by LoadActionTimeLineList during InitializeData. Opening the timeline tab
        /// does not refresh it.
        /// </summary>
        public List<ActionTimelineModel> ActionTimeLine
        {
            get => _actionTimeLineList;
            set
            {
                _actionTimeLineList = value;
                OnPropertyChanged(nameof(ActionTimeLine));
            }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Asks PermissionsService whether the user may use "EditAnAction". If so, it pushes
        /// EditActionView for the same entity; otherwise it shows a message and stays on the page.
        /// </summary>
        private async Task EditActionCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(EditActionCommandHandler), _currentPage);
                // BusyCounter covers only the permission lookup and is lowered before navigation
                // or the message begins.
                BusyCounter = 1;
                bool userAccessibility = await PermissionsService.Instance.IsUserAccessableToTheFeature("EditAnAction");
                BusyCounter = 0;
                if (userAccessibility)
                {
                    // Passes the same _tasksEntity this page was built from, together with two
                    // false flags that are given as they stand.
                    EditActionView editActionView = new EditActionView(_tasksEntity, false, false);
                    await Helper.NavigateToAsync(editActionView, _navigation).ConfigureAwait(true);
                }
                else
                {
                    await Helper.InformUser("You do not permission to edit an action");
                }

                LoggingManager.Exit(nameof(EditActionCommandHandler), _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Switches to the accidents tab and fetches the related accidents from the service each
        /// time the tab is opened. It needs a network connection; offline, it reverts to the
        /// details tab and informs the user. Being async void, any exception, including one from
        /// ConvertDtoToModel, is caught and logged here, and the list is left as it was.
        /// </summary>
        private async void RelatedAccidentsCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(RelatedAccidentsCommandHandler), _currentPage);
                // Panel visibility and header colours switch before the service call, so the tab
                // changes even if the fetch later fails.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    RelatedAccidentsVisibility = true;
                    DesigniVisibility = false;
                    ActionTimeLineVisibility = false;
                    ActionDetailsColor = "Transparent";
                    RelatedAccidentsColor = "#17a8f1";
                    ActionTimelineColor = "Transparent";

                    List<RelatedAccidentsModel> relatedAccidentList = new List<RelatedAccidentsModel>();
                    List<RelatedAccidentsDto> relatedAccidents =
                        await GenericAuditService.Instance.GetRelatedAccidents(_tasksEntity.ActionId).ConfigureAwait(true);
                    // With one or more results, the list is rebuilt and shown, and the alert is
                    // cleared. With none, only the alert is raised: RelatedAccidentsList and
                    // RelatedAccidentsListVisibility keep their earlier values.
                    if (relatedAccidents.Count > 0)
                    {
                        // Each DTO goes through the RelatedAccidentsDto overload of
                        // ConvertDtoToModel, which has no catch of its own.
                        foreach (RelatedAccidentsDto relatedAccident in relatedAccidents)
                        {
                            RelatedAccidentsModel relatedAccidentsModel = ConvertDtoToModel(relatedAccident);
                            relatedAccidentList.Add(relatedAccidentsModel);
                        }

                        RelatedAccidentsList = relatedAccidentList;
                        RelatedAccidentsListVisibility = true;
                        AlertVisibility = false;
                    }
                    else
                    {
                        AlertVisibility = true;
                    }

                    // The height allows 30 per accident plus 35 for the header. For example, 3
                    // accidents give 3 * 30 + 35 = 125, and a list that has never been loaded
                    // gives 0 + 35 = 35. After an empty result, the height is based on the count
                    // of the earlier list that is still held.
                    RelatedAccidentsGridHeight = (RelatedAccidentsList?.Count ?? 0) * 30 + 35;
                }
                else
                {
                    // These colours are also set by ActionsDetailsCommandHandler on the next line,
                    // which also restores the details panel.
                    ActionDetailsColor = "#17a8f1";
                    RelatedAccidentsColor = "Transparent";
                    ActionTimelineColor = "Transparent";
                    ActionsDetailsCommandHandler();
                    // The message is shown after the page has already switched back to details.
                    await Helper.InformUser("You can not able to see the related accidents as long as you are in offline.");
                }

                LoggingManager.Exit(nameof(RelatedAccidentsCommandHandler), _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Shows the details panel and highlights its header. It needs no network, and the other
        /// two tab handlers call it as their offline fallback.
        /// </summary>
        private void ActionsDetailsCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(ActionsDetailsCommandHandler), _currentPage);

                RelatedAccidentsVisibility = false;
                DesigniVisibility = true;
                ActionTimeLineVisibility = false;
                ActionDetailsColor = "#17a8f1";
                RelatedAccidentsColor = "Transparent";
                ActionTimelineColor = "Transparent";

                LoggingManager.Exit(nameof(ActionsDetailsCommandHandler), _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Switches to the timeline panel only when a connection is present. The entries shown are
        /// the ones loaded at construction and are not fetched again here. Offline, it falls back
        /// to details and informs the user.
        /// </summary>
        private async void ActionTimelineCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(ActionTimelineCommandHandler), _currentPage);
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    RelatedAccidentsVisibility = false;
                    DesigniVisibility = false;
                    ActionTimeLineVisibility = true;
                    ActionDetailsColor = "Transparent";
                    RelatedAccidentsColor = "Transparent";
                    ActionTimelineColor = "#17a8f1";
                    LoggingManager.Exit(nameof(ActionTimelineCommandHandler), _currentPage);
                }
                else
                {
                    ActionDetailsColor = "#17a8f1";
                    RelatedAccidentsColor = "Transparent";
                    ActionTimelineColor = "Transparent";
                    ActionsDetailsCommandHandler();
                    await Helper.InformUser("You can not able to see the action timeline as long as you are in offline.");
                }
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Turns an elapsed TimeSpan into a coarse "N unit" string for the timeline descriptions by
        /// picking the first unit whose value is non-zero and below its limit. It returns "" when
        /// no branch matches, and null if an exception is logged.
        /// </summary>
        private string CalculateTimeSpan(TimeSpan timeSpan)
        {
            try
            {
                LoggingManager.Enter(nameof(CalculateTimeSpan), _currentPage);
                string result = "";
                // Seconds, days, months and years keep their fractions, while minutes and hours
                // are rounded with Math.Round. A month is taken as 30 days and a year as 365 days.
                double seconds = timeSpan.TotalSeconds;
                double minutes = Math.Round(timeSpan.TotalMinutes);
                double hours = Math.Round(timeSpan.TotalHours);
                double days = timeSpan.TotalDays;
                double months = timeSpan.TotalDays / 30;
                double years = timeSpan.TotalDays / 365;

                // A 45-second span gives "45 seconds". A span of 59.6 seconds still passes the
                // seconds test and gives "59 seconds", because the int cast truncates.
                if (seconds != 0 && seconds < 60)
                {
                    result = ((int)seconds) + " seconds";
                }
                else if (minutes != 0 && minutes < 60)
                {
                    result = ((int)minutes) + " minutes";
                }
                else if (hours != 0 && hours < 24)
                {
                    result = ((int)hours) + " hours";
                }
                else if (days != 0 && days < 30)
                {
                    result = ((int)days) + " days";
                }
                else if (months != 0 && months < 12)
                {
                    result = ((int)months) + " months";
                }
                else if (years != 0)
                {
                    result = ((int)years) + " years";
                }

                // A zero span fails every test and returns the empty string. A negative span, such
                // as 5 seconds into the future, passes the first test and gives "-5 seconds".
                LoggingManager.Exit(nameof(CalculateTimeSpan), _currentPage);
                return result;
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
                // Callers build their strings by concatenation, so a null result appears there as
                // empty text.
                return null;
            }
        }

        /// <summary>
        /// Builds the full timeline list: the service entries converted and reversed, followed by
        /// one entry for the action's creation. BusyCounter is raised for the whole load and reset
        /// in finally on success or failure.
        /// </summary>
        private async Task LoadActionTimeLineList()
        {
            try
            {
                BusyCounter = 1;
                LoggingManager.Enter(nameof(LoadActionTimeLineList), _currentPage);

                // Select uses the ActionTimeline overload of ConvertDtoToModel, which returns null
                // for any entry it fails to convert, so the list can contain null items.
                List<ActionTimelineModel> actionTimelineList = (await GenericAuditService.Instance.GetActionTimeLineList(_tasksEntity.ActionId).ConfigureAwait(true)).Select(ConvertDtoToModel).ToList();
                // Reverses the service's order in place before the creation entry is appended.
                actionTimelineList.Reverse();
                // StartDate must have a value. A null one makes .Value throw
                // InvalidOperationException, which is logged below, and ActionTimeLine is left
                // unset.
                ActionTimelineModel actionTimeline = new ActionTimelineModel
                {
                    DateChanged = _tasksEntity.StartDate.Value.ToString("dd/MM/yyyy"),
                    TimeChanged = _tasksEntity.StartDate.Value.ToString("HH:mm")
                };
                string owner = _tasksEntity.CreatedByFullName;
                DateTime currentDateTime = DateTime.Now;
                TimeSpan timeSpan = currentDateTime.Subtract(_tasksEntity.StartDate.Value);
                string result = CalculateTimeSpan(timeSpan);
                // The owner name is wrapped in <b> tags, as in the other timeline descriptions, so
                // the view is expected to render this markup.
                actionTimeline.Description = "Action created " + result + " ago by <b>" + owner + "</b>";
                actionTimeline.ImageShown = "cedit.png";
                // Being appended after the reverse, the creation entry always ends up last.
                actionTimelineList.Add(actionTimeline);
                ActionTimeLine = actionTimelineList;

                LoggingManager.Exit(nameof(LoadActionTimeLineList), _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
            finally
            {
                BusyCounter = 0;
            }
        }

        /// <summary>
        /// Turns one timeline record into a display entry with split date and time, an HTML-like
        /// description that includes the relative age from CalculateTimeSpan, and an icon file
        /// name. DateTimeChanged and Employee must be non-null; otherwise the exception is logged
        /// and null is returned.
        /// </summary>
        private ActionTimelineModel ConvertDtoToModel(ActionTimeline actionTimeline)
        {
            try
            {
                ActionTimelineModel actionTimelineModel = new ActionTimelineModel
                {
                    ActionTimeline = actionTimeline,
                    DateChanged = actionTimeline.DateTimeChanged.Value.ToString("dd/MM/yyyy"),
                    TimeChanged = actionTimeline.DateTimeChanged.Value.ToString("HH:mm")
                };
                string user = actionTimeline.Employee.FullName;
                // The three branches together cover every Field value: "Comment", "Short
                // Description", and anything else, including null, which falls into the middle
                // branch.
                if (actionTimeline.Field == "Comment")
                {
                    DateTime currentDateTime = DateTime.Now;
                    TimeSpan timeSpan = currentDateTime.Subtract(actionTimeline.DateTimeChanged.Value);
                    string result = CalculateTimeSpan(timeSpan);
                    // The comment text comes from NewValue and is placed inside <b> tags.
                    actionTimelineModel.Description = "<b>" + user + "</b>" + " posted comment on action: " + "<b>" + actionTimeline.NewValue + "</b> about " + result + " ago";
                    actionTimelineModel.ImageShown = "cmessage.png";
                }
                else if (actionTimeline.Field != "Comment" && actionTimeline.Field != "Short Description")
                {
                    DateTime currentDateTime = DateTime.Now;
                    TimeSpan timeSpan = currentDateTime.Subtract(actionTimeline.DateTimeChanged.Value);
                    string result = CalculateTimeSpan(timeSpan);

                    // Old and new values are inserted as they are. A null value appears as empty
                    // text, for example "from  to Closed".
                    actionTimelineModel.Description = "<b>" + user + "</b>" + " changed " + actionTimeline.Field + " of action from " + actionTimeline.OldValue + " to " + actionTimeline.NewValue + " " + result + " ago";
                    // Chooses the icon by field name. Status and any field not listed here both
                    // use cstag.png.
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
                    else if (actionTimeline.Field == "Category")
                    {
                        actionTimelineModel.ImageShown = "medical.png";
                    }
                    else
                    {
                        actionTimelineModel.ImageShown = "cstag.png";
                    }
                }
                else if (actionTimeline.Field == "Short Description")
                {
                    // Unlike the other field changes, a short description update shows neither the
                    // old nor the new value.
                    DateTime currentDateTime = DateTime.Now;
                    TimeSpan timeSpan = currentDateTime.Subtract(actionTimeline.DateTimeChanged.Value);
                    string result = CalculateTimeSpan(timeSpan);
                    actionTimelineModel.Description = "<b>" + user + "</b>" + " updated short description " + result + " ago";
                    actionTimelineModel.ImageShown = "cedit.png";
                }

                return actionTimelineModel;
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
                return null;
            }
        }

        /// <summary>
        /// Shows the "Action Updated" message and then pops one page through Helper.PopNItems. The
        /// Exit log runs only after both awaits complete.
        /// </summary>
        private async void UpdateActionCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(UpdateActionCommandHandler), _currentPage);
                await Helper.InformUser("Action Updated");
                await Helper.PopNItems(1, null).ConfigureAwait(true);

                LoggingManager.Exit(nameof(UpdateActionCommandHandler), _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Follows the same sequence as UpdateActionCommandHandler but shows "Action Archived"
        /// before popping one page.
        /// </summary>
        private async void DiscardActionCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(DiscardActionCommandHandler), _currentPage);
                await Helper.InformUser("Action Archived");
                await Helper.PopNItems(1, null).ConfigureAwait(true);

                LoggingManager.Exit(nameof(DiscardActionCommandHandler), _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Copies the accident fields one to one, turning Date and DatePublished into dd/MM/yyyy
        /// text and the created and published dates into dd-MM-yyyy text. There is no catch here,
        /// so a bad value throws to RelatedAccidentsCommandHandler. The ?. in HomeName checks only
        /// the DTO itself, so Home must be non-null for the conversion to succeed.
        /// </summary>
        private RelatedAccidentsModel ConvertDtoToModel(RelatedAccidentsDto actionGeneralDetails)
        {
            return new RelatedAccidentsModel
            {
                Id = actionGeneralDetails.Id,
                LogNo = actionGeneralDetails.LogNo,
                HomeId = actionGeneralDetails.HomeId,
                Date = Convert.ToDateTime(actionGeneralDetails.Date).ToString("dd/MM/yyyy"),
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
                DatePublished = Convert.ToDateTime(actionGeneralDetails.DatePublished).ToString("dd/MM/yyyy"),
                LastUpdated = actionGeneralDetails.LastUpdated,
                LastUpdatedById = actionGeneralDetails.LastUpdatedById,
                IsActive = actionGeneralDetails.IsActive,
                AccidentTypeId = actionGeneralDetails.AccidentTypeId,
                Closed = actionGeneralDetails?.Closed,
                ClosedDate = actionGeneralDetails?.ClosedDate,
                Home = actionGeneralDetails.Home,
                Shift = actionGeneralDetails?.Shift,
                Area = actionGeneralDetails?.Area,
                Location = actionGeneralDetails?.Location,
                PersonType = actionGeneralDetails?.PersonType,
                Creator = actionGeneralDetails?.Creator,
                LastUpdatedBy = actionGeneralDetails?.LastUpdatedBy,
                AccidentActions = actionGeneralDetails?.AccidentActions,
                HomeName = actionGeneralDetails?.Home.Name,
                CreatedBy = actionGeneralDetails.Creator?.FullName,
                AccidentCreatedDate = Convert.ToDateTime(actionGeneralDetails.DateCreated).ToString("dd-MM-yyyy"),
                AccidentPublishedDate = Convert.ToDateTime(actionGeneralDetails.DatePublished).ToString("dd-MM-yyyy")

            };
        }
        #endregion Private Methods

    }
}
