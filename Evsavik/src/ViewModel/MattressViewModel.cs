/*
 * Supplies a fixed set of four mattress audit rows for binding. The constructor calls
 * InitializeData, which first sets an empty list and then replaces it with the hard-coded rows, so
 * two property changes are raised. Any exception is logged instead of thrown.
 */
using System;
using System.Collections.Generic;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.Base;

namespace Evsavik.ViewModel
{
    public class MattressViewModel : ViewModelBase
    {
        private List<MattressAuditModel> _mattressAuditList;

        public MattressViewModel()
        {
            try
            {
                // InitializeData already catches and logs its own exceptions, so this outer catch
                // only covers failures outside that method's try.
                InitializeData();
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }
        public List<MattressAuditModel> MattressAuditList
        {
            get => _mattressAuditList;
            set
            {
                _mattressAuditList = value;
                // Listeners are told only when the whole list is replaced. Items added to or
                // removed from the existing List raise no notification.
                OnPropertyChanged(nameof(MattressAuditList));
            }
        }
        public void InitializeData()
        {
            try
            {
                MattressAuditList = new List<MattressAuditModel>();

                List<MattressAuditModel> list = new List<MattressAuditModel>
                {
                    new MattressAuditModel(){RoomNumber = "1",MattressType="Airflow Mattress",AuditStatus="In Progress"},
                    new MattressAuditModel(){RoomNumber = "2",MattressType="Airflow Mattress",AuditStatus="In Progress"},
                    new MattressAuditModel(){RoomNumber = "3",MattressType="Airflow Mattress",AuditStatus="In Progress"},
                    new MattressAuditModel(){RoomNumber = "4",MattressType="Airflow Mattress",AuditStatus="Completed"},
                };
                // After this line the list has rooms "1" to "4". The first three are "In Progress"
                // and room "4" is "Completed".
                MattressAuditList = list;
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
    }
}
