/*
 * Hides the time-period popup when its page closes by clearing TimePeriodPopupVisibility, and logs
 * any exception from that change instead of rethrowing it.
 */
using Evsavik.Helpers;
using Evsavik.ViewModel.Base;
using System;

namespace Evsavik.ViewModel.GenericAudits
{
    public partial class GenericAuditViewModel : ViewModelBase
    {
        public async void ClosedPeriodPopupPage()
        {
            try
            {
                TimePeriodPopupVisibility = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
