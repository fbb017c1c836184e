/*
 * Models for listing generic audits by folder and for showing their instances.
 * GenericAuditFilterModel holds the two selected filter values. GenericAuditHomeFrequencyModel
 * describes one audit schedule for a home, with its dates both as DateTime values and as separate
 * display strings, plus counts, colours and texts that notify a bound view when set.
 * GroupedGenericAudits gathers these schedules under a folder name for grouped lists.
 * GenericAuditInstanceOverViewDto is a plain data record for one audit instance and raises no
 * notifications.
 */
using Evsavik.Dtos.Audits;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Evsavik.Models.Audit
{
    /// <summary>
    /// Both filters are plain ints defaulting to 0; what each number selects is decided by the code
    /// that reads them.
    /// </summary>
    public class GenericAuditFilterModel
    {
        public int SelectedPeriodFilter { get; set; }
        public int SelectedStatusFilter { get; set; }

    }


    public class GenericAuditHomeFrequencyModel : ViewModelBase
    {
        public int? Id { get; set; }
        public int RowId { get; set; }
        public int AuditHomeId { get; set; }
        public int? Frequency { get; set; }
        public string FrequencyPer { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? ActiveFromDate { get; set; }
        public DateTime? ActiveToDate { get; set; }
        public int? SchedulerId { get; set; }
        public DateTime? Deadline { get; set; }
        public bool IsTimeRestricted { get; set; }
        public bool CanConduct { get; set; }
        public string CanConductStr { get; set; }
        public string OpenClosedStr { get; set; }
        public int? RepeatCount { get; set; }
        public bool? RepeatIndefinitely { get; set; }
        public int? HomeId { get; set; }
        public int GenericAuditTypeId { get; set; }
        public string Title { get; set; }
        public string RoleIds { get; set; }
        public string RoleName { get; set; }
        public int? FolderId { get; set; }
        public bool RequiresRoom { get; set; }
        public bool IsAccessible { get; set; }
        public string HomeName { get; set; }
        /// <summary>
        /// These strings are kept apart from the matching DateTime fields; setting StartDate does
        /// not change StartDateStr, so both must be set together.
        /// </summary>
        public string StartDateStr { get; set; }
        public string DueDateStr { get; set; }
        public string ActiveFromDateStr { get; set; }
        public string ActiveToDateStr { get; set; }
        public bool? CanSendConductAuditLink { get; set; }
        public string Status { get; set; }
        public bool? InstancesAny { get; set; }
        public string AuditTypeName { get; set; }
        public string FolderName { get; set; }
        public string FrequencyString { get; set; }
        public DateTime? ExtendedToDate { get; set; }
        public int? OverdueType { get; set; }
        /// <summary>
        /// AuditPlannerOverview and AuditInstances are not created here and stay null until
        /// assigned.
        /// </summary>
        public AuditPlannerOverviewDto AuditPlannerOverview { get; set; }
        public List<AuditInstanceOverviewDto> AuditInstances { get; set; }
        private int _toDoCount;
        /// <summary>
        /// Setting this raises a notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public int ToDoCount
        {
            get => _toDoCount;
            set
            {
                _toDoCount = value;
                OnPropertyChanged(nameof(ToDoCount));
            }
        }
        private int _completedCount;
        public int CompletedCount
        {
            get => _completedCount;
            set
            {
                _completedCount = value;
                OnPropertyChanged(nameof(CompletedCount));
            }
        }
        /// <summary>
        /// StatusColor, CloseOrOpenColor and CompletedFramBackgroundColor default to the default
        /// Color value until first set.
        /// </summary>
        private Color _statusColor;
        public Color StatusColor
        {
            get => _statusColor;
            set
            {
                _statusColor = value;
                OnPropertyChanged(nameof(StatusColor));
            }
        }
        private Color _closeOrOpenColor;
        public Color CloseOrOpenColor
        {
            get => _closeOrOpenColor;
            set
            {
                _closeOrOpenColor = value;
                OnPropertyChanged(nameof(CloseOrOpenColor));
            }
        }
        private Color _completedFramBackgroundColor;
        public Color CompletedFramBackgroundColor
        {
            get => _completedFramBackgroundColor;
            set
            {
                _completedFramBackgroundColor = value;
                OnPropertyChanged(nameof(CompletedFramBackgroundColor));
            }
        }
        /// <summary>
        /// A plain property with no link to StatusText below; changing it raises no notification.
        /// </summary>
        public string StatusText1 { get; set; }
        private string _statusText;
        public string StatusText
        {
            get => _statusText;
            set
            {
                _statusText = value;
                OnPropertyChanged(nameof(StatusText));
            }
        }
        private string _closeOrOpenText;
        public string CloseOrOpenText
        {
            get => _closeOrOpenText;
            set
            {
                _closeOrOpenText = value;
                OnPropertyChanged(nameof(CloseOrOpenText));
            }
        }
    }

    /// <summary>
    /// The group is itself the list of schedules, with FolderName as its header.
    /// </summary>
    public class GroupedGenericAudits : List<GenericAuditHomeFrequencyModel>
    {
        public string FolderName { get; set; }
        /// <summary>
        /// Returns this same instance, not a copy, so adding or removing through GenericAudits
        /// changes the group itself.
        /// </summary>
        public List<GenericAuditHomeFrequencyModel> GenericAudits => this;
    }

    /// <summary>
    /// Plain data for one audit instance; it does not derive from ViewModelBase, so changes after
    /// binding are not signalled.
    /// </summary>
    public class GenericAuditInstanceOverViewDto
    {
        public int Id { get; set; }
        public int AuditInstanceId { get; set; }
        public bool IsActive { get; set; }
        public DateTime? SubmittedDate { get; set; }
        /// <summary>
        /// CreatedDate is non-nullable, unlike the other dates, so an unset value reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CreatedDate { get; set; }
        public string ServiceUserFullName { get; set; }
        public string AuditedByFullName { get; set; }
        public string AuditInstanceStatus { get; set; }
        public string AuditStatusKey { get; set; }
        public string Outcome1 { get; set; }
        public string Outcome2 { get; set; }
        public string Outcome2Description { get; set; }
        public string PdfType { get; set; }
        public string HomeName { get; set; }
        public string AuditTypeName { get; set; }
        public int? HomeId { get; set; }
        public int? GenericAuditTypeId { get; set; }
        public int? RoomSetupId { get; set; }
        public int? FrequencyId { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? ActiveFromDate { get; set; }
        public DateTime? ActiveToDate { get; set; }
    }
}
