/*
 * Supplies the notifications list for an accident screen. The constructor fills the list at once
 * with four fixed in-memory entries and makes no service call. The property raises a change
 * notification whenever the whole list is replaced.
 */
using System.Collections.Generic;
using Evsavik.Models;
using Evsavik.ViewModel.Base;
using Xamarin.Forms.DataGrid;

namespace Evsavik.ViewModel.Accident
{
    public class NotificationsViewModel : ViewModelBase
    {
        #region Private Fields
        private List<NotificationModel> _notifications;
        #endregion

        public NotificationsViewModel()
        {
            LoadData();            
        }

        public List<NotificationModel> Notifications
        {
            get
            {
                return _notifications;
            }

            set
            {
                _notifications = value;
                // Only replacing the whole list raises a notification; adding to or removing from
                // the existing list raises none.
                OnPropertyChanged(nameof(Notifications));
            }
        }

        #region Private Methods
        private void LoadData()
        {
            // All four entries share the same creator and the same date string, and that date is
            // display text, not a parsed value.
            Notifications = new List<NotificationModel>()
            {
                new NotificationModel() { Type = "Serious injury", CreatedBy = "Provider Support", Date = "Sep 22, 2017" },
                new NotificationModel() { Type = "Incidents reported to/investigated by the police", CreatedBy = "Provider Support", Date = "Sep 22, 2017" },
                new NotificationModel() { Type = "Allegation of/Abuse involving a service user", CreatedBy = "Provider Support", Date = "Sep 22, 2017" },
                new NotificationModel() { Type = "Application to deprive a person of their liberty", CreatedBy = "Provider Support", Date = "Sep 22, 2017" }
        };
        }
        #endregion
    }
}
