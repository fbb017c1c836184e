// ReSharper disable All
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System;

using Evsavik.ViewModel.Base;
using Evsavik.Helpers;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.Dal;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Controls;
using Evsavik.Views.Audit;

namespace Evsavik.ViewModel.Audit
{
    /// <summary>
    /// Question detail with sections view model.
    /// </summary>
    public partial class QuestionDetailWithSectionsViewModel : ViewModelBase
    {
        #region Methods

        /// <summary>
        /// Gets the employee related details.
        /// </summary>
        /// <returns>The employee related details.</returns>
        private async Task GetEmployeeRelatedDetails()
        {
            // Builds the pick lists the page binds to: auditor names, employee names for the home,
            // and outcome names. It then awaits LoadResidentNames, so resident names are loaded
            // only after the people and outcome lists are ready. Any exception, including one from
            // LoadResidentNames, is logged and swallowed, so the lists keep whatever state they
            // reached before the failure.
            try
            {
                List<EmployeeDto> homeEmployees = new List<EmployeeDto>();
                LoggingManager.Enter("GetEmployeeRelatedDetails", _currentPage);
                homeEmployees =await GenericAuditLocalServices.Instance.GetEmployeesListBasedOnHomeId();
                // Distinct relies on EmployeeDto's own equality, so duplicates are removed only as
                // far as that type defines them. The null-conditional leaves homeEmployees null
                // when the local service returns null.
                homeEmployees = homeEmployees?.Distinct().ToList();
                if(homeEmployees!=null && homeEmployees.Count > 0)
                {
                    // Names are put into sentence case in place on each DTO before any list is
                    // built, so every list below shows the converted form.
                    homeEmployees.ForEach(x => x.FullName = Helper.ConvertStringToSentanceCase(x.FullName));
                }
                // The signed-in user is always placed first in _employeeList, built from the id
                // and name held in ApplicationContext rather than from the home's employee list.
                EmployeeDto currentEmployee = new EmployeeDto() { Id = ApplicationContext.CurrentLoggedInUsedId, FullName = ApplicationContext.CurrentLoggedUserName };
                _employeeList = new List<EmployeeDto>() { currentEmployee };
                AuditorList = new List<string>();
                EmployeesList = new List<string>();
                List<string> myList = new List<string>();
                // _employeeList becomes the current user followed by the home employees. With home
                // employees A and B, it reads [current user, A, B].
                foreach (EmployeeDto employee in homeEmployees)
                {
                    _employeeList.Add(employee);
                }
                // The auditor list is taken from _employeeList, so it includes the signed-in user.
                // With the example above, AuditorList is [current user, A, B].
                foreach (EmployeeDto employee in _employeeList)
                {
                    AuditorList.Add(employee.FullName);
                }
                // The employee list uses only the home employees, leaving out the signed-in user.
                foreach (EmployeeDto employee in homeEmployees)
                {
                    myList.Add(employee.FullName);
                }
                // A final "Add new …" entry is appended after the real names. With home employees
                // A and B, EmployeesList reads [A, B, "Add new " + EmployeesLabelString], so this
                // entry always sits last, even when the home has no employees.
                myList.Add("Add new " + EmployeesLabelString);
                EmployeesList = myList;
                // EmployeesCopyList is given the same list that was just assigned to
                // EmployeesList.
                EmployeesCopyList = EmployeesList;

                List<AuditOutcomesDto> outcomesList = new List<AuditOutcomesDto>();
                // Outcomes come from the local store, converted from entities to DTOs. When the
                // service returns null, the outcome block is skipped and OutcomeList keeps its
                // previous value.
                outcomesList = await GenericAuditLocalServices.Instance.ConvertOutcomesEntityEntityToModel();

                if (outcomesList != null)
                {
                    outcomesList = outcomesList.Distinct().ToList();
                    // _outcomeListCopy keeps the full DTOs, while OutcomeList below holds only
                    // their names.
                    _outcomeListCopy = outcomesList;
                    OutcomeList = new List<string>();
                    List<string> myoutcomesList = new List<string>();
                    foreach (AuditOutcomesDto out_come_single in outcomesList)
                    {
                        myoutcomesList.Add(out_come_single.Name);
                    }
                    // The names are deduplicated a second time as plain strings, because two
                    // outcomes that Distinct treats as different can still share a name.
                    OutcomeList = myoutcomesList.Distinct().ToList();
                }
                await LoadResidentNames();

                LoggingManager.Exit("GetEmployeeRelatedDetails", _currentPage);

               

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }


        /// <summary>
        /// Clears the all filters command handler.
        /// </summary>
        private void ClearAllFiltersCommandHandler()
        {
            // Deselects every timeline filter. It empties the selected-name list on the view model
            // held in ApplicationContext, sets IsSelected to false on each stored filter, and
            // reassigns the items.
            try
            {
                LoggingManager.Enter("ClearAllFiltersCommandHandler", _currentPage);


                List<TimeLineFilterModel> tfList = new List<TimeLineFilterModel>();

                // The selection lives on the instance stored in ApplicationContext, not
                // necessarily on this object, so other readers of that shared instance see the
                // cleared state.
                ApplicationContext.QuestionDetailWithSectionsViewModel.SelectedTimeLineFilterList.Clear();
                foreach (var tl in _timeLineFilterListCopy2)
                {
                    tfList.Add(tl);
                    tl.IsSelected = false;
                }
                // A new list holding the same filter objects is assigned, so TimeLineFilterItems
                // gets a different list instance that carries the updated flags.
                TimeLineFilterItems = tfList;

                LoggingManager.Exit("ClearAllFiltersCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Selects all filters cmd handler.
        /// </summary>
        private void SelectAllFiltersCmdHandler()
        {
            // Marks every stored timeline filter as selected and rebuilds the shared selected-name
            // list so that it holds each filter's name.
            try
            {
                LoggingManager.Enter("SelectAllFiltersCmdHandler", _currentPage);
                List<TimeLineFilterModel> tfList = new List<TimeLineFilterModel>();


                // Clearing first stops names from piling up when Select All is pressed more than
                // once. With three filters, the list holds exactly three names after each press.
                ApplicationContext.QuestionDetailWithSectionsViewModel.SelectedTimeLineFilterList.Clear();
                foreach (var tl in _timeLineFilterListCopy2)
                {
                    tfList.Add(tl);
                    tl.IsSelected = true;
                    ApplicationContext.QuestionDetailWithSectionsViewModel.SelectedTimeLineFilterList.Add(tl.Name);
                }
                var d=ApplicationContext.QuestionDetailWithSectionsViewModel.SelectedTimeLineFilterList.Distinct();
                TimeLineFilterItems = tfList;

                LoggingManager.Exit("SelectAllFiltersCmdHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the resident command handler.
        /// </summary>
        public async void SaveResidentCommandHandler()
        {
            // Checks the new resident form in a fixed order: name, then type, then date of birth.
            // It stops at the first failure after telling the user what is missing. It then saves
            // the resident on the main thread, refreshes the page data and navigates back to the
            // question view.
            try
            {
                LoggingManager.Enter("SaveResidentCommandHandler", _currentPage);
                if (string.IsNullOrWhiteSpace(ResidentName))
                {
                    await Helper.InformUser("Enter " + ResidentLabelString + " name");
                    return;
                }

                if (string.IsNullOrWhiteSpace(ResidentType))
                {
                    await Helper.InformUser("Select " + ResidentLabelString + " type");
                    return;
                }

                // A DateTime that was never set is DateTime.MinValue, which formats as
                // "01-01-0001". That value is treated as "no date chosen".
                if (DateOfBirth.Date.ToString("dd-MM-yyyy") == "01-01-0001")
                {
                    // When ApplicationContext reports that a date of birth was selected but the
                    // value is still the minimum, today's date is used instead of rejecting the
                    // form.
                    if (ApplicationContext.IsResidentDateOfBirthSelected)
                    {
                        DateOfBirth = DateTime.Now;
                    }
                    else
                    {
                        await Helper.InformUser("Select " + ResidentLabelString + " date of birth");
                        return;
                    }
                }
                // Reset only after the save has completed and navigation has finished.
                BusyCounter = 1;

                // Awaited on the main thread, so InitializeData and the navigation below run after
                // the save, and exceptions inside it reach this method's catch.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    IsResidentsSeleted = true;
                    ResidentNameText = ResidentName;
                    ResidentTypeText = ResidentType;

                    // The displayed date always uses the day-month-year pattern. For example, 5
                    // March 1990 is shown as "05-03-1990".
                    DateOfBirthText = DateOfBirth.Date.ToString("dd-MM-yyyy");

                    NewResidentVisibility = false;
                    // The questions area is shown only when there is more than one question. With
                    // exactly one question, QuestionsVisibility is left unchanged.
                    if (Questions.ToList().Count > 1)
                    {
                        QuestionsVisibility = true;
                    }
                    IsResidentDetailsVisibility = true;
                    IsResidentSelectionEnabled = false;
                    ResidentSelectionVisibility = false;

                    var newResidentRequest = new AddNewResidentToAuditInstanceDto();
                    var auditResidents = new ResidentDto()
                    {
                        Name = ResidentNameText,
                        ResidentTypeName = ResidentTypeText,
                        HomeId = _homeId,
                        HomeName = _auditInstance.HomeName
                    };
                    // The type id is looked up by matching the chosen display name in
                    // _residentsTypeCopy. If no name matches, the id falls back to 0.
                    auditResidents.ResidentTypeId = _residentsTypeCopy.FirstOrDefault(x => x.Name == ResidentTypeText)?.Id ?? 0;
                    auditResidents.DateOfBirth = DateOfBirth.Date;
                    var requestPayload = auditResidents;

                    newResidentRequest.AuditInstanceId = _auditInstance.AuditInstanceId;
                    newResidentRequest.Resident = requestPayload;
                    // The server is called only when the device is online and the instance already
                    // has a server id. An instance with id 0 is saved locally under its GUID even
                    // when a connection exists.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                    {
                        _newResident = await GenericAuditService.Instance.AddNewResidentToAuditInstance(newResidentRequest);
                    }
                    else
                    {
                        await GenericAuditLocalServices.Instance.AddNewResidentToLocal(newResidentRequest, _auditInstance.AuditInstanceGuid);
                        _newResident = null;
                    }

                    //update resident details of the audit instance in the local DB

                    var auditInstanceDetailsInLocal = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable
                     .Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync();
                    // Both local rows are found by the instance GUID. If either row is missing,
                    // FirstOrDefaultAsync yields null, the assignments below throw, and the outer
                    // catch resets BusyCounter.
                    var auditInstanceOverViewDetailsInlocal = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable
                         .Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync();

                    // The status moves to In Progress only for audits that require a resident.
                    // Otherwise the stored status is kept and only the resident id changes.
                    if (_instanceDetails.RequiresResident)
                    {
                        auditInstanceDetailsInLocal.AuditInstanceStatusId = (int)AuditInstanceStatus.InProgress;
                        auditInstanceDetailsInLocal.AuditInstanceStatusName = "InProgress";
                        auditInstanceDetailsInLocal.StateId = (int)AuditInstanceStatus.InProgress;
                        auditInstanceDetailsInLocal.StateName = "In Progress";
                        auditInstanceOverViewDetailsInlocal.AuditInstanceStatus = "In Progress";
                    }
                    // The local branch clears _newResident, so it writes 0: the id the offline sync
                    // looks for to send the resident waiting on the device.
                    auditInstanceDetailsInLocal.ResidentId = Convert.ToInt32(_newResident);

                    // The overview row is flagged only when the change was made offline to an
                    // instance that already has a server id. New local-only instances are not
                    // flagged here.
                    if (!NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                    {
                        auditInstanceOverViewDetailsInlocal.IsAuditInstanceUpdated = true;
                    }
                    //update edit in localDB audit instance table
                    await LocalDatabaseService.Instance.UpdateAsync(auditInstanceDetailsInLocal);
                    //update auditInstance table
                    await LocalDatabaseService.Instance.UpdateAsync(auditInstanceOverViewDetailsInlocal);

                });
                // InitializeData runs after the awaited save, so it sees the values the save just
                // wrote.
                InitializeData();
                await residentListView.NavigateToViewQuestionView();
                BusyCounter = 0;
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    // The refresh of the home's resident list is started and not awaited.
                    // Navigation does not wait for it, and an exception inside it does not reach
                    // this method's catch.
                    Task.Run(async () =>
                    {
                        var residents = await GenericAuditService.Instance
                            .GetResidentsList(ApplicationContext.CurrentHomeId);
                        if (residents != null && residents.Count > 0)
                        {
                            await GenericAuditLocalServices.Instance.LoadResidentsToLocal(residents);
                        }
                    });
                }
                LoggingManager.Exit("SaveResidentCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                // Resetting the busy counter here keeps the page from staying in its busy state
                // after a failed save.
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the employee command handler.
        /// </summary>
        public async void SaveEmployeeCommandHandler()
        {
            // Checks the new employee form for name, NI number and date of birth, stopping at the
            // first missing value. It then starts the save on a background task and navigates back
            // to the question view.
            try
            {
                LoggingManager.Enter("SaveEmployeeCommandHandler", _currentPage);
                if (string.IsNullOrWhiteSpace(EmployeeName))
                {
                    await Helper.InformUser("Enter employee name");
                    return;
                }
                if (string.IsNullOrWhiteSpace(NiNumber))
                {
                    await Helper.InformUser("Enter Ni Number");
                    return;
                }
                // The same "01-01-0001" check as in the resident form is applied. It shares the
                // IsResidentDateOfBirthSelected flag from ApplicationContext to decide whether to
                // fall back to today's date.
                if (EmployeeDateOfBirth.Date.ToString("dd-MM-yyyy") == "01-01-0001")
                {
                    if (ApplicationContext.IsResidentDateOfBirthSelected)
                    {
                        EmployeeDateOfBirth = DateTime.Now;
                    }
                    else
                    {
                        await Helper.InformUser("Select resident date of birth");
                        return;
                    }
                }
                BusyCounter =1;

                // Not awaited, unlike the resident save: the lines after it run straight away and
                // failures inside it are not caught here.
                Task.Run(async () =>
                {
                    EmployeeNameText = EmployeeName;
                    NewEmployeeVisibility = false;
                    if (Questions.ToList().Count > 1)
                    {
                        QuestionsVisibility = true;
                    }
                    IsEmployeeDetailsVisibility = true;
                    EmployeeSelectionVisibility = false;
                    var EmployeeDquest = new Employee()
                    {
                        FullName = EmployeeName

                    };
                    // The name is split on single spaces, and only the first two parts are kept.
                    // "Jane Ann Smith" gives FirstName "Jane" and LastName "Ann". "Jane" gives
                    // LastName "". "Jane  Smith", with two spaces, splits to ["Jane", "", "Smith"]
                    // and gives LastName "".
                    string[] words = EmployeeName.Split(' ');
                    if (words.Count()>1)
                    {
                        EmployeeDquest.FirstName = words[0];
                        EmployeeDquest.LastName = words[1];
                    }
                    else
                    {
                        EmployeeDquest.FirstName = words[0];
                        EmployeeDquest.LastName = "";
                    }
                    EmployeeDquest.BirthDate = EmployeeDateOfBirth.Date;
                    EmployeeDquest.NINumber = NiNumber;
                    // The hire date is always set to the moment of saving.
                    EmployeeDquest.HireDate = DateTime.Now;
                    EmployeeDquest.HomeId = _homeId;
                    // The online path creates the employee on the server, then links its returned
                    // id to the audit instance. _newEmployee keeps that id as a string for the
                    // local update below.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                    {
                        var employeeResult = await GenericAuditService.Instance.AddEmployee(EmployeeDquest);

                        var employeeDto = new AssignEmployeeToAuditDto();

                        employeeDto.AuditInstanceId = _auditInstance.AuditInstanceId;
                        employeeDto.EmployeeId = employeeResult.Id;

                        await GenericAuditService.Instance.UpdateEmployeeToAuditInstance(employeeDto);
                        _newEmployee = employeeDto.EmployeeId.ToString();
                    }
                    else
                    {
                        await GenericAuditLocalServices.Instance.AddNewEmployeeToLocal(EmployeeDquest, _auditInstance);
                        _newEmployee = null;
                    }

                    //update employee details of the audit instance in the local DB

                    var auditInstanceDetailsInLocal = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable
                     .Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync();
                    var auditInstanceOverViewDetailsInlocal = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable
                         .Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync();

                    // The status moves to In Progress only for audits that require an employee.
                    if (_instanceDetails.RequiresEmployee)
                    {
                        auditInstanceDetailsInLocal.AuditInstanceStatusId = (int)AuditInstanceStatus.InProgress;
                        auditInstanceDetailsInLocal.AuditInstanceStatusName = "InProgress";
                        auditInstanceDetailsInLocal.StateId = (int)AuditInstanceStatus.InProgress;
                        auditInstanceDetailsInLocal.StateName = "In Progress";
                        auditInstanceOverViewDetailsInlocal.AuditInstanceStatus = "In Progress";
                    }

                    // Convert.ToInt32 turns a null string into 0 and throws on non-numeric text.
                    // The local branch clears _newEmployee, so it writes 0: the id the offline sync
                    // looks for to send the employee waiting on the device.
                    auditInstanceDetailsInLocal.EmployeeId = Convert.ToInt32(_newEmployee);

                    // The overview row is flagged only for offline edits to an instance that
                    // already has a server id.
                    if (!NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                    {
                        auditInstanceOverViewDetailsInlocal.IsAuditInstanceUpdated = true;
                    }
                    //update edit in localDB audit instance table
                    await LocalDatabaseService.Instance.UpdateAsync(auditInstanceDetailsInLocal);
                    //update auditInstance table
                    await LocalDatabaseService.Instance.UpdateAsync(auditInstanceOverViewDetailsInlocal);

                });
                InitializeData();
                // Navigation uses the employee list page's own method to return to the question
                // view.
                await employeeListView.NavigateToViewQuestionView();
                BusyCounter = 0;
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    // The employee list for the current home is refreshed into local storage in
                    // the background and is not awaited.
                    _ = Task.Run(async () =>
                    {
                        var employeesList = await GenericAuditService.Instance.GetEmployeeList(ApplicationContext.CurrentHomeId);
                        if (employeesList != null && employeesList.Count > 0)
                        {
                            await GenericAuditLocalServices.Instance.LoadEmployeesToLocalForHome(employeesList);
                        }
                    });
                }
                LoggingManager.Exit("SaveEmployeeCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the employee details.
        /// </summary>
        /// <returns>The employee details.</returns>
        /// <param name="employee">Employee.</param>
        /// <param name="navigation">Navigation.</param>
        public async Task SaveEmployeeDetails(Employee employee, INavigation navigation)
           {
            // Does the same save as SaveEmployeeCommandHandler, but for an Employee the caller has
            // already built. It runs inline rather than on a background task and does no
            // validation or navigation.
            try
            {
                LoggingManager.Enter("SaveEmployeeCommandHandler", _currentPage);
                BusyCounter = 1;

                var questionView = new QuestionDetailsWithSectionsView(_auditInstance.AuditName,
                                                    _auditInstance,
                                                    _genericAuditsModel,
                                                    _homeId,
                                                    true);

                // The branch uses the same condition as the handler: the server is used only when
                // online and the instance id is non-zero, and the local store is used otherwise.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                {                    
                    var employeeResult = await GenericAuditService.Instance.AddEmployee(employee);

                    var employeeDto = new AssignEmployeeToAuditDto();
                    employeeDto.AuditInstanceId = _auditInstance.AuditInstanceId;
                    employeeDto.EmployeeId = employeeResult.Id;
                    await GenericAuditService.Instance.UpdateEmployeeToAuditInstance(employeeDto);
                    _newEmployee = employeeDto.EmployeeId.ToString();
                }
                else
                {                    
                    await GenericAuditLocalServices.Instance.AddNewEmployeeToLocal(employee, _auditInstance);
                    _newEmployee = null;
                }

                //update employee details of the audit instance in the local DB

                var auditInstanceDetailsInLocal = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable
                 .Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync();
                var auditInstanceOverViewDetailsInlocal = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable
                     .Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync();

                if (_instanceDetails.RequiresEmployee)
                {
                    auditInstanceDetailsInLocal.AuditInstanceStatusId = (int)AuditInstanceStatus.InProgress;
                    auditInstanceDetailsInLocal.AuditInstanceStatusName = "InProgress";
                    auditInstanceDetailsInLocal.StateId = (int)AuditInstanceStatus.InProgress;
                    auditInstanceDetailsInLocal.StateName = "In Progress";
                    auditInstanceOverViewDetailsInlocal.AuditInstanceStatus = "In Progress";
                }
                // The server path assigns _newEmployee and the local path clears it, so offline 0
                // is written: the id the offline sync looks for to send the waiting employee.
                auditInstanceDetailsInLocal.EmployeeId = Convert.ToInt32(_newEmployee);

                if (!NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                {
                    auditInstanceOverViewDetailsInlocal.IsAuditInstanceUpdated = true;
                }
                //update edit in localDB audit instance table
                await LocalDatabaseService.Instance.UpdateAsync(auditInstanceDetailsInLocal);
                //update auditInstance table
                await LocalDatabaseService.Instance.UpdateAsync(auditInstanceOverViewDetailsInlocal);




                // BusyCounter is reset before the background refresh starts, so the page is
                // released without waiting for the refreshed list.
                BusyCounter = 0;
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    _ = Task.Run(async () =>
                    {
                        var employeesList = await GenericAuditService.Instance.GetEmployeeList(ApplicationContext.CurrentHomeId);
                        if (employeesList != null && employeesList.Count > 0)
                        {
                            await GenericAuditLocalServices.Instance.LoadEmployeesToLocalForHome(employeesList);
                        }
                    });
                }
                LoggingManager.Exit("SaveEmployeeCommandHandler", _currentPage);
            }
            catch (Exception exception)
            {
                // Unlike the void handlers, this method rethrows after logging. An awaiting caller
                // receives the exception and must handle it, and the busy state is cleared first.
                BusyCounter = 0;
                LoggingManager.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Saves the text command handler.
        /// </summary>
        public async void SaveTextCommandHandler(string questionComment)
        {
            // Shows the toaster only for a non-blank comment. Nothing is stored here: a null,
            // empty or whitespace-only comment does nothing except log entry and exit.
            try
            {
                LoggingManager.Enter("SaveTextCommandHandler", _currentPage);
                if (!string.IsNullOrWhiteSpace(questionComment))
                {
                    await ShowToaster();
                }
                LoggingManager.Exit("SaveTextCommandHandler", _currentPage);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Cancels the resident command handler.
        /// </summary>
        private void CancelResidentCommandHandler()
        {
            try
            {
                // Hides the new resident form and the selection list, re-enables resident
                // selection and shows the resident details again. No data is changed.
                LoggingManager.Enter("CancelResidentCommandHandler", _currentPage);
                NewResidentVisibility = false;
                ResidentSelectionVisibility = false;
                IsResidentSelectionEnabled = true;
                IsResidentDetailsVisibility = true;
                LoggingManager.Exit("CancelResidentCommandHandler", _currentPage);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Cancels the employee command handler.
        /// </summary>
        private void CancelEmployeeCommandHandler()
        {
            try
            {
                // Hides the new employee form and selection and shows the employee details again.
                // No data is changed.
                LoggingManager.Enter("CancelEmployeeCommandHandler", _currentPage);
                NewEmployeeVisibility = false;
                EmployeeSelectionVisibility = false;
                IsEmployeeDetailsVisibility = true;
                LoggingManager.Exit("CancelEmployeeCommandHandler", _currentPage);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the comment command handler.
        /// </summary>
        private async void SaveCommentCommandHandler()
        {

            // Copies each selected answer of the current question into a new AnswerDto, replacing
            // its Comment with ReasonofRejectingAction. It sends the result as a new action to the
            // server and then awaits CheckComplete.
            try
            {
                LoggingManager.Enter("SaveCommentCommandHandler", _currentPage);

                var selectedAnswers = new List<Evsavik.Dtos.Audits.AnswerDto>();

                // Every copied answer gets the same comment text. With two selected answers, both
                // carry the one reason the user typed.
                foreach (var ans in _genericQuestionModel.SelectedAnswers)
                {
                    var answer = new Evsavik.Dtos.Audits.AnswerDto()
                    {
                        Action = ans.Action,
                        AnswerDescription = ans.AnswerDescription,
                        ActionCreated = ans.ActionCreated,
                        ActionId = ans.ActionId,
                        AnswerId = ans.AnswerId,
                        AnswerSetId = ans.AnswerSetId,
                        Comment = ReasonofRejectingAction,
                        HexColor = ans.HexColor,
                        IncorporateIntoHomeActionPlan = ans.IncorporateIntoHomeActionPlan,
                        PredefineActionCreation = ans.PredefineActionCreation,
                        ProduceAction = ans.ProduceAction,
                        QuestionInstanceId = ans.QuestionInstanceId,
                        QuestionScoreId = ans.QuestionScoreId,
                        QuestionTypeId = ans.QuestionTypeId,
                        ShowIncorporateIntoHomeActionPlan = ans.ShowIncorporateIntoHomeActionPlan,
                        ShowScore = ans.ShowScore,
                        ShowSubQuestion = ans.ShowSubQuestion,
                        TextValue = ans.TextValue,
                        Value = ans.Value
                    };
                    selectedAnswers.Add(answer);
                }
                var auditAction = ConertModelToDto(_genericQuestionModel, selectedAnswers);


                // There is no network or instance-id check here, so the server call is made
                // whatever the connection state. A failure is logged by the catch, and
                // CheckComplete is then skipped.
                await GenericAuditService.Instance.CreateNewAction(auditAction);
                await CheckComplete();
                LoggingManager.Exit("SaveCommentCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the command handler.
        /// </summary>
        private async void SaveCommandHandler()
        {
            try
            {
                // Saves a required comment as an action. The server gets it only when online with
                // a server id, while the local store always gets it. The actions are then
                // refreshed and the comment field is cleared.
                LoggingManager.Enter("SaveCommandHandler", _currentPage);
                // The busy counter is raised before validation, so the empty-comment branch below
                // has to set it back to 0 itself.
                BusyCounter = 1;
                // A null, empty or whitespace-only reason is rejected before anything is built or
                // sent.
                if (string.IsNullOrWhiteSpace(ReasonofRejectingAction))
                {
                    await Helper.InformUser("Comment should not be empty");
                    BusyCounter = 0;
                    return;
                }
                // The comment control is hidden as soon as the comment passes validation, before
                // any save is attempted.
                CommentControlVisibility = false;

                var selectedAnswers = new List<Evsavik.Dtos.Audits.AnswerDto>();

                foreach (var ans in _genericQuestionModel.SelectedAnswers)
                {
                    // The copy matches the one in SaveCommentCommandHandler, but it also carries
                    // the question's instance GUID so the locally stored action can be tied to its
                    // question.
                    var answer = new Evsavik.Dtos.Audits.AnswerDto()
                    {
                        Action = ans.Action,
                        AnswerDescription = ans.AnswerDescription,
                        ActionCreated = ans.ActionCreated,
                        ActionId = ans.ActionId,
                        AnswerId = ans.AnswerId,
                        AnswerSetId = ans.AnswerSetId,
                        Comment = ReasonofRejectingAction,
                        HexColor = ans.HexColor,
                        IncorporateIntoHomeActionPlan = ans.IncorporateIntoHomeActionPlan,
                        PredefineActionCreation = ans.PredefineActionCreation,
                        ProduceAction = ans.ProduceAction,
                        QuestionInstanceId = ans.QuestionInstanceId,
                        QuestionScoreId = ans.QuestionScoreId,
                        QuestionTypeId = ans.QuestionTypeId,
                        ShowIncorporateIntoHomeActionPlan = ans.ShowIncorporateIntoHomeActionPlan,
                        ShowScore = ans.ShowScore,
                        ShowSubQuestion = ans.ShowSubQuestion,
                        TextValue = ans.TextValue,
                        Value = ans.Value,
                        QuestionInstanceGuid = _genericQuestionModel.QuestionInstanceGuid
                    };
                    selectedAnswers.Add(answer);
                }
                var generiauditAction = ConertModelToDto(_genericQuestionModel, selectedAnswers);

                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                {
                    await GenericAuditService.Instance.CreateNewAction(generiauditAction);
                }
                // The instance GUID is set on the action after the server call and before the
                // local save, so only the local copy is stored with it.
                generiauditAction.AuditInstanceGild = _auditInstance.AuditInstanceGuid;
                //create in local
                await Services.Local.AuditLocalServices.GenericAuidtInstanceLocalService.Instance.SaveNotRequiredActionInLocal(generiauditAction);
                // The actions are reloaded before the comment is cleared and the busy counter is
                // reset.
                await ActionsCommandHandler();
                // Clearing the reason means the next comment entry starts empty.
                ReasonofRejectingAction = null;
                BusyCounter = 0;
                LoggingManager.Exit("SaveCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Comments the cancel command handler.
        /// </summary>
        private void CommentCancelCommandHandler()
        {
            try
            {
                // Hides the comment control and the timeline filter, and throws away any reason
                // typed so far, without saving anything.
                LoggingManager.Enter("CommentCancelCommandHandler", _currentPage);
                CommentControlVisibility = false;
                TimeLineFilterVisibility = false;
                ReasonofRejectingAction = null;
                LoggingManager.Exit("CommentCancelCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion
    }
}
