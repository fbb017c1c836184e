/*
 * Loads the audit instances of one audit type for the current home and turns them into rows for a
 * list screen. The constructor stores its inputs and starts InitializeData on a background task.
 * When a network connection is reported, InitializeData fetches instances from the server, writes
 * them to the local store and reads them back; otherwise it reads only the local store. On the
 * non-mattress path, RefreshList formats the audit's frequency fields and keeps only the instances
 * that match the audit's dates and frequency. The mattress path goes straight to LoadInstances,
 * which maps each DTO through ConvertToModel and sets the bound list, visibility and height
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Common;
using Evsavik.Common.Enum;
using Evsavik.Controls;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Audit
{
    /// <summary>
    /// Each public property stores its value and raises change notification with its own name, so
    /// bound controls update when InitializeData fills them from the background task.
    /// </summary>
    public class ViewInstancesViewModel : ViewModelBase
    {
        /// <summary>
        /// Not readonly because RefreshList can reassign it. RefreshList and InitializeData also
        /// change its FrequencyPer, DuedateVisible and AuditFullInstances in place.
        /// </summary>
        private GenericAuditsModel _genericAuditsModel;
        /// <summary>
        /// Copied onto every row by ConvertToModel. The server query in InitializeData uses
        /// ApplicationContext.CurrentHomeId instead.
        /// </summary>
        private readonly int _homeId;
        private bool _instancesListVisibility;
        /// <summary>
        /// Chooses the path in InitializeData: false goes through RefreshList's filtering, true
        /// lists every instance of the audit type unfiltered.
        /// </summary>
        private readonly bool _isFromMattressAudit;
        private string _selectedHomeName;
        private string _selectedInstance;
        private decimal _instancesDatagridHeight;
        private List<AuditInstanceModel> _instances;
        /// <summary>
        /// Holds the one-element list that RefreshList builds around the current audit.
        /// </summary>
        private List<GenericAuditsModel> _audits;
        private readonly INavigation _navigation;

        public ViewInstancesViewModel(GenericAuditsModel genericAuditsModel, int homeId, bool isFromMattressAudit,
            INavigation navigation)
        {
            try
            {
                _genericAuditsModel = genericAuditsModel;
                _navigation = navigation;
                _homeId = homeId;
                _isFromMattressAudit = isFromMattressAudit;
                // The constructor returns before any data is loaded, and the properties fill in
                // later through change notifications. The surrounding catch sees only exceptions
                // from the assignments and from scheduling; InitializeData catches and logs its
                // own errors.
                Task.Run(InitializeData);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        
        public string SelectedHomeName
        {
            get { return _selectedHomeName; }
            set
            {
                _selectedHomeName = value;
                OnPropertyChanged("SelectedHomeName");
            }
        }
        public string SelectedHomeInstance
        {
            get { return _selectedInstance; }
            set
            {
                _selectedInstance = value;
                OnPropertyChanged("SelectedHomeInstance");
            }
        }
        public bool InstancesListVisibility
        {
            get => _instancesListVisibility;
            set
            {
                _instancesListVisibility = value;
                OnPropertyChanged("InstancesListVisibility");
            }
        }

        public List<AuditInstanceModel> Instances
        {
            get => _instances;
            set
            {
                _instances = value;
                OnPropertyChanged("Instances");
            }
        }

        public decimal InstancesDatagridHeight
        {
            get => _instancesDatagridHeight;
            set
            {
                _instancesDatagridHeight = value;
                OnPropertyChanged("InstancesDatagridHeight");
            }
        }

        /// <summary>
        /// The busy counter is set to 1 at the start and reset to 0 on both the success path and
        /// the failure path, so a failed load does not leave the screen busy.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                BusyCounter = 1;

                // Clears the list first, so the screen shows no rows while the load is running.
                Instances = new List<AuditInstanceModel>();
                SelectedHomeName = ApplicationContext.CurrentHomeName;
                SelectedHomeInstance = _genericAuditsModel.AuditName;

                var instances = new List<AuditInstanceOverviewDto>();

                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    // Online path: the server result is written into the local store under the
                    // audit type id. It is then reread from local storage, so both branches build
                    // rows from the same local source.
                    instances = await GenericAuditService.Instance.GetAuditInstancesByHomeAndAuditType(_genericAuditsModel.GenericAuditTypeId, ApplicationContext.CurrentHomeId);
                    await GenericAuditLocalServices.Instance.LocadAuditInstanceOverViewDetailsInLocal(instances,_genericAuditsModel.GenericAuditTypeId);

                    // getting all audits from local
                    instances = await GenericAuditLocalServices.Instance.GetAuditInstancesFromLocalByAuditTypeId(_genericAuditsModel.GenericAuditTypeId);
                    // Only the online path caches the list on the shared model. Offline,
                    // AuditFullInstances keeps whatever it held before.
                    _genericAuditsModel.AuditFullInstances = instances;
                }
                else
                {
                    instances = await GenericAuditLocalServices.Instance.GetAuditInstancesFromLocalByAuditTypeId(_genericAuditsModel.GenericAuditTypeId);
                }

                // Must finish before any rows are built, because ConvertToModel reads
                // ResidentLabelString and EmployeesLabelString for the status text.
                await LoadConfiguredSoftLabels();

                if (!_isFromMattressAudit)
                {
                    // RefreshList sets and clears BusyCounter itself, so the counter is already 0
                    // when this returns, and it is set to 0 again below.
                    await RefreshList(instances);
                }
                else
                {
                    LoadInstances(instances);
                }

                BusyCounter = 0;
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Keeps the input order. Height is 30 per row plus 30: three instances give 3 × 30 + 30 =
        /// 120, and an empty list gives 30 with visibility false. If the list is null, the foreach
        /// throws; the catch logs it and leaves the previous Instances in place.
        /// </summary>
        private void LoadInstances(List<AuditInstanceOverviewDto> instances)
        {
            try
            {
                var convertedInstances = new List<AuditInstanceModel>();

                foreach (var instance in instances)
                {
                    convertedInstances.Add(ConvertToModel(instance));
                }

                Instances = convertedInstances;
                InstancesListVisibility = Instances.Count > 0;
                InstancesDatagridHeight = ((Instances.Count * 30) + 30);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Maps a single-letter code to a display sentence, for example ("w", 2) becomes "2 times
        /// per week". The code "a" ignores the count. Null or any other code, including upper case,
        /// since the comparisons are exact, gives an empty string.
        /// </summary>
        private string GetAuditFrequency(string auditFrequency, int frequencyCount)
        {
            try
            {
                LoggingManager.Enter(nameof(GetAuditFrequency));

                var count = frequencyCount;
                var description = string.Empty;

                if (auditFrequency == "w")
                {
                    description = count + " times per week";
                }
                else if (auditFrequency == "m")
                {
                    description = count + " times per month";
                }
                else if (auditFrequency == "a")
                {
                    description = "Adhoc when required";
                }
                else if (auditFrequency == "d")
                {
                    description = count + " times per day";
                }
                else if (auditFrequency == "q")
                {
                    description = count + " times per quarter";
                }
                else if (auditFrequency == "y")
                {
                    description = count + " times per year";
                }

                LoggingManager.Exit(nameof(GetAuditFrequency));

                return description;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns true for the codes w, m, d, q and y. Returns false for "a", for null and for any
        /// other value.
        /// </summary>
        private bool GetDueDateVisibility(string auditFrequency)
        {
            try
            {
                LoggingManager.Enter(nameof(GetDueDateVisibility));

                var visibility = false;

                if (auditFrequency == "w")
                {
                    visibility = true;
                }
                else if (auditFrequency == "m")
                {
                    visibility = true;
                }
                else if (auditFrequency == "a")
                {
                    visibility = false;
                }
                else if (auditFrequency == "d")
                {
                    visibility = true;
                }
                else if (auditFrequency == "q")
                {
                    visibility = true;
                }
                else if (auditFrequency == "y")
                {
                    visibility = true;
                }

                LoggingManager.Exit(nameof(GetDueDateVisibility));

                return visibility;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Public, so it can run again on the same model. The guard on FrequencyPer below keeps a
        /// second run from reformatting a sentence that is already in place.
        /// </summary>
        public async Task RefreshList(List<AuditInstanceOverviewDto> instances)
        {
            try
            {
                BusyCounter = 1;

                var audits = new List<GenericAuditsModel>();

                if (_genericAuditsModel != null)
                {
                    var audit = _genericAuditsModel;

                    // A null code also passes this guard. It then yields DuedateVisible false and
                    // an empty FrequencyPer, so the space check holds on later runs too.
                    if (_genericAuditsModel.FrequencyPer == null || !_genericAuditsModel.FrequencyPer.Contains(" "))
                    {
                        audit.DuedateVisible = GetDueDateVisibility(_genericAuditsModel.FrequencyPer);
                        // FrequencyPer is overwritten with its display text here, so
                        // GetDueDateVisibility must run first while it still holds the single-letter
                        // code. A second RefreshList on the same model finds the sentence already
                        // in place and keeps the values set the first time.
                        audit.FrequencyPer = GetAuditFrequency(_genericAuditsModel.FrequencyPer, audit.Frequency);
                    }
                    
                    // An instance is kept only if StartDate, DueDate, ActiveFromDate, ActiveToDate
                    // and FrequencyId all equal the audit's values. An instance with matching
                    // dates but a different FrequencyId is dropped. A null or empty input gives an
                    // empty list, so AuditFullInstances is never null after this step.
                    if (instances != null && instances.Count > 0)
                    {
                        audit.AuditFullInstances = instances
                        .Where(x => x.StartDate == _genericAuditsModel.AuditStartDate && x.DueDate == _genericAuditsModel.AuditDueDate
                        && x.ActiveFromDate == _genericAuditsModel.ActiveFromDate && x.ActiveToDate == _genericAuditsModel.ActiveToDate && x.FrequencyId == _genericAuditsModel.FrequencyId).ToList();
                    }
                    else
                    {
                        audit.AuditFullInstances = new List<AuditInstanceOverviewDto>();
                    }
                    audits.Add(audit);

                    _audits = audits;

                    if (!_isFromMattressAudit)
                    {
                        // The search runs over the single entry just added, and that entry is
                        // _genericAuditsModel itself, so it returns the same object.
                        _genericAuditsModel = _audits?.FirstOrDefault(x => x.AuditName == _genericAuditsModel.AuditName);

                    }
                }
                // Shows the filtered AuditFullInstances rather than the instances argument, which
                // is why the mattress path in InitializeData calls LoadInstances directly to show
                // everything.
                LoadInstances(_genericAuditsModel.AuditFullInstances);
                BusyCounter = 0;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                BusyCounter = 0;
            }
        }

        private GenericAuditsModel ConvertDtoToModel(AuditPlannerOverviewDto auditPlannerOverviewDto)
        {
            var audit = new GenericAuditsModel();

            audit.GenericAuditTypeId = auditPlannerOverviewDto.GenericAuditTypeId;
            audit.DueDate = auditPlannerOverviewDto.DueDate;
            audit.ToDo = auditPlannerOverviewDto.ToDo;
            audit.AuditName = auditPlannerOverviewDto.Title;
            audit.RelatedToSections = auditPlannerOverviewDto.RelatedToSections;
            audit.RelatedToSectionsFromKloes = auditPlannerOverviewDto.RelatedToSectionsFromKloes;
            audit.Completed = auditPlannerOverviewDto.Completed;
            audit.ParamsFrom = auditPlannerOverviewDto.ParamsFrom;
            audit.ParamsTo = auditPlannerOverviewDto.ParamsTo;
            audit.Frequency = auditPlannerOverviewDto.Frequency;
            audit.FrequencyPer = auditPlannerOverviewDto.FrequencyPer;
            audit.AuditInstances = auditPlannerOverviewDto.AuditInstances;
            audit.AuditType = auditPlannerOverviewDto.RelatedToSections.Any() ? AuditType.Kloe : AuditType.Standard;
            audit.DueNowCount = auditPlannerOverviewDto.Completed;
            audit.IsDueNowVisible = auditPlannerOverviewDto.ToDo > 0 ? true : false;
            audit.OverDueCount = auditPlannerOverviewDto.ToDo;
            audit.IsOverdueVisible = auditPlannerOverviewDto.Frequency > 0 ? true : false;
            audit.OverDueBoxColor = auditPlannerOverviewDto.ToDo > 0 ? "#eb8931" : "#e8e8e8";
            audit.OverDueLabelColor = auditPlannerOverviewDto.ToDo > 0 ? "#eb8931" : "#e8e8e8";
            audit.OverDueStackColor = auditPlannerOverviewDto.ToDo > 0 ? "#fae3ce" : "#f7f7f7";
            audit.DueNowBoxColor = auditPlannerOverviewDto.Completed > 0 ? "#82c686" : "#e8e8e8";
            audit.DueNowLabelColor = auditPlannerOverviewDto.Completed > 0 ? "#82c686" : "#e8e8e8";
            audit.DueNowStackColor = auditPlannerOverviewDto.Completed > 0 ? "#e1f2e2" : "#f7f7f7";
            audit.AuditDetails = $"This audit due date was set to {auditPlannerOverviewDto.DueDate}";
            audit.Actions = auditPlannerOverviewDto.Actions;
            // Actions with StatusFk other than 4 and DateDue before the current time count as
            // overdue. The same filter drives the visibility flag and the colours in the next four
            // lines.
            audit.OverDueActionsCount = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue < DateTime.Now).ToList().Count;
            audit.IsOverdueActionsVisible = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue < DateTime.Now).ToList().Count > 0 ? true : false;
            audit.OverDueActionsStackColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue < DateTime.Now).ToList().Count > 0 ? "#f5c2c2" : "#f7f7f7";
            audit.OverDueActionsColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue < DateTime.Now).ToList().Count > 0 ? "#d50000" : "#e8e8e8";
            audit.OverDueActionLabelColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue < DateTime.Now).ToList().Count > 0 ? "#d50000" : "#e8e8e8";
            // Due-now actions are those with StatusFk other than 4, a non-null DateDue, and
            // DateDue equal to DateTime.Now when the query runs.
            audit.IsDueNowActionsCount = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue != null && x.DateDue == DateTime.Now).ToList().Count;
            audit.IsDueNowActionsVisible = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue != null && x.DateDue == DateTime.Now).ToList().Count > 0 ? true : false;
            audit.IsDueNowActionsColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue != null && x.DateDue == DateTime.Now).ToList().Count > 0 ? "#eb8931" : "#e8e8e8";
            audit.IsDueNowActionsLabelColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue != null && x.DateDue == DateTime.Now).ToList().Count > 0 ? "#d50000" : "#e8e8e8";
            audit.DueNowActionStackColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue != null && x.DateDue == DateTime.Now).ToList().Count > 0 ? "#f5c2c2" : "#f7f7f7";
            // Not-due actions are those with StatusFk other than 4 and DateDue after the current
            // time. The three action groups split on before, equal and after.
            audit.IsNotDueActionsCount = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue > DateTime.Now).ToList().Count;
            audit.IsNotDueActionsVisible = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue > DateTime.Now).ToList().Count > 0 ? true : false;
            audit.IsNotDueActionsColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue > DateTime.Now).ToList().Count > 0 ? "#82c686" : "#e8e8e8";
            audit.IsNotDueActionsLabelColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue > DateTime.Now).ToList().Count > 0 ? "#82c686" : "#e8e8e8";
            audit.NotDueActionStackColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue > DateTime.Now).ToList().Count > 0 ? "#e1f2e2" : "#f7f7f7";
            audit.AuditFullInstances = auditPlannerOverviewDto.AuditFullInstances;
            // The view option is hidden only when the title is exactly "Mattress Audit"; any other
            // title, including a different case, shows it.
            audit.IsViewOptionVisibility = auditPlannerOverviewDto.Title != "Mattress Audit";
            audit.IsAccessible = auditPlannerOverviewDto.IsAccessible;
            audit.RequiresRoom = auditPlannerOverviewDto.RequiresRoom;


            return audit;
        }

        /// <summary>
        /// Dates are formatted as day.month.year. A null SubmittedDate becomes an empty string,
        /// which also sets SubmittedDateVisibility to false. The audit type id and audit name come
        /// from the shared model, not from the DTO.
        /// </summary>
        private AuditInstanceModel ConvertToModel(AuditInstanceOverviewDto overviewDto)
        {
            var auditInstanceModel = new AuditInstanceModel();
            auditInstanceModel.AuditInstanceId = overviewDto.AuditInstanceId;
            auditInstanceModel.AuditInstanceStatus = overviewDto.AuditInstanceStatus;
            auditInstanceModel.AuditedByFullName = overviewDto.AuditedByFullName;
            auditInstanceModel.CreatedDate = overviewDto.CreatedDate.ToString("dd.MM.yyyy");
            auditInstanceModel.GenericAuditTypeId = _genericAuditsModel.GenericAuditTypeId;
            auditInstanceModel.HomeId = _homeId;
            auditInstanceModel.Outcome1 = overviewDto.Outcome1;
            auditInstanceModel.Outcome2 = overviewDto.Outcome2;
            auditInstanceModel.Outcome2Description = overviewDto.Outcome2Description;
            auditInstanceModel.PdfType = overviewDto.PdfType;
            auditInstanceModel.ServiceUserFullName = overviewDto.ServiceUserFullName;
            auditInstanceModel.SubmittedDate = overviewDto.SubmittedDate == null ? string.Empty : overviewDto.SubmittedDate?.ToString("dd.MM.yyyy") ?? string.Empty;
            auditInstanceModel.AuditName = _genericAuditsModel.AuditName ?? string.Empty;
            auditInstanceModel.HomeName = ApplicationContext.SelectedRoom;
            auditInstanceModel.AuditInstanceGuid = overviewDto.AuditInstanceGuid;
            auditInstanceModel.SubmittedDateVisibility = !string.IsNullOrWhiteSpace(auditInstanceModel.SubmittedDate);

            // The two "Requires …" statuses are rewritten with the configured soft labels; for
            // example, an employee label of "Staff" gives "Requires Staff". Every other status is
            // shown unchanged.
            if (auditInstanceModel.AuditInstanceStatus == "Requires Resident")
            {
                auditInstanceModel.AuditInstanceStatusString = "Requires " + ResidentLabelString;
            }
            else if (auditInstanceModel.AuditInstanceStatus == "Requires Employee")
            {
                auditInstanceModel.AuditInstanceStatusString = "Requires " + EmployeesLabelString;
            }
            else
            {
                auditInstanceModel.AuditInstanceStatusString = auditInstanceModel.AuditInstanceStatus;
            }

            return auditInstanceModel;
        }
    }
}
