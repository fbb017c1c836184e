/*
 * Loads the mock inspections of one home and exposes them with the visibility and
 * create-permission flags the list screen binds to. The constructor only stores the home id, and
 * InitializeData fetches and assigns the list. InitializeData then sets InstancesListVisibility,
 * whose setter works out CanCreateNewToolMockInspection from that list, so the list must be
 * assigned before the visibility. After a load, AlertVisibility is the opposite of
 * InstancesListVisibility.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.ViewModel.Base;
using Evsavik.Services;

namespace Evsavik.ViewModel.MockInspection
{
    public class MockInspectionsListViewModel : ViewModelBase
    {
        private List<AuditV2> _mockInspectionsList;
        private string _message;
        private int _selectedHomeId;
        private decimal _instancesDatagridHeight;
        private bool _canCreateNewToolMockInspection;


        private bool _alertVisibility;
        private bool _instancesListVisibility;

        public MockInspectionsListViewModel(int homeId)
        {
            try
            {
                _selectedHomeId = homeId;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public string AlertMessage
        {
            get => _message;
            set
            {
                _message = value;
                OnPropertyChanged(nameof(AlertMessage));
            }
        }

        public bool AlertVisibility
        {
            get => _alertVisibility;
            set
            {
                _alertVisibility = value;
                OnPropertyChanged(nameof(AlertVisibility));
            }
        }

        public bool InstancesListVisibility
        {
            get => _instancesListVisibility;
            set
            {
                _instancesListVisibility = value;
                OnPropertyChanged(nameof(InstancesListVisibility));
                // A new mock inspection is allowed only when no listed inspection is active. A
                // null or empty list allows it.
                if (MockInspectionsList != null && MockInspectionsList.Count > 0 && MockInspectionsList.Any(x => x.IsActive))
                {
                    CanCreateNewToolMockInspection = false;
                }
                else
                {
                    CanCreateNewToolMockInspection = true;
                }
            }
        }

        public bool CanCreateNewToolMockInspection
        {
            get => _canCreateNewToolMockInspection;
            set
            {
                _canCreateNewToolMockInspection = value;
                OnPropertyChanged(nameof(CanCreateNewToolMockInspection));
            }
        }

        public decimal InstancesDatagridHeight
        {
            get => _instancesDatagridHeight;
            set
            {
                _instancesDatagridHeight = value;
                OnPropertyChanged(nameof(InstancesDatagridHeight));
            }
        }

        /// <summary>
        /// List of Audits
        /// </summary>
        public List<AuditV2> MockInspectionsList
        {
            get => _mockInspectionsList;
            set
            {
                _mockInspectionsList = value;
                OnPropertyChanged(nameof(MockInspectionsList));
            }
        }

        /// <summary>
        /// Initializes the data.
        /// </summary>
        public async Task InitializeData()
        {
            try
            {
                // Cleared in finally, so the busy state resets even when the service call throws.
                BusyCounter = 1;
                var auditsList = await GenericAuditService.Instance.ListOfMockInspections(_selectedHomeId);
                // An empty or failed result replaces any earlier list. Visibility below
                // follows the new result.
                MockInspectionsList = auditsList;

                // The message is set on every load, but AlertVisibility turns on only when the
                // list is null or empty.
                AlertMessage = "No Data";
                // A null result compares as false here, so a failed fetch counts as no data.
                InstancesListVisibility = auditsList?.Count > 0;
                AlertVisibility = !InstancesListVisibility;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            finally
            {
                BusyCounter = 0;
            }
        }
    }
}
