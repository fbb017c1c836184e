using System;
using System.Threading.Tasks;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.Services;

namespace Evsavik.ViewModel.Base
{
    public partial class ViewModelBase
    {
        /// <summary>
        /// Reads the company's soft labels (from the server when online, else from the local
        /// copy) into ResidentLabelString, EmployeesLabelString and HomeLabelString, and returns
        /// them. Empty labels leave the current words in place.
        /// </summary>
        public async Task<SoftLabelsDto> LoadConfiguredSoftLabels()
        {
            SoftLabelsDto softLabels = null;
            try
            {
                softLabels = await GenericAuditService.Instance.GetConfiguredSoftLabelsFromServer();
                if (softLabels != null)
                {
                    if (!string.IsNullOrWhiteSpace(softLabels.ServiceUserLabel))
                        ResidentLabelString = softLabels.ServiceUserLabel;
                    if (!string.IsNullOrWhiteSpace(softLabels.EmployeeLabel))
                        EmployeesLabelString = softLabels.EmployeeLabel;
                    if (!string.IsNullOrWhiteSpace(softLabels.HomeLabel))
                        HomeLabelString = softLabels.HomeLabel;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            return softLabels;
        }
    }
}
