/*
 * View model for choosing which employee carries out an audit instance. The constructor starts
 * InitializeData in the background: when online it fetches the current home's employees from the
 * server and stores them locally, then loads the local list into EmployeesList and
 * EmployeesListCopy. Setting the search text filters that copy. AssignEmployeeToAudit starts the
 * server update in the background while it writes the employee and an in-progress status into the
 * local audit records. GoToAuditPage opens the next step the audit still needs, then removes
 * AuditEmployeesView, so that property must be set first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.Services.GenericAudit;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using Evsavik.Dtos.Audits;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Evsavik.Views.Audit;
using Newtonsoft.Json;
using Evsavik.Dtos;
using Evsavik.Views.GenericAudits;
using System.Linq.Expressions;
using Evsavik.Controls;

namespace Evsavik.ViewModel.GenericAudits
{
	/// <summary>
	/// Defines the <see cref="AuditEmployeesViewModel" />
	/// </summary>
	public class AuditEmployeesViewModel : ViewModelBase
	{
		#region Private Fields

		/// <summary>
		/// Defines the _employeeSearchText
		/// </summary>
		private string _employeeSearchText;

		/// <summary>
		/// Defines the _auditInstanceModel
		/// </summary>
		private AuditInstanceModel _auditInstanceModel;

		/// <summary>
		/// Defines the _genericAuditsModel
		/// </summary>
		private readonly GenericAuditsModel _genericAuditsModel;

		/// <summary>
		/// Defines the _selectedEmployee
		/// </summary>
		private EmployeeDto _selectedEmployee;

		/// <summary>
		/// Defines the _navigation
		/// </summary>
		private readonly INavigation _navigation;

		/// <summary>
		/// Defines the _employeesList
		/// </summary>
		private List<EmployeeDto> _employeesList;

		#endregion

		#region EmployeesListCopy

		/// <summary>
		/// Defines the EmployeesListCopy
		/// </summary>
		private List<EmployeeDto> EmployeesListCopy = new List<EmployeeDto>();

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="AuditEmployeesViewModel"/> class.
		/// </summary>
		/// <param name="navigation">The navigation <see cref="INavigation"/></param>
		/// <param name="auditInstance">The audit instance <see cref="AuditInstanceModel"/></param>
		/// <param name="genericAuditsModel">The genericAuditsModel <see cref="GenericAuditsModel"/></param>
		public AuditEmployeesViewModel(INavigation navigation, AuditInstanceModel auditInstance, GenericAuditsModel genericAuditsModel)
		{
			// Failures are logged and swallowed, so a constructor error leaves the instance partly
			// set up.
			try
			{
				LoggingManager.Enter("AuditEmployeesViewModel-Constructor", "AuditEmployeesViewModel");

				_navigation = navigation;
				_auditInstanceModel = auditInstance;
				_genericAuditsModel = genericAuditsModel;

				// Not awaited, so the constructor returns before employees are loaded, and the
				// command below is created while loading runs. Errors are handled by
				// InitializeData's own catch.
				_ = Task.Run(InitializeData);

				AddNewEmployeeCommand = new AsyncRelayCommand(AddNewEmployeeCommandHandler);

				LoggingManager.Exit("AuditEmployeesViewModel-Constructor", "AuditEmployeesViewModel");
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Defines the EmployeeSearchText
		/// </summary>
		public string EmployeeSearchText
		{
			get => _employeeSearchText;
			set
			{
				_employeeSearchText = value;
				OnPropertyChanged(nameof(EmployeeSearchText));
				// Every assignment re-filters at once. Text set before loading finishes is applied
				// to an empty copy.
				SearchEmployees();
			}
		}

		/// <summary>
		/// Defines the SelectedEmployee
		/// </summary>
		public EmployeeDto SelectedEmployee
		{
			get => _selectedEmployee;
			set
			{
				_selectedEmployee = value;
				OnPropertyChanged(nameof(SelectedEmployee));
			}
		}

		/// <summary>
		/// Defines the EmployeesList
		/// </summary>
		public List<EmployeeDto> EmployeesList
		{
			get => _employeesList;
			set
			{
				_employeesList = value;
				OnPropertyChanged(nameof(EmployeesList));
			}
		}

		#endregion

		public AuditEmployeesView AuditEmployeesView { get; set; }

		#region AddNewEmployeeCommand

		/// <summary>
		/// Defines the AddNewEmployeeCommand
		/// </summary>
		public AsyncRelayCommand AddNewEmployeeCommand { get; set; }

		#endregion



		#region Methods

		/// <summary>
		/// The InitializeData
		/// </summary>
		/// <returns>The <see cref="Task"/></returns>
		public async override Task InitializeData()
		{
			try
			{
				LoggingManager.Enter("AuditEmployeesViewModel-InitializeData", "AuditEmployeesViewModel");

				// Busy state is set to 1 and 0 rather than counted up and down.
				BusyCounter = 1;
				// Soft-label loading starts here and is awaited later, so it runs alongside the
				// employee fetch.
				Task<SoftLabelsDto> configuredSoftLabels = LoadConfiguredSoftLabels();
				var localEmployeesList = new List<EmployeeDto>();
				// Emptied first so the view shows no stale employees while loading.
				EmployeesList = new List<EmployeeDto>();

				// When offline, or when the server returns null or an empty list, the local store
				// is left as it was and the screen shows the employees cached earlier.
				if (NetworkConnectionIdentifier.NetworkConnectionStatus())
				{
					var employees = await GenericAuditService.Instance.GetEmployeeList(ApplicationContext.CurrentHomeId);

					if (employees != null && employees.Count > 0)
					{
						await GenericAuditLocalServices.Instance.LoadEmployeesToLocalForHome(employees);
					}
				}

				// The shown list always comes from the local store, whether or not the server was
				// reached.
				localEmployeesList = await GenericAuditLocalServices.Instance.GetEmployeesListBasedOnHomeId();

				EmployeesList = localEmployeesList;
				// Both properties point at the same list instance, and searches filter from it.
				EmployeesListCopy = localEmployeesList;
				await configuredSoftLabels;

				BusyCounter = 0;

				LoggingManager.Exit("AuditEmployeesViewModel-InitializeData", "AuditEmployeesViewModel");
			}
			catch (Exception exception)
			{
				// Clears busy on failure so the view does not stay in a loading state.
				BusyCounter = 0;
				LoggingManager.Error(exception);
			}
		}

		/// <summary>
		/// The AssignEmployeeToAudit
		/// </summary>
		/// <returns>The <see cref="System.Threading.Tasks.Task"/></returns>
		public async System.Threading.Tasks.Task AssignEmployeeToAudit()
		{
			try
			{
				LoggingManager.Enter("AssignEmployeeToAudit", "AuditEmployeesViewModel");

				// With no selection, nothing is saved and the method only logs.
				if (SelectedEmployee != null)
				{
					// A null employee Id becomes 0 through GetValueOrDefault.
					var employeeDto = new AssignEmployeeToAuditDto
					{
						AuditInstanceId = _auditInstanceModel.AuditInstanceId,
						EmployeeId = SelectedEmployee.Id.GetValueOrDefault()
					};

					// Runs on the thread pool so the server call overlaps the local writes below.
					// It calls the server only when online and the instance has a server id; an id
					// of 0 means no server record exists yet.
					Task saveEmployeeToAuditTask = Task.Run(async () =>
					{
						string message = string.Empty;

						if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstanceModel.AuditInstanceId != 0)
						{
							message = await GenericAuditService.Instance.UpdateEmployeeToAuditInstance(employeeDto);
						}

						return message;
					});

					// A null guid skips all local updates. An empty or blank guid becomes
					// Guid.Empty, which switches the lookups below to AuditInstanceId.
					if (_auditInstanceModel.AuditInstanceGuid != null)
					{
						#region Update Employee To Local DB

						// For example, "" gives Guid.Empty. A non-empty value must parse as a
						// Guid, or the constructor throws a FormatException that the outer catch
						// logs.
						var guidOfAuditInstance = string.IsNullOrWhiteSpace(_auditInstanceModel.AuditInstanceGuid) ? Guid.Empty : new Guid(_auditInstanceModel.AuditInstanceGuid);

						AuditInstanceDetailsDto auditInstance = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstanceModel.AuditInstanceId, guidOfAuditInstance);

						if (auditInstance != null)
						{
							auditInstance.EmployeeId = SelectedEmployee.Id;
							auditInstance.EmployeeFullName = SelectedEmployee.FullName;

							// The status and state ids both take the InProgress value. The status
							// name is written without a space and the state name with one.
							auditInstance.AuditInstanceStatusId = (int)AuditInstanceStatus.InProgress;
							auditInstance.AuditInstanceStatusName = "InProgress";

							auditInstance.StateId = (int)AuditInstanceStatus.InProgress;
							auditInstance.StateName = "In Progress";

							// The stored row is found by id when there is no guid, otherwise by
							// guid. The whole updated DTO is then serialized back into its JSON
							// column.
							GenericAuditInstanceStringEntity auditInstanceString = guidOfAuditInstance == Guid.Empty
								? await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x => x.AuditInstanceId == _auditInstanceModel.AuditInstanceId).FirstOrDefaultAsync()
								: await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x => x.AuditInstanceGuid == guidOfAuditInstance).FirstOrDefaultAsync();

							if (auditInstanceString != null)
							{
								auditInstanceString.GenericAuditString = JsonConvert.SerializeObject(auditInstance);
								await LocalDatabaseService.Instance.UpdateAsync(auditInstanceString);
							}

						}

						#endregion

						#region Update Audit Status

						// The overview row is looked up the same way, but here it is matched on
						// the guid string rather than the parsed Guid.
						AuditInstaceOverViewEntity auditInstanceDetail = guidOfAuditInstance == Guid.Empty
							? await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceId == _auditInstanceModel.AuditInstanceId).FirstOrDefaultAsync()
							: await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceGuid == _auditInstanceModel.AuditInstanceGuid).FirstOrDefaultAsync();

						auditInstanceDetail.AuditInstanceStatus = "In Progress";

						// The flag is set exactly when the background task skipped the server
						// call. Connectivity is checked again here, so the result can differ from
						// the earlier check.
						if (!NetworkConnectionIdentifier.NetworkConnectionStatus() || _auditInstanceModel.AuditInstanceId == 0)
						{
							auditInstanceDetail.IsAuditInstanceUpdated = true;
						}

						await LocalDatabaseService.Instance.UpdateAsync(auditInstanceDetail);

						#endregion
					}

					// Awaits the server update so it has finished when this method returns.
					await saveEmployeeToAuditTask;
				}

				LoggingManager.Exit("AssignEmployeeToAudit", "AuditEmployeesViewModel");
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		/// <summary>
		/// The GoToAuditPage
		/// </summary>
		/// <returns>The <see cref="System.Threading.Tasks.Task"/></returns>
		public async System.Threading.Tasks.Task GoToAuditPage()
		{
			try
			{
				AuditInstanceDetailsDto auditInstance = null;

				// Picks the lookup key by the same rule as AssignEmployeeToAudit: a blank guid
				// means lookup by id.
				if (string.IsNullOrWhiteSpace(_auditInstanceModel.AuditInstanceGuid))
				{
					auditInstance = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstanceModel.AuditInstanceId, Guid.Empty);
				}
				else
				{
					var guidOfAuditInstance = new Guid(_auditInstanceModel.AuditInstanceGuid);



					auditInstance = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstanceModel.AuditInstanceId, guidOfAuditInstance);
				}

				// Checks run in order: resident, then date, then room, and the first unmet
				// requirement decides the page. For example, a missing resident and a missing date
				// lead to the resident page. If no details are found, the tabbed audit page opens.
				if (auditInstance != null && auditInstance.RequiresResident && (auditInstance.ServiceUserId == null && auditInstance.ResidentId == null))
				{
					await Helper.NavigateToAsync(new AuditResidentsView(_auditInstanceModel, _genericAuditsModel), _navigation);
				}
				else if (auditInstance != null && auditInstance.RequiresDate && auditInstance.AuditFromDate == null)
				{
					await Helper.NavigateToAsync(new RequiresDateView(_auditInstanceModel.AuditName, _auditInstanceModel, _genericAuditsModel, _auditInstanceModel.HomeId, false), _navigation);
				}
				else if (auditInstance != null && auditInstance.RequiresRoom && auditInstance.RoomId == null)
				{
					// This branch uses the non-awaited NavigateTo, unlike the others.
					Helper.NavigateTo(new MattressAuditView(_genericAuditsModel), _navigation);
				}
				else
				{
					// Passes the application's current home id, whereas the date view gets the
					// model's HomeId.
					await Helper.NavigateToAsync(new CustomTabbedPageView(_genericAuditsModel.AuditName, _auditInstanceModel, _genericAuditsModel, ApplicationContext.CurrentHomeId), _navigation);
				}

				// Removed after the next page is pushed, so going back skips this selection page.
				_navigation.RemovePage(AuditEmployeesView);
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		/// <summary>
		/// The SearchEmployees
		/// </summary>
		public void SearchEmployees()
		{
			try
			{
				// Matching is case-insensitive because both sides are lowercased; for example,
				// "ann" matches "Joanna Smith". Blank text restores the full copy. On an
				// exception, the list keeps its last value.
				EmployeesList = !string.IsNullOrWhiteSpace(EmployeeSearchText) ? EmployeesListCopy.Where(x => x.FullName.ToLower().Contains(EmployeeSearchText.ToLower())).ToList() : EmployeesListCopy;
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		#endregion

		#region Command Handler

		/// <summary>
		/// The AddNewEmployeeCommandHandler
		/// </summary>
		/// <returns>The <see cref="Task"/></returns>
		private async Task AddNewEmployeeCommandHandler()
		{
			try
			{
				BusyCounter = 1;
				// Without the "AddOrEditEmployee" feature permission, a toast is shown and no
				// navigation happens.
				if (!await PermissionsService.Instance.IsUserAccessableToTheFeature("AddOrEditEmployee"))
				{
					BusyCounter = 0;
					await Helper.ShowToasterNotification("Information", "You don't have permissions");
					return;
				}
				LoggingManager.Enter("AddNewEmployeeCommandHandler", "AuditEmployeesViewModel");
				// Busy is cleared before navigating, so the indicator is not shown while the new
				// page opens.
				BusyCounter = 0;
				await Helper.NavigateToAsync(new AddNewEmployeeView(_auditInstanceModel, _genericAuditsModel, ApplicationContext.CurrentHomeId), _navigation);

				LoggingManager.Exit("AddNewEmployeeCommandHandler", "AuditEmployeesViewModel");
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}
		#endregion
	}
}
