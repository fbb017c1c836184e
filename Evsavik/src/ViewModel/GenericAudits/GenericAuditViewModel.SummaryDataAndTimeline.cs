/*
 * Loads the employee and outcome pick lists for an audit summary, reading the local store first
 * and calling the server only when the device is online and the local copy is empty. It then fills
 * the summary fields of the current audit instance from the local database. Instance details are
 * shown as names by looking up the stored employee and outcome in _employeeList and
 * _outcomeListCopy, so names appear only once LoadAuditSummarydata has filled those lists. The
 * timeline filter commands share three pieces of state: _timeLineFilterListCopy2 holds every entry
 * type, ApplicationContext.GenericAuditViewModelViewModel.SelectedTimeLineFilterList holds the
 * chosen type names, and SearchTimeLine rebuilds TimrLineItemSource from TimrLineItemSourceCopy
 * using those names. The file also converts DTOs to display models and discards an audit after
 * checking connectivity, the instance id and the user's permission.
 */
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.GenericAudit;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.GenericAudits
{
    public partial class GenericAuditViewModel : ViewModelBase
    {
        #region Methods
        /// <summary>
        /// Load auditor and outcome lists for the audit summary
        /// </summary>
        public async Task LoadAuditSummarydata()
        {
            try
            {
                // The log label is "InitializeData" rather than the method name, so search the
                // logs for that label when tracing this load.
                LoggingManager.Enter("InitializeData", _currentPage);
                // BusyCounter is set to 1 here and reset to 0 both on success and in the catch, so
                // the busy indicator never stays on after a failure.
                BusyCounter = 1;
                // The auditor field turns red when no auditor is chosen, that is, when Auditor is
                // null, empty or only whitespace; otherwise it uses the normal dark grey text.
                if (!String.IsNullOrEmpty(Auditor) && !String.IsNullOrWhiteSpace(Auditor))
                {
                    AuditedByTextColour = Color.FromHex("#323232");
                }
                else
                {
                    AuditedByTextColour = Color.Red;
                }
                // The outcome field follows the same rule: red when OutcomeSelected is blank,
                // black once a value is chosen.
                if (!String.IsNullOrEmpty(OutcomeSelected) && !String.IsNullOrWhiteSpace(OutcomeSelected))
                {
                    AuditRatingFieldColour = Color.Black;
                }
                else
                {
                    AuditRatingFieldColour = Color.Red;
                }
                // Employees 
                List<EmployeeDto> employeeDtoList = new List<EmployeeDto>();
                // Employees are read from the local store first. The server is only consulted
                // below, when this local read comes back null or empty.
                employeeDtoList = await GenericAuditLocalServices.Instance.GetEmployeesListBasedOnHomeId();
                // When offline, whatever the local store returned is used as-is, even if it is
                // empty.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {

                    if (employeeDtoList == null || employeeDtoList.Count == 0)
                    {
                        // Fetches the current home's employees from the server. A non-empty result
                        // is saved locally, and the list is then read back from the local store,
                        // so the list shown always comes from the local copy.
                        List<EmployeeDto> employeesList = await GenericAuditService.Instance.GetEmployeeList(ApplicationContext.CurrentHomeId);
                        if (employeesList != null && employeesList.Count > 0)
                        {
                            await GenericAuditLocalServices.Instance.LoadEmployeesToLocalForHome(employeesList, null);
                        }
                        employeeDtoList = await GenericAuditLocalServices.Instance.GetEmployeesListBasedOnHomeId();
                    }
                }


                // The Id check in the loop below keeps only the first employee for each Id, so
                // _employeeList ends up with one entry per Id whatever Distinct does. For example,
                // Ids 5, 7, 5 become 5, 7.
                employeeDtoList = employeeDtoList !=null?employeeDtoList.Distinct().ToList():null;
                _employeeList = new List<EmployeeDto>();
                AuditorList = new List<string>();
                List<string> empNameList = new List<string>();
                List<string> empNameList1 = new List<string>();
                // A null list from the local store passes the null-safe Distinct above but throws
                // here; the catch then logs it and resets BusyCounter.
                foreach (var employee in employeeDtoList)
                {
                    if (_employeeList.FirstOrDefault(x => x.Id == employee.Id) == null)
                    {
                        _employeeList.Add(employee);
                    }
                }

                //------This is the used to display sentence case-------- //

                if (_employeeList != null && _employeeList.Count>0)
                {
                    // Names are converted to sentence case in place on the stored objects before
                    // they are copied into the picker list, so AuditorList shows the converted
                    // names.
                    _employeeList.ForEach(x => x.FullName = Helper.ConvertStringToSentanceCase(x.FullName));
                }

                // AuditorList follows _employeeList order, one name per unique employee Id.
                // ReloadAuditInstanceDetails later sets Auditor to one of these converted names.
                foreach (var emp in _employeeList)
                {
                    empNameList.Add(emp.FullName);
                }

                foreach (var emp1 in employeeDtoList)
                {
                    empNameList1.Add(emp1.FullName);
                }

                AuditorList = empNameList;

                //Outcomes 
                List<AuditOutcomesDto> outComeModelList = new List<AuditOutcomesDto>();
                // Outcomes follow the same pattern as employees, but the check is reversed: the
                // server is called only when the local list is null or empty and the device is
                // online.
                outComeModelList = await GenericAuditLocalServices.Instance.ConvertOutcomesEntityEntityToModel();

                if (outComeModelList == null || outComeModelList.Count == 0)
                {
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        List<AuditOutcomesDto> outComeDtoList = await GenericAuditService.Instance.GetOutcomeList();

                        if (outComeDtoList != null && outComeDtoList.Count > 0)
                        {
                            await GenericAuditLocalServices.Instance.LoadOutcomesToLocal(outComeDtoList);
                        }
                        // The outcomes are read back from the local store after saving, so the
                        // pick list always reflects what is stored locally.
                        outComeModelList = await GenericAuditLocalServices.Instance.ConvertOutcomesEntityEntityToModel();
                    }
                }

                if (outComeModelList != null)
                {
                    outComeModelList = outComeModelList.Distinct().ToList();
                    // _outcomeListCopy keeps the full DTOs. ReloadAuditInstanceDetails uses them
                    // to map the instance's outcome description back to the display Name.
                    _outcomeListCopy = outComeModelList;
                    OutcomeList = new List<string>();
                    var outComeNameList = new List<string>();
                    foreach (var outCome in outComeModelList)
                    {
                        outComeNameList.Add(outCome.Name);
                    }
                    // The outcome picker shows names only. Distinct removes repeated names even
                    // when the DTOs behind them differ. When outComeModelList is null, OutcomeList
                    // is left unchanged.
                    OutcomeList = outComeNameList.Distinct().ToList();
                }
                // SummaryHandler runs before BusyCounter is cleared, so the busy indicator stays
                // on until it completes.
                await SummaryHandler();
                BusyCounter = 0;
                BusyIndicatorMessage = string.Empty;
                LoggingManager.Exit("InitializeData", _currentPage);
            }
            catch (Exception ex)
            {
                // On failure only BusyCounter is reset here, and the exception is logged rather
                // than rethrown to the caller.
                LoggingManager.Error(ex);
                BusyCounter = 0;
               
            }

        }


        /// <summary>
        /// Get Audit instance data 
        /// </summary>
        private async Task ReloadAuditInstanceDetails(bool summaryVisibiloity = false)
        {
            try
            {
                LoggingManager.Enter("GetInstanceAuditRelatedQuestions", _currentPage);

                AuditInstanceDetailsDto auditInstanceDetailsDto = new AuditInstanceDetailsDto();
                var auidtInstancedGuid = _auditInstance.AuditInstanceGuid;
                // A null instance GUID is replaced with the empty GUID string so that the Guid
                // constructor below gets a value. A string that is not in GUID format would still
                // throw and end up in the catch.
                auidtInstancedGuid = auidtInstancedGuid == null ? Guid.Empty.ToString() : auidtInstancedGuid;
                Guid auditInstanceGuid = new Guid(auidtInstancedGuid);


                //instance details from local db 
                auditInstanceDetailsDto = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstanceId, auditInstanceGuid);

                // When no local record matches, none of the fields below change and the screen
                // keeps its previous values.
                if (auditInstanceDetailsDto != null)
                {
                    _auditInstanceDetails = auditInstanceDetailsDto;
                    // _auditInstanceId is overwritten with the Id stored in the local record, so
                    // later calls use that value.
                    _auditInstanceId = auditInstanceDetailsDto.Id;
                    _instanceDetails = ConvertAuditInstanceDtoToModel(auditInstanceDetailsDto);


                    IsFinalizedStackVisble = _instanceDetails.IsEditable;
                    IsPickerEnable = _instanceDetails.IsEditable;

                    ShowKloes = auditInstanceDetailsDto.ShowKloes;

                    if (auditInstanceDetailsDto.SubmittedDate != null)
                    {
                        var date = auditInstanceDetailsDto.SubmittedDate.Value.ToString("dd/MM/yyyy");
                    }

                    // Time editing is offered only when both the from and to dates exist and the
                    // audit has not been submitted. For example, from and to set with
                    // SubmittedDate null gives true; the same dates with a submitted date gives
                    // false.
                    if (_instanceDetails.AuditFromDate != null && _instanceDetails.AuditToDate != null)
                    {
                        IsTimeEditVisible = true;
                    }
                    else
                    {
                        IsTimeEditVisible = false;
                    }

                    if (_instanceDetails.SubmittedDate != null)
                    {
                        IsTimeEditVisible = false;
                    }
                    if (_instanceDetails.AuditedByEmployeeId != null)
                    {
                        // _employeeList is filled by LoadAuditSummarydata. If it is null or has no
                        // matching Id, Auditor keeps its current value.
                        var employee = _employeeList?.Where(x => x.Id == _instanceDetails.AuditedByEmployeeId).FirstOrDefault();
                        if (employee != null)
                        {
                            Auditor = employee.FullName;
                        }
                    }
                    if (_instanceDetails.AuditOutcomeStatusId != null)
                    {
                        // The stored outcome is matched by Description against the instance's
                        // status name, and the picker then shows the outcome's Name. Without
                        // _outcomeListCopy, OutcomeSelected is left unchanged.
                        var outcome = _outcomeListCopy?.FirstOrDefault(x => x.Description == _instanceDetails.AuditOutcomeStatusName);
                        if (outcome != null)
                        {
                            OutcomeSelected = outcome.Name;
                        }
                    }
                    IsEditEnable = _instanceDetails.IsEditable;
                    CanConductAudit = ApplicationContext.CurrentGenericAuditsModel.CanConduct;
                    LoggingManager.Debug("Getting CarePlanAuditQuestions list.");
                }
                LoggingManager.Exit("GetInstanceAuditRelatedQuestions", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Impacts start unselected. A null DTO causes an exception that is logged, and null is
        /// returned, so callers must handle a null model.
        /// </summary>
        private RiskImpactsModel ConvertDtoToModel(ImpactsDto impactsDto)
        {
            try
            {
                RiskImpactsModel impactsModel = new RiskImpactsModel
                {
                    Name = impactsDto.Name,
                    Id = impactsDto.Id,
                    IsSelected = false,
                    Description = impactsDto.Description
                };
                return impactsModel;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
        /// <summary>
        /// Every entry type starts selected, so by default the timeline shows all entry types. A
        /// null DTO returns null after logging.
        /// </summary>
        private TimeLineFilterModel ConvertDtoToModel(TimelineEntryTypeDto timelineEntryTypeDto)
        {
            try
            {
                TimeLineFilterModel timeLineFilterSourceModel = new TimeLineFilterModel
                {
                    Id = timelineEntryTypeDto.Id,
                    Name = timelineEntryTypeDto.Name,
                    Description = timelineEntryTypeDto.Description,
                    IsSelected = true,
                };
                return timeLineFilterSourceModel;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Builds one timeline row and picks which of three panels it shows. Comment and Risk
        /// entries are chosen by exact EntryTypeDescription. Any other entry whose EntryDescription
        /// contains "Changed" becomes a state-change message. Everything else is shown as an
        /// action. Any exception, including a null DTO, is logged and gives null.
        /// </summary>
        private TimeLineModel ConvertDtoToModel(AuditTimelineEntriesDto auditTimelineEntriesDto)
        {
            try
            {
                LoggingManager.Enter("ConvertDtoToModel", "");
                var offset = DateTime.Now;
                var elapsed = offset.Subtract(auditTimelineEntriesDto.TimeOfEntry.ToLocalTime());
         

                // The date and time strings are formatted straight from TimeOfEntry with no
                // local-time conversion. Only TimeOfEntry itself is shifted before being stored,
                // and SearchTimeLine sorts on that shifted value.
                TimeLineModel timeLineModel = new TimeLineModel
                {
                    Comment = auditTimelineEntriesDto.CommentTitle,
                    CommentedBy = auditTimelineEntriesDto.UserName,
                    DateOfComment = auditTimelineEntriesDto.TimeOfEntry.ToString("dd/MM/yyyy"),
                    TimeOfComment = auditTimelineEntriesDto.TimeOfEntry.ToString("HH:mm"),
                    EntryTypeDescription = auditTimelineEntriesDto.EntryTypeDescription,
                    RiskCategory = auditTimelineEntriesDto.RiskCategoryDescription,
                    RiskCreatedBy = auditTimelineEntriesDto.UserName,
                    RiskLevel = auditTimelineEntriesDto.RiskFactorDescription,
                    RiskCreatedDate = auditTimelineEntriesDto.TimeOfEntry.ToString("dd/MM/yyyy"),
                    RiskCreatedTime = auditTimelineEntriesDto.TimeOfEntry.ToString("HH:mm"),
                    Factor = auditTimelineEntriesDto.RiskFactorDescription,
                    Severity = auditTimelineEntriesDto.RiskSeverityDescription,
                    Likelihood = auditTimelineEntriesDto.RiskLikehoodDescription,
                    Impacts = auditTimelineEntriesDto.Impacts,
                    TimeOfCreation = auditTimelineEntriesDto.TimeOfEntry.ToString("dd/MM/yyyy"),
                    CreatedOn = auditTimelineEntriesDto.TimeOfEntry.ToString("HH:mm"),
                    HeadingDetails = auditTimelineEntriesDto.EntryTypeDescription,
                    DetailCreatedBy = auditTimelineEntriesDto.UserName,
                    TimeOffset = CalculateTimeSpan(auditTimelineEntriesDto.TimeOfEntry),
                    ActionId = auditTimelineEntriesDto.ActionId,
                    ActionTitle = auditTimelineEntriesDto.ActionTitle,
                    AuditInstanceId = auditTimelineEntriesDto.AuditInstanceId,
                    CommentId = auditTimelineEntriesDto.CommentId,
                    CommentTitle = auditTimelineEntriesDto.CommentTitle,
                    EntryId = auditTimelineEntriesDto.EntryId,
                    EntryTypeId = auditTimelineEntriesDto.EntryTypeId,
                    Id = auditTimelineEntriesDto.Id,
                    QuestionInstanceId = auditTimelineEntriesDto.QuestionInstanceId,
                    RiskCategoryDescription = auditTimelineEntriesDto.RiskCategoryDescription,
                    RiskCategoryId = auditTimelineEntriesDto.RiskCategoryId,
                    RiskDescription = auditTimelineEntriesDto.RiskDescription,
                    RiskFactorDescription = auditTimelineEntriesDto.RiskFactorDescription,
                    RiskId = auditTimelineEntriesDto.RiskId,
                    RiskLikehoodId = auditTimelineEntriesDto.RiskLikehoodId,
                    RiskLikehoodDescription = auditTimelineEntriesDto.RiskLikehoodDescription,
                    EntryDescription = auditTimelineEntriesDto.EntryDescription,
                    RiskSeverity = auditTimelineEntriesDto.RiskSeverity,
                    RiskSeverityDescription = auditTimelineEntriesDto.RiskSeverityDescription,
                    RiskTitle = auditTimelineEntriesDto.RiskTitle,
                    StateId = auditTimelineEntriesDto.StateId,
                    StateName = auditTimelineEntriesDto.StateName,
                    TabId = auditTimelineEntriesDto.TabId,
                    TabName = auditTimelineEntriesDto.TabName,
                    TimeLineComment = auditTimelineEntriesDto.TimeLineComment,
                    TimeOfEntry = auditTimelineEntriesDto.TimeOfEntry.AddHours(-4),
                    UserId = auditTimelineEntriesDto.UserId,
                    UserName = auditTimelineEntriesDto.UserName
                };

                if (auditTimelineEntriesDto.EntryTypeDescription == "Comment")
                {
                    timeLineModel.CommentVisibility = true;
                    timeLineModel.RiskVisibility = false;
                    timeLineModel.RemainingDetailsVisibility = false;
                }
                else if (auditTimelineEntriesDto.EntryTypeDescription == "Risk")
                {
                    timeLineModel.CommentVisibility = false;
                    timeLineModel.RiskVisibility = true;
                    timeLineModel.RemainingDetailsVisibility = false;
                    // Risk colours here use exact-case matches on "Low", "Medium" and "High". Any
                    // other factor leaves RiskLevelBackgroundColor at its default.
                    // GetRsikFactorColor below compares ignoring case instead.
                    if (auditTimelineEntriesDto.RiskFactorDescription == "Low")
                    {
                        timeLineModel.RiskLevelBackgroundColor = Color.FromHex("#228B22");
                    }
                    else if (auditTimelineEntriesDto.RiskFactorDescription == "Medium")
                    {
                        timeLineModel.RiskLevelBackgroundColor = Color.FromHex("#FFA500");
                    }
                    else if (auditTimelineEntriesDto.RiskFactorDescription == "High")
                    {
                        timeLineModel.RiskLevelBackgroundColor = Color.FromHex("#FF0000");
                    }
                }
                else if (auditTimelineEntriesDto.EntryDescription.Contains("Changed"))
                {
                    // Produces messages such as "Status Changed to Completed" when StateName is
                    // "Completed". A null EntryDescription reaching this branch throws, and the
                    // method returns null.
                    timeLineModel.DetailsMessage = auditTimelineEntriesDto.EntryDescription + " to " + auditTimelineEntriesDto?.StateName;
                    timeLineModel.CommentVisibility = false;
                    timeLineModel.RiskVisibility = false;
                    timeLineModel.RemainingDetailsVisibility = true;
                }
                else
                {
                    timeLineModel.CommentVisibility = false;
                    timeLineModel.RiskVisibility = false;
                    timeLineModel.RemainingDetailsVisibility = true;
                    // Action entries show the entry description as the action name and the action
                    // title as the detail line.
                    timeLineModel.ActionName = auditTimelineEntriesDto.EntryDescription;
                    timeLineModel.DetailsMessage = auditTimelineEntriesDto.ActionTitle;
                }
                LoggingManager.Exit("ConvertDtoToModel", _currentPage);
                return timeLineModel;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Maps a risk factor to a colour, ignoring case, so "MEDIUM" and "medium" both give
        /// orange. A blank value, an unrecognised value and a failure all fall through to light
        /// grey.
        /// </summary>
        private Color GetRsikFactorColor(string riskFactor)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(riskFactor))
                {
                    if (riskFactor.ToLower() == "low")
                    {
                        return Color.FromHex("#228B22");
                    }
                    else if (riskFactor?.ToLower() == "medium")
                    {
                        return Color.FromHex("#FFA500");
                    }
                    else if (riskFactor?.ToLower() == "high")
                    {
                        return Color.FromHex("#FF0000");
                    }
                }
                else
                {
                    return Color.FromHex("#D3D3D3");
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            return Color.FromHex("#D3D3D3");
        }



        /// <summary>
        /// Only opens the timeline filter control. Filtering is applied when the user presses Done.
        /// </summary>
        private void TimeLineCmdHandler()
        {
            try
            {
                LoggingManager.Enter("TimeLineCmdHandler", null);
                AuditSummaryTimeLineControlVisibility = true;

                LoggingManager.Exit("TimeLineCmdHandler", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void TimeLineDoneCmdHandler()
        {
            try
            {
                LoggingManager.Enter("TimeLineDoneCmdHandler", null);
                // The filter is applied before the control is hidden, so the timeline already
                // reflects the chosen entry types when the control closes.
                SearchTimeLine();
                AuditSummaryTimeLineControlVisibility = false;
                LoggingManager.Exit("TimeLineDoneCmdHandler", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void SelectAllFiltersCmdHandler()
        {
            try
            {
                // Marks every entry type from _timeLineFilterListCopy2 as selected and rebuilds
                // the shared list of selected names from scratch.
                LoggingManager.Enter("SelectAllFiltersCmdHandler", null);
                List<TimeLineFilterModel> filterList = new List<TimeLineFilterModel>();
                ApplicationContext.GenericAuditViewModelViewModel.SelectedTimeLineFilterList.Clear();
                foreach (var timeLineList in _timeLineFilterListCopy2)
                {
                    filterList.Add(timeLineList);
                    timeLineList.IsSelected = true;
                    ApplicationContext.GenericAuditViewModelViewModel.SelectedTimeLineFilterList.Add(timeLineList.Name);
                }
                ApplicationContext.GenericAuditViewModelViewModel.SelectedTimeLineFilterList.Distinct();
                // A new list is assigned rather than editing the old one, so the bound filter
                // items receive a new reference holding the updated flags.
                TimeLineFilterItems = filterList;
                LoggingManager.Exit("SelectAllFiltersCmdHandler", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void ClearAllFiltersCommandHandler()
        {
            try
            {
                // Unselects every entry type and empties the shared name list. If Done is pressed
                // next, SearchTimeLine takes its empty-selection path and shows the alert instead
                // of the list.
                LoggingManager.Enter("ClearAllFiltersCommandHandler", null);
                List<TimeLineFilterModel> filterList = new List<TimeLineFilterModel>();
                ApplicationContext.GenericAuditViewModelViewModel.SelectedTimeLineFilterList.Clear();
                foreach (var timeLineList in _timeLineFilterListCopy2)
                {
                    filterList.Add(timeLineList);
                    timeLineList.IsSelected = false;
                }
                TimeLineFilterItems = filterList;
                LoggingManager.Exit("ClearAllFiltersCommandHandler", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Filters the entry types shown in the filter control by a case-insensitive prefix,
        /// matching against the types currently shown. Blank text, the text "None", or an empty
        /// item list restore the full set from _timeLineFilterListCopy2. The shared selected-name
        /// list is cleared first and is refilled only when a prefix search finds matches.
        /// </summary>
        void searchTimeLineFilters()
        {
            LoggingManager.Enter("searchTimeLineFilters", null);
            ApplicationContext.GenericAuditViewModelViewModel.SelectedTimeLineFilterList.Clear();
            _timeLineFilterListCopy = this.TimeLineFilterItems;
            if (!String.IsNullOrEmpty(TimeLineFilterSearchText))
            {
                if (TimeLineFilterItems != null && TimeLineFilterItems.Any())
                {
                    if (TimeLineFilterSearchText != "None")
                    {
                        if (_timeLineFilterListCopy != null && _timeLineFilterListCopy.Count > 0)
                        {
                            // For example, with "Risk" and "Comment" shown, the text "ri" leaves
                            // only Risk and selects the name "Risk".
                            var results = _timeLineFilterListCopy.Where(x => x.Name.ToLower().StartsWith(TimeLineFilterSearchText.ToLower(), StringComparison.OrdinalIgnoreCase));
                            var result = results.ToList();
                            // When nothing matches, the shown items stay as they were, but the
                            // selected names remain cleared.
                            if (result.Count != 0)
                            {
                                TimeLineFilterItems = result;
                                foreach (var item in TimeLineFilterItems)
                                {
                                    ApplicationContext.GenericAuditViewModelViewModel.SelectedTimeLineFilterList.Add(item.Name);
                                }
                                ApplicationContext.GenericAuditViewModelViewModel.SelectedTimeLineFilterList.Distinct();
                            }
                        }
                    }
                    else
                    {
                        TimeLineFilterItems = _timeLineFilterListCopy2;
                      
                    }
                }
                else
                {
                    TimeLineFilterItems = _timeLineFilterListCopy2;
                }
            }
            else
            {
                TimeLineFilterItems = _timeLineFilterListCopy2;
            }

            LoggingManager.Exit("searchTimeLineFilters", null);
        }

        /// <summary>
        /// Rebuilds the visible timeline from the full unfiltered set in TimrLineItemSourceCopy.
        /// Entries are kept when their EntryTypeDescription is one of the selected names,
        /// duplicates are dropped by Id, and the result is sorted newest first. For example,
        /// selecting Comment and Risk from entries of types Comment (1), Risk (2) and Action (3)
        /// shows entries 2 and 1 in TimeOfEntry order.
        /// </summary>
        private void SearchTimeLine()
        {
            try
            {
                LoggingManager.Enter("SearchTimeLine", null);
                List<TimeLineModel> timeLinetemp = new List<TimeLineModel>();
                List<TimeLineModel> TimeList = new List<TimeLineModel>();
                if (ApplicationContext.GenericAuditViewModelViewModel.SelectedTimeLineFilterList != null
                                    && ApplicationContext.GenericAuditViewModelViewModel.SelectedTimeLineFilterList.Count > 0)
                {
                    foreach (var item in ApplicationContext.GenericAuditViewModelViewModel.SelectedTimeLineFilterList)
                    {
                        var results = TimrLineItemSourceCopy.Where(x => x.EntryTypeDescription == item).ToList();
                        if (results != null)
                        {
                            foreach (var items in results)
                            {
                                // An entry is added only once even if its Id appears under more
                                // than one selected type.
                                if (TimeList.FirstOrDefault(x => x.Id == items.Id) == null)
                                {
                                    TimeList.Add(items);
                                }
                            }
                        }
                        timeLinetemp = TimeList;
                    }

                    if (timeLinetemp.Count > 0 && timeLinetemp !=null && timeLinetemp.Any())
                    {
                        TimrLineItemSource = timeLinetemp.OrderByDescending(x => x.TimeOfEntry).ToList();
                        TimeLineAlertVisibility = false;
                        ActionTimeLineListVisibility = true;
                    }
                    else
                    {
                        // When no entry matches, the alert is shown and the list hidden, and
                        // TimrLineItemSource keeps its previous contents.
                        TimeLineAlertVisibility = true;
                        ActionTimeLineListVisibility = false;
                    }
                }
                else
                {
                    TimeLineAlertVisibility = true;
                    ActionTimeLineListVisibility = false;
                }
                LoggingManager.Exit("SearchTimeLine", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void CustomTimeLineFilterCancelCommandHandler()
        {
            try
            {
                // Closes the filter control without calling SearchTimeLine, so the displayed
                // timeline keeps its earlier filtering.
                AuditSummaryTimeLineControlVisibility = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion

        /// <summary>
        ///  DiscardAuditCommandHandler
        /// </summary>
        private async void DiscardAuditCommandHandler()
        {
            // The method is async void, so every exception is caught here rather than reaching the
            // command that invoked it. The finally block clears BusyCounter on every path,
            // including the early returns.
            try
            {
                LoggingManager.Enter("DiscardAuditCommandHandler", _currentPage);
                
                // The checks run in order: connectivity, then instance id, then permission. Only a
                // request that passes all three reaches the server.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus()!=true)
                {
                    await Helper.InformUser("You cannot discard the audit in offline");
                    return;
                }
                // An instance whose AuditInstanceId is 0 is rejected before any permission or
                // server call is made.
                if(_auditInstance.AuditInstanceId==0)
                {
                    await Helper.InformUser("You cannot discard this audit");
                    return;
                }
                BusyCounter = 1;
                // The busy indicator is raised before the permission lookup and cleared again if
                // the user lacks the "DiscardAnAudit" feature.
                bool result = await PermissionsService.Instance.IsUserAccessableToTheFeature("DiscardAnAudit");
                if (!result)
                {
                    BusyCounter = 0;
                    await Helper.InformUser("You don't have permission to discard the audit");
                    return;
                }
                var statusDto = new ChangeAuditInstanceStatusDto { InstanceId = _auditInstance.AuditInstanceId, Status = false };
                // The discard is sent to the server first. The local overview row matching the
                // instance GUID is removed only after that call returns without throwing.
                await GenericAuditService.Instance.DiscardAuditInstance(statusDto);
                AuditInstaceOverViewEntity instaceOverViewEntityResult = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync();
                if (instaceOverViewEntityResult != null)
                {
                    await LocalDatabaseService.Instance.DeleteAsync(instaceOverViewEntityResult);
                }
                await Helper.ShowToasterNotification("Information", "Audit discarded successfully");
                // After the success toast, the app returns to its tabbed page, leaving this
                // audit's screen.
                await App.SetTabbedPage();
                LoggingManager.Exit("DiscardAuditCommandHandler", _currentPage);
                return;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return;
            }
            finally
            {
                BusyCounter = 0;
            }
        }
    }
}
